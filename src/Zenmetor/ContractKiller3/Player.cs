using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player as the game plays them (Env.player), from the player's state.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// The weapons the player carries into play.
		/// </summary>
		public readonly List<WeaponRef> weapons = new List<WeaponRef>();

		/// <summary>
		/// A weapon already carried is not added twice.
		/// </summary>
		public void AddWeapon(IReference reference, WeaponRef weapon)
		{
			if (!weapons.Contains(weapon))
				weapons.Add(weapon);
		}

		public void ClearWeapons()
		{
			weapons.Clear();
		}

		/// <summary>
		/// The weapon with the upgrades the inventory gives it; null for one the player does not
		/// hold.
		/// </summary>
		public PlayerWeaponDescriptor GetWeapon(string weaponId)
		{
			var inventory = Env.play.rules.gameState.Inventory;
			if (!inventory.HasItem(weaponId))
				return null;
			return new PlayerWeaponDescriptor(Env.play.reference.Get<PlayerWeaponRef>(weaponId),
				InventoryUtils.GetUpgradesRef<UpgradeRef>(Env.play.reference, inventory.GetUpgrades(weaponId)));
		}
	}
}
