using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// What the player holds. Each item's upgrades are kept by parameter: one upgrade per item
	/// and parameter.
	/// </summary>
	public class InventoryData
	{
		/// <summary>
		/// The ids of the items held, in the order they came.
		/// </summary>
		public List<string> items = new List<string>();

		/// <summary>
		/// The count of each countable item held.
		/// </summary>
		public Dictionary<string, int> countables = new Dictionary<string, int>();

		/// <summary>
		/// The evolve level of each robot the player has, by robot id.
		/// </summary>
		public Dictionary<string, int> robots = new Dictionary<string, int>();

		/// <summary>
		/// Zero for a robot not evolved.
		/// </summary>
		public int GetRobotLevel(string robotId)
		{
			int level;
			return robots.TryGetValue(robotId, out level) ? level : 0;
		}

		/// <summary>
		/// The weapons the player goes out with, and the body skin worn.
		/// </summary>
		public List<string> equippedWeapons = new List<string>();
		public string equippedBodySkin;

		public List<string> GetEquippedWeaponIds()
		{
			return equippedWeapons;
		}

		public string GetEquippedBodySkin()
		{
			return equippedBodySkin;
		}

		public bool HasItem(string itemId)
		{
			return items.Contains(itemId);
		}

		/// <summary>
		/// Body skins are held as items.
		/// </summary>
		public bool HasBodySkin(string bodySkinId)
		{
			return HasItem(bodySkinId);
		}

		public int GetCount(string itemId)
		{
			int count;
			return countables.TryGetValue(itemId, out count) ? count : 0;
		}

		public void AddCount(string itemId, int count)
		{
			countables[itemId] = GetCount(itemId) + count;
		}

		/// <summary>
		/// The support drone the player holds; null for none.
		/// </summary>
		public SupportDroneData64 supportDrone;

		public SupportDroneData64 GetSupportDrone()
		{
			return supportDrone;
		}

		/// <summary>
		/// The support drone weapons held, each copy with its own inventory index.
		/// </summary>
		public List<SupportDroneWeaponData64> supportDroneWeapons = new List<SupportDroneWeaponData64>();

		public List<SupportDroneWeaponData64> GetSupportDroneWeapons()
		{
			return supportDroneWeapons;
		}

		/// <summary>
		/// Adds a copy of the weapon at the next free inventory index.
		/// </summary>
		public void AddSupportDroneWeapon(string weaponId)
		{
			int index = 0;
			foreach (var weapon in supportDroneWeapons)
				index = Math.Max(index, weapon.Inventory_index + 1);
			supportDroneWeapons.Add(new SupportDroneWeaponData64 { Id = weaponId, Inventory_index = index });
		}

		/// <summary>
		/// The state of each armor held, by id, and the one worn.
		/// </summary>
		public Dictionary<string, ArmorData> armors = new Dictionary<string, ArmorData>();
		public string equippedArmor;

		/// <summary>
		/// Null for an armor not held.
		/// </summary>
		public ArmorData GetArmor(string armorId)
		{
			ArmorData armor;
			return armorId != null && armors.TryGetValue(armorId, out armor) ? armor : null;
		}

		/// <summary>
		/// The base's room set and the unit set it is equipped with.
		/// </summary>
		public string baseRoomSet;
		public string equippedBaseUnitSet;

		public string GetBaseRoomSet()
		{
			return baseRoomSet;
		}

		public string GetEquippedBaseUnitSet()
		{
			return equippedBaseUnitSet;
		}

		/// <summary>
		/// The upgrades of the equipped base unit set; null for none.
		/// </summary>
		public UpgradesData GetBaseUpgrades()
		{
			return equippedBaseUnitSet == null ? null : GetUpgrades(equippedBaseUnitSet);
		}

		/// <summary>
		/// Item id, then parameter, then the id of the upgrade the item has for it.
		/// </summary>
		public Dictionary<string, UpgradesData> upgrades = new Dictionary<string, UpgradesData>();

		/// <summary>
		/// The upgrade ids of saves before 5.0.2, which listed every upgrade bought.
		/// </summary>
		public List<string> oldUpgrades = new List<string>();

		public List<string> GetAllOldUpgrades()
		{
			return new List<string>(oldUpgrades);
		}

		public void ClearOldUpgrades()
		{
			oldUpgrades.Clear();
		}

		/// <summary>
		/// Gives the item the upgrade for the parameter, in place of the one it had.
		/// </summary>
		public void ChangeUpgrade(string itemId, UpgradeType parameter, string upgradeId)
		{
			UpgradesData itemUpgrades;
			if (!upgrades.TryGetValue(itemId, out itemUpgrades))
			{
				itemUpgrades = new UpgradesData();
				upgrades.Add(itemId, itemUpgrades);
			}
			itemUpgrades[parameter] = upgradeId;
		}

		/// <summary>
		/// Null for an item with no upgrades.
		/// </summary>
		public UpgradesData GetUpgrades(string itemId)
		{
			UpgradesData itemUpgrades;
			return upgrades.TryGetValue(itemId, out itemUpgrades) ? itemUpgrades : null;
		}

		/// <summary>
		/// Puts the lists in id order, so that two inventories holding the same compare equal.
		/// </summary>
		public void SortById()
		{
			items.Sort(StringComparer.Ordinal);
			oldUpgrades.Sort(StringComparer.Ordinal);
		}
	}
}
