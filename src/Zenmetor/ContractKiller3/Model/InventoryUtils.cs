using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Lookups between the player's inventory data and the catalogue.
	/// </summary>
	public static class InventoryUtils
	{
		/// <summary>
		/// The upgrade records that the data names; none for no data.
		/// </summary>
		public static List<T> GetUpgradesRef<T>(IReference reference, UpgradesData upgrades) where T : UpgradeRef
		{
			var result = new List<T>();
			if (upgrades != null)
			{
				foreach (var upgradeId in upgrades.Values)
					result.Add(reference.Get<T>(upgradeId));
			}
			return result;
		}

		/// <summary>
		/// The player's weapons of the type that the inventory holds.
		/// </summary>
		public static List<PlayerWeaponRef> GetListWeaponsOfType(IReference reference, InventoryData inventory, WeaponType type)
		{
			var result = new List<PlayerWeaponRef>();
			foreach (var itemId in inventory.items)
			{
				var weapon = reference.Find<PlayerWeaponRef>(itemId);
				if (weapon != null && weapon.Get_type() == type)
					result.Add(weapon);
			}
			return result;
		}

		/// <summary>
		/// The player's evolved weapon of the type (one holding an evolution tier upgrade) with the
		/// most stars; null when none is evolved.
		/// </summary>
		public static PlayerWeaponRef GetMaxTierEvolvedWeaponOfType(IReference reference, WeaponType type, InventoryData inventory)
		{
			PlayerWeaponRef result = null;
			foreach (var weapon in GetListWeaponsOfType(reference, inventory, type))
			{
				var upgrades = inventory.GetUpgrades(weapon.id);
				if (upgrades != null && upgrades.ContainsKey(UpgradeType.weapon_parameter_evolution_tier) && (result == null || weapon.stars > result.stars))
					result = weapon;
			}
			return result;
		}

		/// <summary>
		/// The base upgrades the inventory holds.
		/// </summary>
		public static List<BaseUpgradeRef> GetBaseUpgrades(IReference reference, InventoryData inventory)
		{
			var result = new List<BaseUpgradeRef>();
			foreach (var upgrades in inventory.upgrades.Values)
				result.AddRange(GetUpgradesRef<UpgradeRef>(reference, upgrades).OfType<BaseUpgradeRef>());
			return result;
		}

		/// <summary>
		/// What the base upgrades the inventory holds add.
		/// </summary>
		public static long GetBasePower(IReference reference, InventoryData inventory)
		{
			return GetBaseUpgrades(reference, inventory).Sum(upgrade => upgrade.power);
		}

		/// <summary>
		/// The power of the support drone the inventory holds; zero for none.
		/// </summary>
		public static long GetCurrentSupportDronePower(IReference reference, InventoryData inventory)
		{
			return GetSupportDronePower(reference, inventory.GetSupportDrone());
		}

		/// <summary>
		/// The drone's power at its experience: that of the highest level whose experience it has
		/// reached; zero for no drone.
		/// </summary>
		public static long GetSupportDronePower(IReference reference, SupportDroneData64 drone)
		{
			SupportDroneLevelRef reached = null;
			if (drone != null)
			{
				foreach (var level in reference.GetAll<SupportDroneLevelRef>())
				{
					if (level.xp_req <= drone.Xp && (reached == null || level.level > reached.level))
						reached = level;
				}
			}
			return reached == null ? 0 : reached.power;
		}

		/// <summary>
		/// The power an upgrade adds to its item over the level below it, which it replaces: with
		/// level 1 adding 10 and level 2 adding 20, level 2 adds 10 more. A first level adds all of
		/// its power.
		/// </summary>
		public static long GetAdditionalUpgradePower(IReference reference, UpgradeRef upgrade)
		{
			var below = reference.GetAll<UpgradeRef>().Find(u => u.upgradable_item_id == upgrade.upgradable_item_id
				&& u.parameter_id == upgrade.parameter_id && u.level == upgrade.level - 1);
			return upgrade.power - (below == null ? 0 : below.power);
		}
	}
}
