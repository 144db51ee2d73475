/*
 * Part of the Play service that sits between the UI and the game rules. It covers store-item
 * lookup, player level progress, trap and robot evolution, PvP difficulty checks and the purchase
 * flows. Most purchase methods follow one order: get a tier coefficient, take the currency through
 * the rules, report the spend to analytics, apply the item locally, then send the matching command
 * to the game server. Their server callbacks are empty or only report analytics, so local state
 * changes before any reply. EvolveRobot differs: it checks first and applies the evolution only
 * inside the server callback.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.QualitySettingsManagement;
using Zenmetor.StringInterning;
using Zenmetor.EncodingUtil;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Provides access to Game Server operations.
	/// </summary>
	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// Is used to get a right pack_id for fuse icon.
		/// </summary>
        public string GetFuseIconPack(EntityRef entity)
        {				
			// Craft parts have no separate fuse icon pack. Only support drone weapons resolve a
			// pack.
			if(entity is CraftPartRef)
				return string.Empty;
			if(entity is SupportDroneWeaponRef)
			{
				StoreItemRef store = Env.play.GetStoreItemFor(entity);
				// The store item's icon pack wins. The weapon's own pack_id is used only when no
				// store item is mapped to its id.
				return store == null ? (entity as SupportDroneWeaponRef).pack_id : store.Get_icon_pack_id();
			}
            return string.Empty;
        }

		public bool HasEnoughCurrencyForFuse(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			// The price comes from the same rules call that FuseToItem charges, so this check
			// matches what a fuse will consume.
			var price = rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, currency);
			return rules.HasEnoughCurrency(currency, price);
		}
		
        /// <summary>
        /// Gets the store item for an entity reference.
        /// </summary>
        /// <returns>The store item.</returns>
		public StoreItemRef GetStoreItemFor(EntityRef entityRef)
		{
			return GetStoreItemFor(entityRef.id);
		}
		
		public StoreItemRef GetStoreItemFor(InternedString id)
		{
			object item;
			// When the id is absent, TryGetValue leaves item null, so unknown ids return null
			// instead of throwing.
			_storeItemByItemId.TryGetValue(id, out item);
			
			if (item == null)
			{
				return null;
			}
			
			// A map value is either a single StoreItemRef or a List<StoreItemRef>. For a list, the
			// first entry is returned.
			return (item as StoreItemRef) ?? (item as List<StoreItemRef>)[0];
		}
		
		public List<StoreItemRef> GetStoreItemsFor(InternedString id)
		{
			// This uses the dictionary indexer, so an unknown id throws KeyNotFoundException,
			// unlike GetStoreItemFor.
			var item = _storeItemByItemId[id];
			
			if (item is StoreItemRef)
			{
				// A single item is wrapped in a new list. A stored list is returned as the same
				// object the map holds.
				return new List<StoreItemRef>() { item as StoreItemRef };
			}
			
			return item as List<StoreItemRef>;
		}
		
		/// <summary>
		/// Gets the store items for an entity reference, in given category.
		/// </summary>
		/// <returns>The visible store items in category.</returns>
		public List<StoreItemRef> GetStoreItemsInCategoryFor(EntityRef entityRef, InternedString category_id)
		{
			// This scans every StoreItemRef in the reference data, not the id map, and skips
			// hidden entries.
			return reference.GetAll<StoreItemRef>().FindAll(i=> i.item.id == entityRef.id && i.Get_category_id() == category_id && !i.Get_hidden());
		}		
		
		public string GetWeaponTypeLid(WeaponType type)
		{
			List<PlayerWeaponTypeRef> itemTypes = reference.GetAll<PlayerWeaponTypeRef>();
			// The lid comes from the first PlayerWeaponTypeRef whose weapon_type equals the
			// requested type.
			var weaponTypeRef = itemTypes.Find(typeRef => typeRef.weapon_type == type);			
			return weaponTypeRef.lid;
		}
		
        public int GetArmorRemainingHits(ArmorRef armorRef)
        {
            // Remaining hits are the base durability minus the whole part of the suffered damage.
            // For example, durability 10 and SufferedDamage 3.7 give 10 - 3 = 7. Armor with no
            // ArmorData keeps its full durability.
            int durability = armorRef.durability;
            ArmorData armorData = this.rules.gameState.Inventory.GetArmor(armorRef.id);
            if (armorData != null)
            {
                durability -= Mathf.FloorToInt(armorData.SufferedDamage);
            }
            return durability;
        }
		
		public int GetLevelExp(int level)
		{
			// A level with no reference row yields 0. GetLevelProgress reads that 0 as "no next
			// level".
			var playerLevelRef = PlayRules.GetPlayerLevelRef(reference, level);
			if (playerLevelRef == null)
				return 0;
			
			return playerLevelRef.level_experience;
		}
		
		public float GetLevelProgress()
		{
			// determine player level number and start/end exp for that level
			int playerLevel = rules.GetPlayerLevel();
			// Total experience is rebuilt from the current level and the percent progress within
			// it.
			int fullExp = rules.GetPlayerExpNew(playerLevel, rules.GetPlayerLevelPercent());
			int requiredStart = GetLevelExp(playerLevel);
			int requiredEnd = GetLevelExp(playerLevel+1);
			
			// When the next level has no row, the bar is shown as full. Otherwise, with start 100,
			// end 300 and total 200, progress is (200-100)/(300-100) = 0.5.
			if (requiredEnd == 0)
				return 1f;
			else
				return (float) (fullExp - requiredStart) / (float) (requiredEnd - requiredStart);
		}
		
		/// <summary>
		/// Gives an ascending order by the store item's order value and fits the Comparison
		/// signature used by List.Sort.
		/// </summary>
		public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2) 
		{
			return item1.Get_order().CompareTo( item2.Get_order() );
		}
		
		public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2) 
		{
			// IAPs are ordered by the order values of the store items they point to.
			var item1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
            var item2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
            return CompareItemsByOrder(item1, item2);
        }

        public void BuyArmor(StoreItemRef item, string currency, long price, bool withConversion)
        {
            // The tier coefficient is passed to both the currency consumption and the analytics
            // event, so both see the same scaled cost.
            TierCoefficientsRef coeff = GetTierCoeffForItem(item);
            rules.ConsumeCurrency(item, currency, price, withConversion, coeff);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id, false);

            // The armor is granted locally before the server command is sent, and the server reply
            // is ignored.
            rules.AddBoughtArmor(item, true, EventSource.Store);

            Env.cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters()
            {
                itemId = item.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => {});
        }

        public bool GetCallToClanPermission()
        {
            bool allow = true;
            ClanMemberState.Rank requiredRank = ClanMemberState.Rank.ClanLeader;

            // The setting has the form "flag;Rank". The default "true;ClanLeader" allows clan
            // calls only from clan leaders.
            string pushCallRules = RefUtils.GetStringOrDefault(Env.play.rules.reference, "push_notification_rules", "true;ClanLeader");
            string[] rules = pushCallRules.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (rules != null && rules.Length > 0 && !string.IsNullOrEmpty(rules[0]))
            {
                // If the flag does not parse, calls stay allowed and the required rank stays
                // ClanLeader.
                if (!bool.TryParse(rules[0], out allow))
                {
                    allow = true;
                }
                else if (allow && rules.Length >= 2 && !string.IsNullOrEmpty(rules[1]))
                {
                    // The rank name is read only when the flag is true. Enum.Parse throws on a
                    // name that is not a Rank member.
                    requiredRank = (ClanMemberState.Rank)Enum.Parse(typeof(ClanMemberState.Rank), rules[1]);
                }
            }

            // Without clan state, or when the flag is false, permission is denied.
            if (allow && Env.clan.rules.state != null)
            {
                ClanMemberState memberState = Env.clan.rules.GetCurrentMember();
                // Ranks are compared by their numeric enum values, so any rank valued at or above
                // the required one passes.
                return (int)memberState.rank >= (int)requiredRank;
            }
            return false;
        }

        public void EvolveTrap(StoreItemRef item, string currency, long price, bool conversion)
        {
            var trapRef = item.item as TrapRef;
            // The evolve ref is read before rules.EvolveTrap runs, and it is the ref the consume
            // analytics report.
            var evolveRef = Env.play.rules.GetEvolveRef(trapRef);
            
			// This ConsumeCurrency overload takes no store item and no tier coefficient, unlike
			// the buy methods.
			rules.ConsumeCurrency(currency, price, conversion);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, conversion, evolveRef.id, false);
			
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Consume(evolveRef, item, currency, price);

			rules.EvolveTrap(trapRef);
			
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Fuse(item);

            Env.cgs.SendCmd_evolveTrap(new Cmd_evolveTrap.Request.Parameters()
            {
                itemId = item.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = conversion
            }, response => { });
        }

        public bool HasTrapEvolving(TrapRef trapRef)
        {
            var curLevel = rules.GetTrapLevel(trapRef);
            // Evolution is considered only for traps already at level 1 or above and not past the
            // number of evolve steps listed.
            if (curLevel > 0 && curLevel <= trapRef.evolves.Count)
            {
                var evolveRef = rules.GetEvolveRef(trapRef);
                // A trap can evolve once the owned count reaches the item count that its evolve
                // step requires.
                if (evolveRef.Get_itemsCount() <= rules.GetTrapCount(trapRef))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasTrapsEvolving()
        {
            // Stops at the first trap that can evolve.
            var traps = reference.GetAll<TrapRef>();
            foreach (var trapRef in traps)
            {
                if (HasTrapEvolving(trapRef))
                    return true;
            }
            return false;
        }

        public int GetTrapLevel(string trapId)
        {
            var level = 0;
            // An id missing from trapLevels gives level 0.
            return rules.gameState.trapLevels.TryGetValue(trapId, out level) ? level : 0;
        }
        
		public void EvolveRobot(RobotRef robotRef, StoreItemRef item, string currency, long price, bool conversion, System.Action onComplete)
        {
            var curTime = Env.serverTime.UtcNow;
            var roboRul = Env.play.rules.GetRobotRules();
            // The purchase is checked locally with a tier coefficient of 1 before anything goes to
            // the server. On failure, onComplete still fires so the caller can continue.
            var can = roboRul.CanBeEvolved(robotRef.id) && rules.CanBuyItem(item.id, item.item.id, item.item.id, currency, price, true, curTime, rules.GetCoeffsByTier(1f));
            if (!can)
            {
			    LangUtils.InvokeEvent(onComplete);
                return;
            }
            // The modal wait dialog stays up until the server callback hides it.
            DialogWait.ShowModal();
            Env.cgs.SendCmd_evolveRobot(new EvolveRobotCmdParams
            {
                robotId = robotRef.id,
                currency = currency,
                conversion = conversion,
                price = price
            }, _ => {
                // The previous evolve ref is captured before Evolve changes it, so analytics get
                // the pre-evolution step.
                var prevEvRef = roboRul.GetCurEvolveRef(robotRef.id);
                // The local evolution uses curTime, captured before the request rather than when
                // the reply arrives. The response content itself is not read.
                roboRul.Evolve(robotRef.id, currency, price, conversion, curTime);
                Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, conversion, "evolve_" + robotRef.id);
				Env.gameAnalytics.ECO__RobotEvolve(robotRef.id, prevEvRef);
                DialogWait.HideModal();
			    LangUtils.InvokeEvent(onComplete);
            });
        }
		
        public PlayerWeaponEffectRef GetEvolvedWeaponEffect()
        {
            // An empty effect id means no evolved effect, and the method returns null.
            InternedString effect_id = _evolvedWeaponEffect.Get();
            return !InternedString.IsNullOrEmpty(effect_id) ? (this.reference.Find<PlayerWeaponEffectRef>(effect_id)) : null;
        }

		public void BuyBodySkin(StoreItemRef store, string currency, long price, bool withConversion)
		{
            TierCoefficientsRef coeff = GetTierCoeffForItem(store);
            rules.ConsumeCurrency(store, currency, price, withConversion, coeff);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, store.item.id, false);

			rules.AddBoughtBodySkin(store, true, EventSource.Store);
			
			Env.cgs.SendCmd_buyBodySkin(new Cmd_buyBodySkin.Request.Parameters()
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s => {});
		}
		
		public void BuyWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
			// Any item that is not a PlayerWeaponRef is bought as a support drone weapon.
			if (store.item as PlayerWeaponRef != null)
				BuyPlayerWeapon(store, currency, price, withConversion);
			else
				BuySupportDroneWeapon(store, currency, price, withConversion);
		}

		public void BuyPlayerWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
            TierCoefficientsRef coeff = GetTierCoeffForItem(store);
            rules.ConsumeCurrency(store, currency, price, withConversion, coeff);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, store.item.id, false);

			rules.AddBoughtWeapon(store, true, EventSource.Store);

			Env.cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters()
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion,
			}, s => {
				// Weapon purchase analytics fire only when the server callback runs, after the
				// local grant.
				Env.upsight.analytic.IncreaseWeaponPurchases((store.item as PlayerWeaponRef).Get_type());
				Env.upsight.analytic.ECONOMY__BUY_WEAPON(store, currency, price);
			});
		}

		public void BuySupportDroneWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
            TierCoefficientsRef coeff = GetTierCoeffForItem(store);
            rules.ConsumeCurrency(store, currency, price, withConversion, coeff);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, store.item.id, false);

			rules.AddBoughtSupportDroneWeapon(store, true, EventSource.Store);

			Env.cgs.SendCmd_buySupportDroneWeapon(new Cmd_buySupportDroneWeapon.Request.Parameters()
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s => {});
		}
		
		public int FuseToItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency, bool conversion)
		{
			var price = rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, currency);
            TierCoefficientsRef coeff = Env.play.GetTierCoeffForItemFuse(item);
			// Items that are not support drone weapons report the fixed "support_drone_up" id.
			// Drone weapons report id, index and "_up", so weapon w at index 2 gives "w_2_up".
			string itemIdPostfix = "support_drone_up";
			if(item is SupportDroneWeaponRef)
				itemIdPostfix = item.id + "_" + inventoryIndex + "_up";
			rules.ConsumeCurrency(item as StoreItemRef, currency, price, conversion, coeff);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, conversion, coeff, itemIdPostfix, false);
			
			// The rules apply the fuse locally and return the new level, which goes back to the
			// caller. The server command follows with an empty callback.
			var newLevel = rules.FuseToItem(item.id, inventoryIndex, fuseItems);
			Env.cgs.SendCmd_fuseItem(new Cmd_fuseItem.Request.Parameters {
				itemId = item.id,
				itemInventoryIndex = inventoryIndex,
				items = fuseItems,
				currency = currency,
				withConversion = conversion
			}, s=> {} );
			
			Env.gameAnalytics.ECO__FuseItem(item, inventoryIndex, fuseItems, currency);
			
			return newLevel;
		}

        public BaseDescriptor GetEquippedBaseDescriptor()
        {
            // The descriptor combines the base room set, the equipped unit set and the upgrade
            // refs recorded for that unit set.
            var roomSetLid = rules.gameState.Inventory.GetBaseRoomSet();
            var unitSetLid = rules.gameState.Inventory.GetEquippedBaseUnitSet();

            var data = rules.gameState.Inventory.GetUpgrades(unitSetLid);
            var upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(reference, data);

            return new BaseDescriptor(roomSetLid, unitSetLid, upgradesRef);
        }

        public double GetMaxBaseTier()
        {
            // Stays 1 when no tier upgrade exists.
            double maxTier = 1;
            BaseUpgradeRef maxTierRef = null;
            foreach(BaseUpgradeRef bu in reference.GetAll<BaseUpgradeRef>())
            {
                if(bu.parameter_id != UpgradeType.base_parameter_tier)
                    continue;
                // Among tier upgrades, the one with the most parent levels decides. Ties keep the
                // first one found, because the comparison is strict.
                if(maxTierRef == null || bu.parent_levels_count > maxTierRef.parent_levels_count)
                {
                    maxTierRef = bu;
                    // The tier is 1 plus the parameter value, so a value of 4 gives tier 5.
                    maxTier = 1 + bu.parameter_value;
                }
            }
            return maxTier;
        }

        public bool IsShortRangePVPHardForYou()
        {
            var powerAssault = GetMaxTierFromWeapons(WeaponType.Assault);
            // Heavy weapon stars are scaled by a rules constant, and short-range difficulty uses
            // the larger of the assault and scaled heavy values.
            var powerHeavy = GetMaxTierFromWeapons(WeaponType.Heavy) * rules.consts.heavyMMMultiplayer;
            return IsPVPTierHardForYou(Mathf.Max(powerAssault, powerHeavy));
        }

        public bool IsLongRangePVPHardForYou()
        {
            var powerSniper = GetMaxTierFromWeapons(WeaponType.Sniper);
            // Long range uses the same scheme, with energy weapons scaled by their own constant.
            var powerEnergy = GetMaxTierFromWeapons(WeaponType.Energy) * rules.consts.energyMMMultiplayer;
            return IsPVPTierHardForYou(Mathf.Max(powerSniper, powerEnergy));
        }

        private float GetMaxTierFromWeapons(WeaponType wType)
        {
            // The result is the highest star count among owned weapons of the type, or 0 when
            // there are none.
            float res = 0;
            var weaponsOfType = InventoryUtils.GetListWeaponsOfType(reference, rules.gameState.Inventory, wType);
            foreach(var w in weaponsOfType)
            {
                if (w.stars > res)
                    res = w.stars;
            }
            return res;
        }

        public bool IsPVPTierHardForYou(float tier)
        {
            PVPWalledGardenBotRef walledBot = Env.play.rules.GetCurrentWalledGardenBot();
            // While a walled-garden bot is active, PvP is never reported as hard.
            if (walledBot != null)
                return false;
            // The requirement used is the highest-tier one not above the given tier. With rows at
            // tiers 1, 3 and 5 and a tier of 4, the tier 3 row applies.
            var requiremenList = reference.GetAll<BaseRequirementRef>().FindAll(l => l.tier <= tier);
            if (requiremenList.Count > 0)
            {
                BaseRequirementRef maxTierRef = null;
                foreach(var r in requiremenList)
                {
                    if (maxTierRef == null || r.tier > maxTierRef.tier)
                        maxTierRef = r;
                }

                // PvP counts as hard when that row's required HP exceeds the equipped base's
                // player health.
                return maxTierRef.requirementHP > GetEquippedBaseDescriptor().player_health;
            }
            // A tier below every requirement row is never hard.
            return false;
        }

        public void BuyBaseUnitSet(StoreItemRef store, string currency, long price, bool withConversion)
        {
            TierCoefficientsRef coeff = GetTierCoeffForItem(store);
            rules.ConsumeCurrency(store, currency, price, withConversion, coeff);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, store.item.id, false);

            // The unit set is added locally with no event source, unlike the other Add calls.
            rules.AddBoughtBaseUnitSet(store);

            Env.cgs.SendCmd_buyBaseUnitSet(new Cmd_buyBaseUnitSet.Request.Parameters()
            {
                itemId = store.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => {});
        }
		
		public void BuyCountable(StoreItemRef item, string currency, long price, bool withConversion)
		{
            TierCoefficientsRef coeff = GetTierCoeffForItem(item);
            rules.ConsumeCurrency(item, currency, price, withConversion, coeff);
            // This analytics call omits the trailing false argument that the armor, skin and
            // weapon purchases pass.
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id);

            rules.AddBoughtCountable(item, true, EventSource.Store);
			
			Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters()
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion,
			}, s => {
				// The energy purchase event is sent only for energy items. Its flag tells whether
				// the item is the full energy recharger.
				if(item.item as EnergyRef != null)
					Env.upsight.analytic.PVP__ENERGY_PURCHASE(CountableItem.fromString(item.item.id) == CountableItemType.full_energy_recharger);
			});
			
		}

		public void BuyRegionUnlock(StoreItemRef item, string currency, long price, bool withConversion)
				{
					TierCoefficientsRef coeff = GetTierCoeffForItem(item);
					rules.ConsumeCurrency(item, currency, price, withConversion, coeff);
					Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id);

					// The region's early unlock is applied locally before the server command is
					// sent, and the reply is ignored.
					rules.BuyEarlyUnlock(item);

					Env.cgs.SendCmd_buyRegionUnlock(new Cmd_buyRegionUnlock.Request.Parameters()
					{
						itemId = item.id,
						currencyType = currency,
						currencyAmount = price,
						withConversion = withConversion,
					}, s => {});
				}
	}
}
