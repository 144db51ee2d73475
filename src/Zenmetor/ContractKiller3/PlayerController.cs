using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player in a mission: the Protagonist is the player's unit, loaded as the controller
	/// starts unless it has been given one.
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		private const string PROTAGONIST_PREFAB_PATH = "Gameplay/Prefabs/Player/Unit";
		private const string CAMERA_PREFAB_PATH = "Gameplay/Prefabs/Player/PlayerCameraController";

		public Unit Protagonist;
		public PlayerCameraController PlayerCameraController;

		private void Start()
		{
			if (Protagonist == null)
			{
				GameObject protagonist = Utils.LoadAndInstantiate(PROTAGONIST_PREFAB_PATH);
				protagonist.PlaceUnder(transform);
				Protagonist = protagonist.GetComponent<Unit>();
				GameObject camera = Utils.LoadAndInstantiate(CAMERA_PREFAB_PATH);
				camera.PlaceUnder(transform);
				PlayerCameraController = camera.GetComponent<PlayerCameraController>();
			}
			GameMessenger.Get<PlayerLoadedMessage>().Send();
		}
	}
}
