using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The mission's HUD, made by the player's controller with the level: its UI camera, which the
	/// world plates are drawn with while the HUD is up, and the buttons that zoom the view and
	/// switch the weapon.
	/// </summary>
	public class HUDController : MonoBehaviour
	{
		public static Camera PlatesUICamera;

		public Camera HUDCamera;

		private void Awake()
		{
			PlatesUICamera = HUDCamera;
		}

		private void OnDestroy()
		{
			if (PlatesUICamera == HUDCamera)
				PlatesUICamera = null;
		}

		private void OnZoomPressed()
		{
			GameplayController.PlayerController.ToggleZoom();
		}

		private void OnSwitchPressed()
		{
			GameplayController.PlayerController.SwitchWeapon();
		}
	}
}
