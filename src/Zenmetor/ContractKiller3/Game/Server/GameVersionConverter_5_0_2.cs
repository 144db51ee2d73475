/*
 * Rewrites a saved inventory's old upgrade list into per-item upgrade slots and re-keys the
 * watchdog timers of weapon upgrades. An upgrade on a player weapon is swapped for the matching
 * entry on that weapon's upgrade template, matched by template id, level and parameter. For each
 * item and parameter only the upgrade with the most parent levels is kept, and the old list is
 * cleared at the end.
 */
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using VersionSupport;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class GameVersionConverter_5_0_2 : IGameVersionConverter
	{
		public GameState Convert(GameState gameState, IReference reference)
		{
			List<UpgradeRef> allWeaponUpgrades = reference.GetAll<UpgradeRef>();
			List<string> oldUpgrades = gameState.Inventory.GetAllOldUpgrades();
			Dictionary<string, List<UpgradeRef>> newUpgrades = new Dictionary<string, List<UpgradeRef>>();

			foreach (var weaponUpgradeId in oldUpgrades)
			{
				UpgradeRef weaponUpgrade = reference.Get<UpgradeRef>(weaponUpgradeId);
				EntityRef upgradableItem = reference.Get<EntityRef>(weaponUpgrade.upgradable_item_id);

				if (upgradableItem is PlayerWeaponRef)
				{
					InternedString weaponUpgradeTemplateId = ((upgradableItem as PlayerWeaponRef).upgrade_template_id);
					UpgradeRef upgradeTemplate = allWeaponUpgrades.Find(u => u.upgradable_item_id == weaponUpgradeTemplateId && u.level == weaponUpgrade.level && u.parameter_id == weaponUpgrade.parameter_id);
					if (upgradeTemplate  != null)
					{
						weaponUpgrade = upgradeTemplate;
					}
				}

				List<UpgradeRef> newUpgradesList;
				// Groups upgrades by the upgradable item's id, creating the list the first time an
				// item is seen.
				if(!newUpgrades.TryGetValue(upgradableItem.id, out newUpgradesList))
				{
					newUpgradesList = new List<UpgradeRef>();
					newUpgrades.Add(upgradableItem.id, newUpgradesList);
				}

				UpgradeRef registeredUpgrade = newUpgradesList.Find(u => u.parameter_id == weaponUpgrade.parameter_id);
				// Keeps one upgrade per parameter. A later upgrade replaces the stored one only
				// when it has strictly more parent levels, so on a tie the first one seen stays.
				// When nothing is stored yet, Remove finds nothing to remove.
				if (registeredUpgrade == null || weaponUpgrade.parent_levels_count > registeredUpgrade.parent_levels_count)
				{
					newUpgradesList.Remove(registeredUpgrade);
					newUpgradesList.Add(weaponUpgrade);
				}
			}

			foreach (var completedUpgrades in newUpgrades)
			{
				foreach (var upgrade in completedUpgrades.Value)
				{
					gameState.Inventory.ChangeUpgrade(completedUpgrades.Key, upgrade.parameter_id, upgrade.id);
				}
			}

			// convert Watchdog timers for weapon upgrades

			List<WatchdogItem> wdItemsForRemove = new List<WatchdogItem>();
			List<WatchdogItem> wdItemsForAdd = new List<WatchdogItem>();
			// Watchdog entries are collected here and swapped after the loop, because changing
			// WatchdogItems while iterating over it would throw.
			foreach (var watchdogItem in gameState.WatchdogItems)
			{
				StoreItemRef storeItem = reference.Find<StoreItemRef>(watchdogItem.Id);
				if (storeItem != null && storeItem.item is WeaponUpgradeRef)
				{
					WatchdogItem newWatchdogItem;
					wdItemsForRemove.Add(watchdogItem);

					WeaponUpgradeRef weaponUpgrade = storeItem.item as WeaponUpgradeRef;
					PlayerWeaponRef weapon = reference.Get<PlayerWeaponRef>(weaponUpgrade.upgradable_item_id);
					UpgradeRef upgradeTemplate = allWeaponUpgrades.Find(u => u.upgradable_item_id == weapon.upgrade_template_id && u.level == weaponUpgrade.level && u.parameter_id == weaponUpgrade.parameter_id);
					if (upgradeTemplate != null)
					{
						weaponUpgrade = upgradeTemplate as WeaponUpgradeRef;
					}

					newWatchdogItem = new WatchdogItem();
					// The new id joins the weapon id and the upgrade id with a semicolon, so
					// weapon "w" and upgrade "u" give "w;u". The expiration time carries over
					// unchanged.
					newWatchdogItem.Id = GetWatchdogItemIdForWeaponUpgrade(weapon, weaponUpgrade);
					newWatchdogItem.ExpirationTime = watchdogItem.ExpirationTime;
					wdItemsForAdd.Add(newWatchdogItem);
				}
			}

			gameState.WatchdogItems.RemoveAll(w => wdItemsForRemove.Contains(w));
			gameState.WatchdogItems.AddRange(wdItemsForAdd);

			gameState.Inventory.ClearOldUpgrades();
			return gameState;
		}

		public string GetWatchdogItemIdForWeaponUpgrade(Zenmetor.ContractKiller3.Model.EntityRef upgradableItem, Zenmetor.ContractKiller3.Model.UpgradeRef upgrade)
		{
			return upgradableItem.id + ";" + upgrade.id;
		}
	}
}
