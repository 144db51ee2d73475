using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player in a mission: the Protagonist is the player's unit, loaded as the controller
	/// starts unless it has been given one, and armed then with the player's equipped weapon.
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		private const string PROTAGONIST_PREFAB_PATH = "Gameplay/Prefabs/Player/PlayerUnit";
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
				// The body that the enemies' rockets hit.
				protagonist.AddComponent<BoxCollider>();
				GameObject camera = Utils.LoadAndInstantiate(CAMERA_PREFAB_PATH);
				camera.PlaceUnder(transform);
				PlayerCameraController = camera.GetComponent<PlayerCameraController>();
				Arm((PlayerUnit)Protagonist);
			}
			GameMessenger.Get<PlayerLoadedMessage>().Send();
		}

		/// <summary>
		/// The unit takes the first of the player's equipped weapons, set up from its descriptor,
		/// and the HUD is told of the change; with none equipped its hands stay empty.
		/// </summary>
		private static void Arm(PlayerUnit unit)
		{
			var weaponIds = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds();
			if (weaponIds.Count == 0)
				return;
			var weapon = new GameObject(weaponIds[0]).AddComponent<PlayerWeapon>();
			weapon.owner = unit;
			weapon.SetDescriptor(Env.player.GetWeapon(weaponIds[0]));
			unit.weaponBehaviour.weapon = weapon;
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(weapon);
		}
	}
}
