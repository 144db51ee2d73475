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
using System.Diagnostics;
using System.Collections;
using System.Linq;
using Zenmetor;
using Zenmetor.AOps;
using Zenmetor.AssetManagement;
using Zenmetor.AssetManagement.Authoring;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Displayers.NetworkPlayer;
using Zenmetor.ContractKiller3.Displayers.NetworkEnemy;
using Zenmetor.ContractKiller3.Displayers;
using Zenmetor.Plugins.ASocial;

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
			if(entity is CraftPartRef)
				return string.Empty;
			if(entity is SupportDroneWeaponRef)
			{
				StoreItemRef store = Env.play.GetStoreItemFor(entity);
				// The store item's icon pack is used when there is a store item. Otherwise the
				// weapon's own pack is used.
				return store == null ? (entity as SupportDroneWeaponRef).pack_id : store.Get_icon_pack_id();
			}
            return string.Empty;
        }

		public bool HasEnoughCurrencyForFuse(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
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
			_storeItemByItemId.TryGetValue(id, out item);
			
			if (item == null)
			{
				return null;
			}
			
			// A map value is either a single store item or a list of store items for the same item
			// id. For a list, the first entry is returned.
			return (item as StoreItemRef) ?? (item as List<StoreItemRef>)[0];
		}
		
		public List<StoreItemRef> GetStoreItemsFor(InternedString id)
		{
			// Unlike GetStoreItemFor, this indexer throws when the id has no store item.
			var item = _storeItemByItemId[id];
			
			if (item is StoreItemRef)
			{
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
			return reference.GetAll<StoreItemRef>().FindAll(i=> i.item.id == entityRef.id && i.Get_category_id() == category_id && !i.Get_hidden());
		}		
		
		public string GetWeaponTypeLid(WeaponType type)
		{
			List<PlayerWeaponTypeRef> itemTypes = reference.GetAll<PlayerWeaponTypeRef>();
			var weaponTypeRef = itemTypes.Find(typeRef => typeRef.weapon_type == type);			
			// This throws if no weapon type ref matches the given type.
			return weaponTypeRef.lid;
		}
		
        public int GetArmorRemainingHits(ArmorRef armorRef)
        {
            int durability = armorRef.durability;
            ArmorData armorData = this.rules.gameState.Inventory.GetArmor(armorRef.id);
            if (armorData != null)
            {
                // Suffered damage is floored, so partial damage does not use up a hit. The result
                // can go below zero.
                durability -= Mathf.FloorToInt(armorData.SufferedDamage);
            }
            return durability;
        }
		
		public int GetLevelExp(int level)
		{
			var playerLevelRef = PlayRules.GetPlayerLevelRef(reference, level);
			if (playerLevelRef == null)
				return 0;
			
			return playerLevelRef.level_experience;
		}
		
		public float GetLevelProgress()
		{
			// determine player level number and start/end exp for that level
			int playerLevel = rules.GetPlayerLevel();
			int fullExp = rules.GetPlayerExpNew(playerLevel, rules.GetPlayerLevelPercent());
			int requiredStart = GetLevelExp(playerLevel);
			int requiredEnd = GetLevelExp(playerLevel+1);
			
			// A level with no next entry returns a start exp of 0 for the next level, so the
			// player is shown as full. Example: start 1000, end 1500, current exp 1250 gives 0.5.
			if (requiredEnd == 0)
				return 1f;
			else
				return (float) (fullExp - requiredStart) / (float) (requiredEnd - requiredStart);
		}
		
		public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2) 
		{
			return item1.Get_order().CompareTo( item2.Get_order() );
		}
		
		public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2) 
		{
			// Sorts IAPs by the order of their linked store items.
			var item1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
            var item2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
            return CompareItemsByOrder(item1, item2);
        }

        /// <summary>
        /// Local state is changed first and the server command goes after it without waiting, so
        /// the UI shows the purchase at once. The empty callback means a server refusal is not
        /// rolled back here. BuyBodySkin, BuyPlayerWeapon, BuySupportDroneWeapon, BuyBaseUnitSet,
        /// BuyCountable and BuyRegionUnlock follow the same order.
        /// </summary>
        public void BuyArmor(StoreItemRef item, string currency, long price, bool withConversion)
        {
            TierCoefficientsRef coeff = GetTierCoeffForItem(item);
            rules.ConsumeCurrency(item, currency, price, withConversion, coeff);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id, false);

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

            // The rule is "allow;Rank". The default "true;ClanLeader" keeps calls open to the clan
            // leader rank only.
            string pushCallRules = RefUtils.GetStringOrDefault(Env.play.rules.reference, "push_notification_rules", "true;ClanLeader");
            string[] rules = pushCallRules.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (rules != null && rules.Length > 0 && !string.IsNullOrEmpty(rules[0]))
            {
                // A first field that is not a boolean leaves calls allowed with the default rank.
                // A rank name that Enum.Parse does not know throws.
                if (!bool.TryParse(rules[0], out allow))
                {
                    allow = true;
                }
                else if (allow && rules.Length >= 2 && !string.IsNullOrEmpty(rules[1]))
                {
                    requiredRank = (ClanMemberState.Rank)Enum.Parse(typeof(ClanMemberState.Rank), rules[1]);
                }
            }

            // A player with no clan state can never send a call, whatever the rule says.
            if (allow && Env.clan.rules.state != null)
            {
                ClanMemberState memberState = Env.clan.rules.GetCurrentMember();
                // This relies on the rank enum values rising with seniority, so any rank at or
                // above the required one passes.
                return (int)memberState.rank >= (int)requiredRank;
            }
            return false;
        }

        public void EvolveTrap(StoreItemRef item, string currency, long price, bool conversion)
        {
            var trapRef = item.item as TrapRef;
            var evolveRef = Env.play.rules.GetEvolveRef(trapRef);
            
			// The evolve step is read before rules.EvolveTrap runs, so analytics logs the step
			// being paid for.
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
            if (curLevel > 0 && curLevel <= trapRef.evolves.Count)
            {
                var evolveRef = rules.GetEvolveRef(trapRef);
                if (evolveRef.Get_itemsCount() <= rules.GetTrapCount(trapRef))
                {
                    return true;
                }
            }
            // Checks whether a trap can evolve now: the trap must be owned (level above zero), not
            // yet past its last evolve step, and its count must reach the item count the current
            // evolve step asks for.
            return false;
        }

        public bool HasTrapsEvolving()
        {
            var traps = reference.GetAll<TrapRef>();
            foreach (var trapRef in traps)
            {
                var evolving = HasTrapEvolving(trapRef);
                if (evolving)
                    return true;
            }
            return false;
        }

        public int GetTrapLevel(string trapId)
        {
            var level = 0;
            // Traps missing from the level map count as level 0.
            return rules.gameState.trapLevels.TryGetValue(trapId, out level) ? level : 0;
        }
        
		public void EvolveRobot(RobotRef robotRef, StoreItemRef item, string currency, long price, bool conversion, System.Action onComplete)
        {
            // The time is taken once, so the buy check and the local evolve use the same moment.
            var curTime = Env.serverTime.UtcNow;
            var roboRul = Env.play.rules.GetRobotRules();
            var can = roboRul.CanBeEvolved(robotRef.id) && rules.CanBuyItem(item.id, item.item.id, item.item.id, currency, price, true, curTime, rules.GetCoeffsByTier(1f));
            if (!can)
            {
			    // When the robot cannot evolve, the callback still fires, so callers are always
			    // told the call is done.
			    LangUtils.InvokeEvent(onComplete);
                return;
            }
            DialogWait.ShowModal();
            // Unlike the other purchases, robot evolve changes local state only after the server
            // replies. The wait dialog blocks input until the callback hides it.
            Env.cgs.SendCmd_evolveRobot(new EvolveRobotCmdParams
            {
                robotId = robotRef.id,
                currency = currency,
                conversion = conversion,
                price = price
            }, _ => {
                // The evolve step is read before Evolve runs so that analytics gets the step the
                // robot left, not the new one.
                var prevEvRef = roboRul.GetCurEvolveRef(robotRef.id);
                roboRul.Evolve(robotRef.id, currency, price, conversion, curTime);
                Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, conversion, "evolve_" + robotRef.id);
				Env.gameAnalytics.ECO__RobotEvolve(robotRef.id, prevEvRef);
                DialogWait.HideModal();
			    LangUtils.InvokeEvent(onComplete);
            });
        }
		
        public PlayerWeaponEffectRef GetEvolvedWeaponEffect()
        {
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
			// Analytics gets "support_drone_up" for items that are not support drone weapons. For
			// a support drone weapon it gets a per-slot tag, for example id "sdw1" at index 2
			// becomes "sdw1_2_up".
			string itemIdPostfix = "support_drone_up";
			if(item is SupportDroneWeaponRef)
				itemIdPostfix = item.id + "_" + inventoryIndex + "_up";
			// The price is worked out before the fuse, because fusing changes the item level the
			// price depends on.
			rules.ConsumeCurrency(item as StoreItemRef, currency, price, conversion, coeff);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, conversion, coeff, itemIdPostfix, false);
			
			// Local fuse happens before the server command, and the returned level is the locally
			// computed one.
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
            var roomSetLid = rules.gameState.Inventory.GetBaseRoomSet();
            var unitSetLid = rules.gameState.Inventory.GetEquippedBaseUnitSet();

            var data = rules.gameState.Inventory.GetUpgrades(unitSetLid);
            var upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(reference, data);

            return new BaseDescriptor(roomSetLid, unitSetLid, upgradesRef);
        }

        public double GetMaxBaseTier()
        {
            // This is 1 plus the tier parameter of the upgrade with the most parent levels. With
            // no tier upgrades the result is 1. Example: a parameter_value of 4 gives tier 5.
            double maxTier = 1;
            BaseUpgradeRef maxTierRef = null;
            foreach(BaseUpgradeRef bu in reference.GetAll<BaseUpgradeRef>())
            {
                if(bu.parameter_id != UpgradeType.base_parameter_tier)
                    continue;
                // On equal parent_levels_count the first upgrade met is kept.
                if(maxTierRef == null || bu.parent_levels_count > maxTierRef.parent_levels_count)
                {
                    maxTierRef = bu;
                    maxTier = 1 + bu.parameter_value;
                }
            }
            return maxTier;
        }

        public bool IsShortRangePVPHardForYou()
        {
            var powerAssault = GetMaxTierFromWeapons(WeaponType.Assault);
            // Heavy weapons are scaled by a rules constant before being compared with assault. The
            // stronger of the two decides matchmaking difficulty.
            var powerHeavy = GetMaxTierFromWeapons(WeaponType.Heavy) * rules.consts.heavyMMMultiplayer;
            return IsPVPTierHardForYou(Mathf.Max(powerAssault, powerHeavy));
        }

        public bool IsLongRangePVPHardForYou()
        {
            var powerSniper = GetMaxTierFromWeapons(WeaponType.Sniper);
            var powerEnergy = GetMaxTierFromWeapons(WeaponType.Energy) * rules.consts.energyMMMultiplayer;
            return IsPVPTierHardForYou(Mathf.Max(powerSniper, powerEnergy));
        }

        private float GetMaxTierFromWeapons(WeaponType wType)
        {
            // Uses the highest star count among owned weapons of the type, or 0 when none are
            // owned.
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
            // While a walled-garden bot is set, PvP is never reported as hard.
            if (walledBot != null)
                return false;
            // Takes the highest requirement tier not above the player's tier. Example: with tiers
            // 1, 3 and 5 and a player tier of 4, the tier 3 requirement is used. A tier below
            // every entry is never hard.
            var requiremenList = reference.GetAll<BaseRequirementRef>().FindAll(l => l.tier <= tier);
            if (requiremenList.Count > 0)
            {
                BaseRequirementRef maxTierRef = null;
                foreach(var r in requiremenList)
                {
                    if (maxTierRef == null || r.tier > maxTierRef.tier)
                        maxTierRef = r;
                }

                // Hard means the equipped base's player health is below the HP that requirement
                // asks for.
                return maxTierRef.requirementHP > GetEquippedBaseDescriptor().player_health;
            }
            return false;
        }

        public void BuyBaseUnitSet(StoreItemRef store, string currency, long price, bool withConversion)
        {
            TierCoefficientsRef coeff = GetTierCoeffForItem(store);
            rules.ConsumeCurrency(store, currency, price, withConversion, coeff);
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, store.item.id, false);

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
            Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id);

            rules.AddBoughtCountable(item, true, EventSource.Store);
			
			Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters()
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion,
			}, s => {
				if(item.item as EnergyRef != null)
					Env.upsight.analytic.PVP__ENERGY_PURCHASE(CountableItem.fromString(item.item.id) == CountableItemType.full_energy_recharger);
			});
			
		}

		public void BuyRegionUnlock(StoreItemRef item, string currency, long price, bool withConversion)
				{
					TierCoefficientsRef coeff = GetTierCoeffForItem(item);
					rules.ConsumeCurrency(item, currency, price, withConversion, coeff);
					Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currency, price, withConversion, coeff, item.item.id);

					rules.BuyEarlyUnlock(item);

					Env.cgs.SendCmd_buyRegionUnlock(new Cmd_buyRegionUnlock.Request.Parameters()
					{
						itemId = item.id,
						currencyType = currency,
						currencyAmount = price,
						withConversion = withConversion,
					}, s => {});
				}

		public void SetEliteModeTutorialState( EliteModeTutorialState newState ) {
			rules.SetEliteModeTutorialState( newState );
			Env.cgs.SendCmd_setEliteModeTutorialState( new Cmd_setEliteModeTutorialState.Request.Parameters() { state=newState }, ( Cmd_setEliteModeTutorialState.Response response ) => { } );
		}
		
		
		/// <summary>
		/// Clearing the field drops the cache; it stays null until CacheStoreItems runs again.
		/// </summary>
		public void ReleaseStoreItemsCache() {
			_storeItemByItemId = null;
		}

		/// <summary>
		/// Builds a lookup from item id to store items. A value is a single StoreItemRef when the
		/// id occurs once and a List&lt;StoreItemRef&gt; once it repeats, so readers must handle
		/// both types. Null entries are skipped.
		/// </summary>
		public void CacheStoreItems() {
			var cache = new Dictionary<InternedString, object>();
			List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
			for( int i = 0; i < storeItems.Count; i++ ) {
				StoreItemRef item = storeItems[i];
				if( item != null ) {
					string itemId = item.item.id;
					if( !cache.ContainsKey( itemId ) ) {
						cache.Add( item.item.id, item );
					} else {
						object o = cache[item.item.id];
						List<StoreItemRef> items;
						// On the second hit for an id the single ref is promoted into a new list;
						// from the third hit on, the stored list is extended in place.
						StoreItemRef itemRef = o as StoreItemRef;
						if( itemRef != null ) {
							items = new List<StoreItemRef>(2);
							items.Add(itemRef);
						} else {
							items = (List<StoreItemRef>)o;
						}
						
						items.Add( item );
						cache[item.item.id] = items;
					}
				}
			}

			// The cache is assigned only after it is complete, so a reader never sees a half-built
			// dictionary.
			_storeItemByItemId = cache;
		}
		
		private IEnumerator CreateInventoryForEquippedDroneWeaponsByTypeRoutine( DroneWeaponType weapon_type, List<StoreItemRef> result ) {
			List<SupportDroneWeaponData64> ownedPlayerWeapons = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
			// The first yield returns control before any work, so the caller gets the operation
			// back before the list fills.
			yield return null;	// let upper level to call creation
			Dictionary<InternedString, EntityRef> refDict = Env.play.reference.GetRefDict<SupportDroneWeaponRef>();
			
			for( int i = 0; i < ownedPlayerWeapons.Count; ++i ) {
				// Yields once every 100 owned weapons so a large inventory is spread across
				// frames; index 0 never yields, so 250 weapons yield at 100 and 200.
				if( i > 0 && i%100 == 0 ) {
					yield return null;
				}
			
				var weaponData = ownedPlayerWeapons[i];	
				SupportDroneWeaponRef weapon = null;
				EntityRef entity = null;
				// A weapon is skipped when its id is absent from the reference dictionary or maps
				// to an entity that is not a SupportDroneWeaponRef.
				if( refDict.TryGetValue( new InternedString( (string)weaponData.Id ), out entity ) && ( weapon = entity as SupportDroneWeaponRef ) != null ) {
				} else {
					// ignore unknown weapon
					continue;
				}
				
				if( weapon.weapon_type != weapon_type ) {
					//ignore weapon from other types
					continue;
				}
				
				var storeItem = GetStoreItemFor( weapon );
				
				result.Add( CreateStoreItemRefForInventorySDWeapon( weaponData, weapon, storeItem ) );	
			}			
		}
		
		public IFunc<List<StoreItemRef>> CreateInventoryForEquippedDroneWeaponsByType( DroneWeaponType weapon_type ) {
			List<StoreItemRef> result = new List<StoreItemRef>();
			
			// The result list is shared with the routine and is returned only when the routine
			// finishes; reading it earlier shows a partial list.
			return UnityOperations.FromRoutine( CreateInventoryForEquippedDroneWeaponsByTypeRoutine( weapon_type, result ), Env.coroutineStarter )
				.ToFunc( _ => result );
		}

		//create a special store item ref for an inventory weapon which is unique, for comparison purposes
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon( SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item ) {
			return CreateStoreItemRefForInventorySDWeapon( weaponData, item, null );
		}

		//create a special store item ref for an inventory weapon which is unique, for comparison purposes
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon( SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item, StoreItemRef baseStoreItemRef ) {
			// When no base store item is passed it is looked up from the weapon; the fields below
			// are copied from it, so it must not be null.
			if (baseStoreItemRef == null) {
				baseStoreItemRef = GetStoreItemFor( item );
			}
			StoreItemRef sir = new StoreItemRef();
			
			sir.inventoryIndex = weaponData.Inventory_index;
			
			// The id gets the inventory index appended, so two owned copies of the same weapon
			// compare as different items, e.g. base id "x" with index 3 becomes
			// "x_inventory_index_3".
			sir.id = new InternedString( baseStoreItemRef.id + "_inventory_index_" + weaponData.Inventory_index.ToString() );
			sir.item_id = item.id;
			sir.amount = baseStoreItemRef.amount;
			// The price currency is always the SC currency from the rules, whatever the base item
			// uses.
			sir.mainPriceCurrency = Env.play.rules.GetCurrencyRules().GetSCCurrency().id;
			
			sir.badge_color = baseStoreItemRef.badge_color; 
			sir.badge_text_color = baseStoreItemRef.badge_text_color; 
			sir.category_badge_color = baseStoreItemRef.category_badge_color; 
			sir.category_badge_text_color = baseStoreItemRef.category_badge_text_color; 
			sir.category_id = baseStoreItemRef.category_id; 
			sir.disable_auto_sorting = baseStoreItemRef.disable_auto_sorting; 
			sir.icon_large_path = baseStoreItemRef.icon_large_path; 
			sir.icon_pack_id = baseStoreItemRef.icon_pack_id; 
			sir.icon_small_path = baseStoreItemRef.icon_small_path; 
			sir.lid = baseStoreItemRef.lid; 
			sir.lid_amounts = baseStoreItemRef.lid_amounts; 
			sir.lid_badge_text = baseStoreItemRef.lid_badge_text; 
			sir.lid_box_badge_text = baseStoreItemRef.lid_box_badge_text; 
			sir.lid_category_badge_text = baseStoreItemRef.lid_category_badge_text; 
			sir.lid_craft_badge_text = baseStoreItemRef.lid_craft_badge_text; 
			sir.lid_info = baseStoreItemRef.lid_info; 
			sir.lid_store_badge_text = baseStoreItemRef.lid_store_badge_text; 
			sir.order = baseStoreItemRef.order; 
			sir.pack_id = baseStoreItemRef.pack_id; 
			sir.priority = baseStoreItemRef.priority; 
			sir.recipe_id = baseStoreItemRef.recipe_id; 
			sir.refClass = baseStoreItemRef.refClass; 
			sir.reference = baseStoreItemRef.reference; 
			sir.visibility = baseStoreItemRef.visibility; 
			
			// Refresh runs after every field is copied so that anything derived from them is
			// recomputed on the new ref.
			sir.Refresh();
			
			return sir;
		}

		#region Mission and duel finishers and post-actions.
		private void OnFinishMissionCommandComplete( Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage ) {
			DialogWait.HideModal();
			
			Env.flags.Reset( EnvFlags.GameplayRunning );
			if( Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics ) {
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			// Read before FinishMission runs in ProcessFinishMission, so it still names the
			// mission that just ended.
			MissionRef playedMission = reference.Get<MissionRef>( rules.gameState.LastPlayedMissionID );
			if ( playedMission is PVPWalledGardenBotRef ) {
				if ( response.win ) {
					// On a win against the bot the opponent's recorded rating drops by one point
					// before the finish event is sent.
					Analytics.Calculator.SetOpponentVP( Analytics.Calculator.GetOpponentRating() - 1 );
				}

				Analytics.Calculator.SetPlayerPVP_VPReward( rules.GetRewardsForMission( playedMission, response.win ).vp );
			}
			Env.gameAnalytics.PROG__MISSION_ENDED( response.win, playedMission is PVPWalledGardenBotRef );
			Env.upsight.analytic.GAMEPLAY__MISSION_FINISH( response.win, playedMission is PVPWalledGardenBotRef, _lastDuelOpponentStats );
			// The PVP reward is cleared right after the analytics calls so later events do not
			// carry it.
			Analytics.Calculator.SetPlayerPVPReward( null );

			PrototypeGame.Mission = null;
			
			// Session stats and the first-win, first-loss and third-loss prompts apply only
			// outside the tutorial.
			if( Env.tutorial == null ) {
				UpdateMissionSessionStats( response.win );
				if( response.win ) {
					if( IsFirstWinMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionSuccess( playedMission.id, 1 );
							
						} );
					}
				} else {
					if( IsFirstLoseMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionFailure( playedMission.id, 1 );
						} );
					} else if( IsThirdLoseMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionFailure( playedMission.id, 3 );
						} );
					}
				}
			}
			
			bool isWalledGardenBot = playedMission is PVPWalledGardenBotRef;
            // For bot PVP the mail leaderboards are synced before the result is processed; other
            // missions proceed at once.
            if( isWalledGardenBot ) {
                Env.SyncMailLeaderboards( () => { ProcessFinishMission( response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot ); } );
			} else {
				ProcessFinishMission( response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot );
			}
		}
		
		private void OnFinishDuelCommandComplete( Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage ) {
			// Duels always report as PVP, and the reward is set only for the two analytics calls
			// that follow.
			if ( response.reward.Win ) {
				Analytics.Calculator.SetOpponentVP( Analytics.Calculator.GetOpponentRating() - 1 );
			}

			Analytics.Calculator.SetPlayerPVPReward( response.reward );
			Env.gameAnalytics.PROG__MISSION_ENDED( response.reward.Win, true );
			Env.upsight.analytic.GAMEPLAY__MISSION_FINISH( response.reward.Win, true, _lastDuelOpponentStats );
			Analytics.Calculator.SetPlayerPVPReward( null );
			// no call to Env.gameAnalytics.tutorial.TryProcessQueue here since we should continue playing
			
			PrototypeGame.Mission = null;
			
			// Duel results are always processed after the leaderboard sync completes.
			Env.SyncMailLeaderboards( () => { ProcessFinishDuel( isOfferVideoAvailable, armorSufferedDamage, response ); } );
		}
		
		void ProcessFinishMission( Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage, bool isWalledGarden ) {
			RewardRef reward = !string.IsNullOrEmpty( response.rewardId ) ? reference.Find<RewardRef>( response.rewardId ) : null;
			
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if( response.dropped_store_items != null && response.dropped_store_items.Count > 0 ) {
				response.dropped_store_items.ForEach(( string i ) => {
					StoreItemRef item = reference.Get<StoreItemRef>( i );
					if( item != null )
						droppedItems.Add( item );
				} );
			}
			
			// Level, event points and AP are captured before FinishMission changes them; the
			// differences decide the level-up and event popups later.
			int oldLevel = rules.GetPlayerLevel();
			int oldBP = rules.gameState.bracketEventPoints;
			int oldAP = rules.gameState.AP;
			// Reward data is built before FinishMission applies the reward, so the result dialog
			// shows this mission's reward.
			RewardData rewardData = rules.CreateRewardDataFromRewardRef( response.win, reward );
			rules.FinishMission( response.win, isOfferVideoAvailable, response.serverTime, response.rewardId, droppedItems );
			ScoreReporter.ReportScore();	
			
			int level = rules.GetPlayerLevel();

			rules.SetArmorSufferedDamageAfterMission( armorSufferedDamage );
			bool isPlayerLvlUp = level > oldLevel;

			// Order of the sequence: level-up dialogs or result-closed message, then AP event
			// popups, then bracket event popups, then FinalizeMission. Each signal holds the
			// sequence until its dialog reports done.
			ActionSequence actionSeq = new ActionSequence();
			if ( isPlayerLvlUp ) {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				ActionCall finishOpening = new ActionCall( () => {
					ProcessLevelUpDialogs( levelupRewardRef, level, nextTappedFinishedSignal.FireSignal );
				});
				actionSeq.Add( finishOpening );
				actionSeq.Add( nextTappedFinishedSignal );
			} else {
				ActionCall finishOpening = new ActionCall( () => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );                    
				} );
				actionSeq.Add( finishOpening );
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPScoreEventPopup = new ActionCall( () => {
				// The AP gained is the change since the value captured before FinishMission.
				ProcessPVPEventScoreReward( rules.gameState.AP - oldAP, checkPVPEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPScoreEventPopup );
			actionSeq.Add( checkPVPEventScoreFinishedSignal );

			ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPBracketScoreEventPopup = new ActionCall( () => {
				// With no reward the bracket score gain is zero, so no bracket popup is shown.
				ProcessPVPBracketEventScoreReward( reward == null ? 0 : reward.vp, checkPVPBracketEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPBracketScoreEventPopup );
			actionSeq.Add( checkPVPBracketEventScoreFinishedSignal );
			
			actionSeq.OnFinish += (GameAction g) => {
				FinalizeMission();
			};
			
			if ( isWalledGarden ) {
				Env.upsight.analytic.IncreasePVPCompletedCount();
				ResultPVPDialog.CreateFromDuel( new ResultPVPDialog.ResultDialogData() {
					reward = rewardData,
					droppedItems = response.dropped_store_items,
					opponentStats = _lastDuelOpponentStats
				}, actionSeq.Start);
			}
			else {
				Env.upsight.analytic.IncreasePVECompletedCount();
				ResultPVEDialog.Create( response.win, reward, response.dropped_store_items, actionSeq.Start );
			
			}
			
		}

		private void ProcessPVPEventScoreReward( long apWon, System.Action onFinish ) {
			int currentAP = rules.gameState.AP;
			// The old score is clamped at zero, so a gain larger than the current total is treated
			// as starting from 0, e.g. current 30 and gain 50 give 0 to 30.
			int oldAP = Mathf.Max( currentAP - (int)apWon, 0 );
			List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward( oldAP, currentAP );
			// Sorted by score, highest first; only the top reward gets onFinish, so the sequence
			// resumes when that popup chain ends.
			rewards.Sort( ( PVPEventRewardRef o1, PVPEventRewardRef o2 ) => {
				return o2.score.CompareTo( o1.score );
			} );
			if ( rewards.Count > 0 ) {
				PVPEventRewardDialog.CreatePopupsForReward( rewards[0], null, onFinish, EventType.PVPEvent );
				for( int i = 1; i < rewards.Count; i++ ) {
					PVPEventRewardDialog.CreatePopupsForReward( rewards[i], null, null, EventType.PVPEvent );
				}
			} else {
				ActionSequence actionSeq = new ActionSequence();
				actionSeq.Add( new ActionWait1Frame() );//wait 1 frame, otherwise DialogManager.IsShowingDialog() still returns true.
				actionSeq.Add( new ActionCall( () => {
					LangUtils.InvokeEvent( onFinish );
				}));
				actionSeq.Start();
			}
		}

		private void ProcessPVPBracketEventScoreReward( long bpWon, System.Action onFinish ) {
			int currentBP = rules.gameState.bracketEventPoints;
			// Same clamp as the AP case: the old bracket score never goes below zero.
			int oldBP = Mathf.Max( currentBP - (int)bpWon, 0 );
			List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward( oldBP, currentBP );
			rewards.Sort( ( PVPEventRewardRef o1, PVPEventRewardRef o2 ) => {
				return o2.score.CompareTo( o1.score );
			} );
			if ( rewards.Count > 0 ) {
				PVPEventRewardDialog.CreatePopupsForReward( rewards[0], null, onFinish, EventType.PVPBracketEvent );
				for( int i = 1; i < rewards.Count; i++ ) {
					PVPEventRewardDialog.CreatePopupsForReward( rewards[i], null, null, EventType.PVPBracketEvent );
				}
			} else {
				ActionSequence actionSeq = new ActionSequence();
				actionSeq.Add( new ActionWait1Frame() );//wait 1 frame, otherwise DialogManager.IsShowingDialog() still returns true.
				actionSeq.Add( new ActionCall( () => {
					LangUtils.InvokeEvent( onFinish );
				}));
				actionSeq.Start();
			}
		}
		
		void ProcessFinishDuel( bool isOfferVideoAvailable, float armorSufferedDamage, Cmd_finishDuel.Response response ) {
			// Brag data is stored before the rewards are applied, using the opponent of the duel
			// still held in the game state.
			rules.SetBragData( response.mailId, rules.gameState.ActiveDuelData.opponentId, false );
			
			Env.flags.Reset( EnvFlags.GameplayRunning );
			if( Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics ) {
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			// Level is read before FinishDuel so a level gained from this duel can be detected.
			int oldLevel = rules.GetPlayerLevel();
			
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if( response.dropped_store_items != null && response.dropped_store_items.Count > 0 ) {
				response.dropped_store_items.ForEach(( string i ) => {
					StoreItemRef item = reference.Get<StoreItemRef>( i );
					if( item != null )
						droppedItems.Add( item );
				} );
			}
			rules.FinishDuel( response.reward, isOfferVideoAvailable, response.serverTime, droppedItems );
			Env.upsight.analytic.UpdatePVPWinStreak( rules.gameState.consecutiveWinsRegularPVP );
			Env.upsight.analytic.IncreasePVPCompletedCount();
			ScoreReporter.ReportScore();
			
			int level = rules.GetPlayerLevel();

			rules.SetArmorSufferedDamageAfterMission( armorSufferedDamage );
			bool isPlayerLvlUp = level > oldLevel;

			ActionSequence actionSeq = new ActionSequence();
			if ( isPlayerLvlUp ) {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				ActionCall finishOpening = new ActionCall( () => {
					ProcessLevelUpDialogs( levelupRewardRef, level, nextTappedFinishedSignal.FireSignal );
				});
				actionSeq.Add( finishOpening );
				actionSeq.Add( nextTappedFinishedSignal );
			} else {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				ActionCall finishOpening = new ActionCall( () => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );                    
				} );
				actionSeq.Add( finishOpening );
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPScoreEventPopup = new ActionCall( () => {
				// For duels the gains come straight from the server reward, not from a
				// before-and-after difference.
				ProcessPVPEventScoreReward( response.reward.AP, checkPVPEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPScoreEventPopup );
			actionSeq.Add( checkPVPEventScoreFinishedSignal );

			ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPBracketScoreEventPopup = new ActionCall( () => {
				ProcessPVPBracketEventScoreReward( response.reward.VictoryPoints, checkPVPBracketEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPBracketScoreEventPopup );
			actionSeq.Add( checkPVPBracketEventScoreFinishedSignal );
			
			actionSeq.OnFinish += (GameAction g) => {
				FinalizeMission();
			};
			
			ResultPVPDialog.CreateFromDuel( new ResultPVPDialog.ResultDialogData() {
				reward = response.reward,
				droppedItems = response.dropped_store_items,
				isRealPvp = true,
				opponentStats = _lastDuelOpponentStats
			}, actionSeq.Start);
		}
		
		private void ProcessLevelUpDialogs( RewardRef levelUpReward, int level, Action onComplete ) {
			// The result-closed message goes out before level-up opens, as it would on the
			// no-level-up path.
			GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );
			GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelUpDialogOpened );
			Env.achievements.Process( AchievementType.GainLevel, rules.GetPlayerLevel().ToString() );
			Env.achievements.Flush();
                    
			if( !TutorialProps.InProgress ) {
				Env.upsight.RecordMilestone( UpsightClient.Milestone.LEVEL_UP );
			}
			LevelUpDialog.Create( level, levelUpReward, () => {
				// onComplete fires after the share dialog ends, whether sharing succeeded or not;
				// only a success is tracked as a brag.
				Env.fb.ShareWithDialog( ShareAdapter.ShareLevelUp( level ), ( bool success ) => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelUpDialogClosed );
					LangUtils.InvokeEvent( onComplete );
					if( success ) {
						Env.gameAnalytics.SOC_FB_BRAG( Zenmetor.ZenmetorAnalytic.Facebook.BragType.LevelUp );
					}
				} );
			});
		}
		
		private void FinalizeMission() {
			LoadingScreen.ShowDefaultLoading();
			// The one-frame wait lets the loading screen show before LevelFinished triggers the UI
			// update.
			new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall( () => {
						// update UI
						GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelFinished );
						if( !TutorialProps.InProgress ) {
							Env.upsight.RecordMilestone( UpsightClient.Milestone.MISSION_COMPLETE );
						}
				} ) 
			).Start();
		}
		#endregion
		#region Purchase IAP

		private void Show3CPopupWindow( Action onWindowClosedAction ) {
			StoryDialog popupWindow = StoryDialog.Create(Strings.GetString("LID_3C_POPUP_TITLE"), Strings.GetString("LID_3C_POPUP_MESSAGE") );
			popupWindow.SetOnCloseAction( onWindowClosedAction );
		}

		public void PurchaseIAP( IAPRef iapRef, bool fromVgp, Action onSucceededAction, Action onEndPurchaseAction = null ) {
			StoreItemRef itemRequestRef = Env.play.reference.Get<StoreItemRef>( iapRef.Get_store_item_id() );
			string itemName = Env.play.GetLocalizedName( itemRequestRef );
			
			Analytics.IAPContext analyticsContext = new Analytics.IAPContext() {
				iap = iapRef
				,origin = Analytics.IAPContext.Origin.STORE
			};
			Env.gameAnalytics.IAPS__PURCHASE_CLICKED( analyticsContext );
			// The auto resolver is turned off and a modal wait is shown for the whole purchase;
			// success hides the modal, and cancellation and validation end the purchase.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			
			Env.netflow.ExecuteOperation( new IAPPurchase( iapRef ) {
				OnSucceed = () => {
					OnIAPSucceeded();
					LangUtils.InvokeEvent( onSucceededAction );
				},
				OnValidationQueued = ( Cmd validationCmd ) => {
					if( validationCmd is Cmd_validateIAP ) {
						( validationCmd as Cmd_validateIAP ).OnResponse += ( IAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					} else if( validationCmd is Cmd_IAPValidateGVS ) {
						( validationCmd as Cmd_IAPValidateGVS ).OnResponse += ( IAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					} else if( validationCmd is Cmd_IAPValidateGSS ) {
						( validationCmd as Cmd_IAPValidateGSS ).OnResponse += ( GSSIAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					}
				},
				OnCanceled = () => {
					OnPurchaiseCanceled( itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				},
				OnDeniedByParentalControl = () => {
					OnPurchaiseDeniedByParentalControl( itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				},
				OnTransactionFailed = ( int errCode ) => {
					OnPurchaiseTransactionFailed( errCode, itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				}
			});
		}
		
		private void OnIAPSucceeded() {
			DialogWait.HideModal();
		}
		
		private void OnValidationResponseRecieved( IAPResponse response, bool fromVgp, Action onEndPurchaseAction ) {
			LangUtils.InvokeEvent( onEndPurchaseAction );
			
			EndPurchaise();
		}
		
		public void EndValidationIAP( IAPRef iapRef, Analytics.IAPContext analyticsContext ) {
			Env.gameAnalytics.TrackRevenue( analyticsContext );
			Env.upsight.analytic.ECONOMY__IAP_BUY( analyticsContext );
			
			// USD revenue is sent only when the context holds an IAP; the other two trackers
			// always get the context.
			if ( analyticsContext.iap != null ) {
				Env.helpShift.TrackRevenueInUSD( analyticsContext.iap.Get_default_price() );
			}
		}

		private void OnPurchaiseCanceled( string itemName, bool fromVgp, Analytics.IAPContext analyticsContext, Action onEndPurchaseAction ) {
			// A cancel arriving before the play state is loaded or the game has started is
			// ignored, and onEndPurchaseAction is not invoked.
			if( !Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has( EnvFlags.GameStarted ) ) {
				return;
			}
			LangUtils.InvokeEvent( onEndPurchaseAction );
			EndPurchaise();
			Env.gameAnalytics.IAPS__PURCHASE_CANCELED( analyticsContext );
		}
		#endregion

		public IClientRuntimeReference reference;
		public PlayRules rules;

		public class PVPEventRewardPrefsSave{
			public string rewardId;
			public long rank;
			public string eventId;
			public bool isClanEvent;
		}

		public void ClaimFBRewards(IEnumerable<FacebookEDSMessage> msgs, Action<Cmd_fbReceive.Response> onComplete)
		{
			List<string> messageIdsLst = new List<string>();
			foreach (var msg in msgs) {
				messageIdsLst.Add (msg.messageId);
			}
			var request = new Cmd_fbReceive.Request.Parameters
			{
				facebookId = Facebook.GetID(),
				messageIDs = messageIdsLst
			};
			DialogWait.ShowModal();
			Env.cgs.SendCmd_fbReceive(request, resp =>
			{
				DialogWait.HideModal();

				// Rewards are granted only on an "OK" result; any other result still reaches
				// onComplete, but without rewards or clearing the cache.
				if (resp.result == "OK")
				{
					// The cached messages are cleared before the rewards are granted, so a claimed
					// invite cannot be listed again.
					ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Clear ();

					// msgs is enumerated a second time here, so a lazy sequence must yield the
					// same messages both times.
					foreach (var msg in msgs) {
						// Give Reward
						var itemRef = this.rules.reference.Find<StoreItemRef>(msg.giftId);
						PlayRulesFacebook.GiveFacebookReward (Env.store, itemRef, EventSource.FbInvite);
						Env.gameAnalytics.SOC_FB_INVITE_ACCEPT(msg.from.fbId);
					}
				}

				// This runs on success and on failure, after the modal wait dialog has been
				// hidden.
				LangUtils.InvokeEvent(onComplete, resp);
			});
		}

		/// <summary>
		/// The rules changed a currency's balance: its subscribers hear the new amount.
		/// </summary>
		public void OnCurrencyAmountChanged(string currencyId, long amount)
		{
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send(currencyId, amount);
		}

		/// <summary>
		/// The rules changed the player's experience: its subscribers hear the new amount.
		/// </summary>
		public void OnExperienceChanged(int exp)
		{
			GameMessenger.Get<MessageExperienceChanged>().Send(exp);
		}

		public bool IsSubscriptionActive(SubscriptionRef subRef)
		{
			return IsSubscriptionActive(subRef.iap_ref);
		}

		/// <summary>
		/// Active means any subscription state with the same product id; a null IAP reference
		/// always counts as inactive.
		/// </summary>
		public bool IsSubscriptionActive(IAPRef iapRef)
		{
			if(iapRef == null)
			{
				return false;
			}

			SubscriptionState subscriptionState = rules.gameState.subscriptions.Find(s => s.productId == iapRef.product_id);
			return subscriptionState != null;
		}

		public bool IsSubscriptionGroupActive(SubscriptionRef subRef)
		{
			return GetSubscriptionsGroup(subRef.group_index).Any(s => IsSubscriptionActive(s));
		}

		public List<SubscriptionRef> GetSubscriptionsGroup(int group_index)
		{
			// Amazon builds filter by the Amazon store and all other builds by Android.
			PlatformType platformType = AJavaTools.Properties.IsBuildAmazon() ? PlatformType.Amazon : PlatformType.Android;

			// Entries with no IAP reference are always kept, since they cannot be checked against
			// a platform.
			return reference.GetAll<SubscriptionRef>().Where(s => s.group_index == group_index &&
			                                                      (s.iap_ref == null || RefUtils.IsIAPAvailableForPlatform(s.iap_ref, platformType))).OrderBy(s => SubscriptionRef.OrderAccending(s)).ToList();
		}

		public void OnClanItemAdded(string id, long amount, EventSource eventSource)
		{
		}

		public class ClanWarSeasonPrefsSave{
			public string rewardId;
			public long rank;
			public string eventId;
		}

		public void AddSubscribersHC(int amount){
			DialogWait.ShowModal();
			Env.cgs.SendCmd_SubsValidate(new Cmd_SubsValidate.Request.Parameters(){HCAmount=amount},
				(Cmd_SubsValidate.Response resp) => {
					DialogWait.HideModal();
					// The currency is added whatever the response holds, stamped with the server's
					// UTC time.
					rules.AddHCBySubs(amount, Env.serverTime.UtcNow);
				});
		}
	}
}
