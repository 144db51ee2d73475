using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player in a mission: the Protagonist is the player's unit, loaded as the controller
	/// starts unless it has been given one, with the player's view and the mission's HUD; the unit
	/// takes its health from the player's base and is armed with the player's equipped weapons.
	/// The player's input through the HUD fires, zooms and switches the weapon in hand.
	/// </summary>
	public class PlayerController : MonoBehaviour, MessageInput.ISubscriber
	{
		private const string PROTAGONIST_PREFAB_PATH = "Gameplay/Prefabs/Player/PlayerUnit";
		private const string CAMERA_PREFAB_PATH = "Gameplay/Prefabs/Player/PlayerCameraController";
		private const string HUD_PREFAB_PATH = "HUD/HUDController";

		public Unit Protagonist;
		public PlayerCameraController PlayerCameraController;

		private readonly List<PlayerWeapon> _weapons = new List<PlayerWeapon>();
		private Coroutine _shooting;

		/// <summary>
		/// The weapon in the protagonist's hands; null when it holds none.
		/// </summary>
		private PlayerWeapon Weapon
		{
			get { return ((PlayerUnit)Protagonist).weaponBehaviour.weapon; }
		}

		private IEnumerator Start()
		{
			GameMessenger.Get<MessageInput>().Subscribe(this);
			if (Protagonist == null)
			{
				GameObject protagonist = Utils.LoadAndInstantiate(PROTAGONIST_PREFAB_PATH);
				protagonist.PlaceUnder(transform);
				Protagonist = protagonist.GetComponent<Unit>();
				Protagonist.destructible.health = Env.play.GetEquippedBaseDescriptor().player_health;
				// The body that the enemies' rockets hit.
				protagonist.AddComponent<BoxCollider>();
				GameObject camera = Utils.LoadAndInstantiate(CAMERA_PREFAB_PATH);
				camera.PlaceUnder(transform);
				PlayerCameraController = camera.GetComponent<PlayerCameraController>();
				Utils.LoadAndInstantiate(HUD_PREFAB_PATH).PlaceUnder(transform);
				// The HUD's parts listen from their start, on the next frame.
				yield return null;
				Arm((PlayerUnit)Protagonist);
			}
			GameMessenger.Get<PlayerLoadedMessage>().Send();
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
		}

		/// <summary>
		/// The unit is armed with each of the player's equipped weapons, set up from its descriptor
		/// (one that charges as a ChargingPlayerWeapon), and takes the first in hand; the switch
		/// button shows when there is another. With none equipped its hands stay empty.
		/// </summary>
		private void Arm(PlayerUnit unit)
		{
			foreach (var weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				var descriptor = Env.player.GetWeapon(weaponId);
				var go = new GameObject(weaponId);
				var weapon = descriptor.charges_per_second > 0 ? go.AddComponent<ChargingPlayerWeapon>() : go.AddComponent<PlayerWeapon>();
				weapon.owner = unit;
				weapon.SetDescriptor(descriptor);
				weapon.Hide();
				_weapons.Add(weapon);
			}
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Send(_weapons.Count > 1);
			if (_weapons.Count > 0)
				Hold(_weapons[0]);
		}

		/// <summary>
		/// The weapon is taken in hand, and the HUD is told of the change.
		/// </summary>
		private void Hold(PlayerWeapon weapon)
		{
			((PlayerUnit)Protagonist).weaponBehaviour.weapon = weapon;
			weapon.Show();
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(weapon);
		}

		/// <summary>
		/// The fire control: while it is held the weapon in hand shoots; let go, it stops.
		/// </summary>
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			var weapon = Weapon;
			if (inputType != MessageInput.Type.Fire || weapon == null)
				return;
			StopShooting(weapon);
			if (pressed)
				_shooting = StartCoroutine(Shoot(weapon));
		}

		/// <summary>
		/// A charging weapon first gains its charges, told as they grow; then the weapon shoots
		/// along the view at its own rate while its ammo and heat allow. The shot that empties the
		/// clip starts the reload.
		/// </summary>
		private IEnumerator Shoot(PlayerWeapon weapon)
		{
			var charging = weapon as ChargingPlayerWeapon;
			if (charging != null)
			{
				for (float charges = 0; charges < charging.max_charges; charges += charging.charges_per_second * Time.deltaTime)
				{
					GameMessenger.Get<MessageWeaponCharging>().Send(charges / charging.max_charges);
					yield return null;
				}
				GameMessenger.Get<MessageWeaponCharging>().Send(1f);
			}
			while (!weapon.reloading && weapon.CheckShotAbility())
			{
				weapon.SetShootingState(true);
				weapon.MakeShot(PlayerCameraController.Camera.transform.forward, 1f);
				if (weapon.ammo == 0 && weapon.ammoCapacity > 0)
					StartCoroutine(Reload(weapon));
				yield return new WaitForSeconds(weapon.shotInterval);
			}
			weapon.SetShootingState(false);
		}

		private void StopShooting(PlayerWeapon weapon)
		{
			if (_shooting != null)
				StopCoroutine(_shooting);
			_shooting = null;
			weapon.SetShootingState(false);
		}

		private IEnumerator Reload(PlayerWeapon weapon)
		{
			yield return weapon.Reload();
			GameMessenger.Get<MessageAmmoChanged>().Send(weapon, weapon.ammo, weapon.ammoCapacity);
		}

		/// <summary>
		/// The zoom button: the view goes into the scope of the weapon in hand, or back to the hip;
		/// the scope shows while zoomed.
		/// </summary>
		public void ToggleZoom()
		{
			var weapon = Weapon;
			if (weapon == null || !weapon.have_scope)
				return;
			bool zoom = PlayerCameraController.View != ViewType.FirstPersonZooming;
			PlayerCameraController.SetView(zoom ? ViewType.FirstPersonZooming : ViewType.FirstPerson, weapon.zoomingFov);
			weapon.HudScope.SetActive(zoom);
		}

		/// <summary>
		/// The switch button: the next of the equipped weapons is taken in hand, from the hip.
		/// </summary>
		public void SwitchWeapon()
		{
			var weapon = Weapon;
			if (_weapons.Count < 2)
				return;
			StopShooting(weapon);
			if (PlayerCameraController.View == ViewType.FirstPersonZooming)
				ToggleZoom();
			weapon.Hide();
			Hold(_weapons[(_weapons.IndexOf(weapon) + 1) % _weapons.Count]);
		}
	}
}
