using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A touch area of the mission's HUD: a finger dragged on it turns the player's view to aim; on
	/// the fire control (Fires) its press and its release also go out as MessageInput Fire.
	/// </summary>
	public class HUDInput : MonoBehaviour
	{
		public bool Fires;

		private void OnPress(bool pressed)
		{
			if (Fires)
				GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, pressed);
		}

		private void OnDrag(Vector2 delta)
		{
			GameplayController.PlayerController.PlayerCameraController.Turn(delta);
		}
	}
}
