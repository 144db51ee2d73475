using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The game's rules over the catalogue and the player's state.
	/// </summary>
	public class PlayRules
	{
		public IReference reference;
		public StoreRules storeRules;
		public GameState gameState;
		public RulesConsts consts;

		protected readonly IPlayRulesCallbackReceiver _callbackReceiver;
		protected readonly PersonalRules _personalRules;

		public PlayRules(IReference reference, StoreRules storeRules, GameState gameState)
			: this(reference, storeRules, gameState, null)
		{
		}

		public PlayRules(IReference reference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
		{
			this.reference = reference;
			this.storeRules = storeRules;
			this.gameState = gameState;
			_callbackReceiver = callbackReceiver;
			_currencyRules = new CurrencyRules(this);
			consts = new RulesConsts(reference);
			_personalRules = CreatePersonalRules();
		}

		protected virtual PersonalRules CreatePersonalRules()
		{
			return new PersonalRules(this);
		}

		#region Currencies

		private readonly CurrencyRules _currencyRules;

		public CurrencyRules GetCurrencyRules()
		{
			return _currencyRules;
		}

		public bool HasEnoughCurrency(string currencyId, long amount)
		{
			return _currencyRules.GetCurrencyAmount(currencyId) >= amount;
		}

		/// <summary>
		/// How much of the amount the player's balance does not cover; zero when it does.
		/// </summary>
		public long GetLackOfCurrency(string currencyId, long amount)
		{
			return Math.Max(0, amount - _currencyRules.GetCurrencyAmount(currencyId));
		}

		/// <summary>
		/// The coefficients of the highest tier at or below the one given; the lowest tier's below
		/// them all.
		/// </summary>
		public TierCoefficientsRef GetCoeffsByTier(float tier)
		{
			var sorted = TierCoefficientsRef.GetAllSorted();
			var result = sorted[0];
			foreach (var coeffs in sorted)
			{
				if (coeffs.tier_for_formula <= tier)
					result = coeffs;
			}
			return result;
		}

		/// <summary>
		/// What an amount of one currency costs in another at the tier's ratios, rounded up: with
		/// ratios sc 1 and hc 80, 160 sc cost 2 hc and 161 sc cost 3. A currency with no ratio at
		/// the tier cannot be converted, and asking throws.
		/// </summary>
		public long GetConvertedValue(string currencyId, TierCoefficientsRef coeffs, string convertibleCurrencyId, long amount)
		{
			if (!CanConvert(coeffs, currencyId, convertibleCurrencyId))
				throw new InvalidOperationException(string.Format("Tier {0} cannot convert {1} to {2}", coeffs.tier_for_formula, currencyId, convertibleCurrencyId));
			return (long)Math.Ceiling(amount * (double)GetRatio(coeffs, currencyId) / GetRatio(coeffs, convertibleCurrencyId));
		}

		private void AddCurrency(string currencyId, long amount)
		{
			gameState.currencies[currencyId] = _currencyRules.GetCurrencyAmount(currencyId) + amount;
			OnCurrencyAmountChanged(currencyId);
		}

		/// <summary>
		/// Tells the client, when there is one, the currency's new balance.
		/// </summary>
		private void OnCurrencyAmountChanged(string currencyId)
		{
			if (_callbackReceiver != null)
				_callbackReceiver.OnCurrencyAmountChanged(currencyId, _currencyRules.GetCurrencyAmount(currencyId));
		}

		public void ConsumeCurrency(string currencyId, long price, bool withConversion)
		{
			ConsumeCurrency(null, currencyId, price, withConversion, GetCoeffsByTier(1));
		}

		/// <summary>
		/// Takes the price from the player's balance. With conversion, what the balance lacks is
		/// paid in the conversion currency at the coefficients' ratios. A price the player cannot
		/// pay throws and takes nothing.
		/// </summary>
		public void ConsumeCurrency(StoreItemRef item, string currencyId, long price, bool withConversion, TierCoefficientsRef coeffs)
		{
			long lack = GetLackOfCurrency(currencyId, price);
			string convertibleId = _currencyRules.GetDefaultConversionCurrency();
			withConversion &= currencyId != convertibleId;
			long converted = lack > 0 && withConversion ? GetConvertedValue(currencyId, coeffs, convertibleId, lack) : 0;
			if ((lack > 0 && !withConversion) || !HasEnoughCurrency(convertibleId, converted))
				throw new InvalidOperationException(string.Format("Not enough {0} to pay {1}", currencyId, price));

			gameState.currencies[currencyId] = _currencyRules.GetCurrencyAmount(currencyId) - (price - lack);
			OnCurrencyAmountChanged(currencyId);
			if (converted > 0)
			{
				gameState.currencies[convertibleId] = _currencyRules.GetCurrencyAmount(convertibleId) - converted;
				OnCurrencyAmountChanged(convertibleId);
			}
		}

		/// <summary>
		/// The store item's price in the currency: its main price, or its secondary one, or zero
		/// when it is not sold for that currency.
		/// </summary>
		public static long GetPrice(StoreItemRef item, string currencyId)
		{
			if (item.GetMainPriceCurrency() == currencyId)
				return item.GetMainPrice();
			if (item.GetSecondaryPriceCurrency() == currencyId)
				return item.GetSecondaryPrice();
			return 0;
		}

		/// <summary>
		/// The currency's ratio at the tier; zero, which cannot be converted, for a currency with
		/// none there.
		/// </summary>
		private static float GetRatio(TierCoefficientsRef coeffs, string currencyId)
		{
			var ratio = coeffs.inflationCoefficients.Find(r => r.currencyId == currencyId);
			return ratio == null ? 0f : ratio.ratio;
		}

		/// <summary>
		/// Whether both currencies have a ratio at the tier.
		/// </summary>
		private static bool CanConvert(TierCoefficientsRef coeffs, string currencyId, string convertibleCurrencyId)
		{
			return GetRatio(coeffs, currencyId) > 0 && GetRatio(coeffs, convertibleCurrencyId) > 0;
		}

		#endregion

		#region Player level

		/// <summary>
		/// Null when the catalogue has no such level.
		/// </summary>
		public static PlayerLevelRef GetPlayerLevelRef(IReference reference, int level)
		{
			return reference.GetAll<PlayerLevelRef>().Find(l => l.level_index == level);
		}

		public int GetPlayerLevel()
		{
			return gameState.PlayerData.Level;
		}

		/// <summary>
		/// Once the challenge day (UTC shifted by challengeRefreshHoursOffset hours) has turned,
		/// the new day starts with no challenges; the day is taken from now.
		/// </summary>
		public void UpdateChallengesDay(DateTime now, DateTime serverNow)
		{
			DateTime day = (now + new TimeSpan(consts.challengeRefreshHoursOffset, 0, 0)).Date;
			if (day > gameState.PlayerData.ChallengesDay)
			{
				gameState.PlayerData.ChallengesDay = day;
				gameState.PlayerData.ChallengesTodayCount = 0;
			}
		}

		/// <summary>
		/// The level for the experience: the highest of all the levels of type T whose required
		/// experience is reached (as InventoryUtils.GetSupportDronePower); null for none.
		/// </summary>
		public T GetUpgradableLevelForXP<T>(EntityRef item, long xp) where T : EntityRef, IUpgradableLevelRef
		{
			T found = null;
			foreach (T level in reference.GetAll<T>())
			{
				if (level.xp_req <= xp && (found == null || level.level > found.level))
					found = level;
			}
			return found;
		}

		public int GetEnergy()
		{
			return gameState.PlayerData.EnergyBars;
		}

		/// <summary>
		/// The most energy the player can hold: the catalogue's "max_energy", or "max_energy_bonus"
		/// with the bonus.
		/// </summary>
		public int GetMaxEnergy()
		{
			return IsMaxEnergyBonus() ? reference.GetCommonValue("max_energy_bonus", 6) : reference.GetCommonValue("max_energy", 3);
		}

		public bool IsMaxEnergyBonus()
		{
			return gameState.PlayerData.MaxEnergyBonus;
		}

		public float GetPlayerLevelPercent()
		{
			return gameState.PlayerData.LevelPercent;
		}

		/// <summary>
		/// The experience at a level and the progress through it, rounded down: with level 8 from
		/// 4100 and level 9 from 5400, half way through level 8 is 4750. At the last level the
		/// progress counts for nothing.
		/// </summary>
		public int GetPlayerExpNew(int level, float percent)
		{
			var current = GetPlayerLevelRef(reference, level);
			var next = GetPlayerLevelRef(reference, level + 1);
			if (current == null)
				return 0;
			if (next == null)
				return current.level_experience;
			return current.level_experience + (int)((next.level_experience - current.level_experience) * percent);
		}

		/// <summary>
		/// The reward for reaching the level; null when it has none.
		/// </summary>
		public RewardRef GetLevelUpReward(int level)
		{
			var levelRef = GetPlayerLevelRef(reference, level);
			return levelRef == null ? null : levelRef.level_reward;
		}

		/// <summary>
		/// The player's level becomes the highest whose experience the new total reaches, and the
		/// percent the progress toward the level after it.
		/// </summary>
		public void AddExperience(int xp)
		{
			var data = gameState.PlayerData;
			int exp = GetPlayerExpNew(data.Level, data.LevelPercent) + xp;
			foreach (var levelRef in PlayerLevelRef.GetAllSorted(reference))
			{
				if (levelRef.level_experience <= exp)
					data.Level = levelRef.level_index;
			}

			var current = GetPlayerLevelRef(reference, data.Level);
			var next = GetPlayerLevelRef(reference, data.Level + 1);
			data.LevelPercent = next == null ? 0f : (float)(exp - current.level_experience) / (next.level_experience - current.level_experience);
			if (_callbackReceiver != null)
				_callbackReceiver.OnExperienceChanged(exp);
		}

		#endregion

		#region Items and rewards

		/// <summary>
		/// Gives the player what the store item holds: a currency's amount to its balance, a
		/// countable's amount to its count, traps and robots as AddTrap and AddRobot take them, any
		/// other item to the inventory, and with a pack, each of its store items too. An item
		/// already held is not added again, unless it is one that may always be added; the result
		/// says whether anything was added.
		/// </summary>
		public virtual bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
		{
			var item = storeItem.item;
			var inventory = gameState.Inventory;
			if (item is CurrencyRef)
			{
				AddCurrency(item.id, storeItem.Get_amount());
			}
			else if (item is TrapRef)
			{
				AddTrap((TrapRef)item, Math.Max(1, storeItem.Get_amount()));
			}
			else if (item is RobotRef)
			{
				AddRobot((RobotRef)item, Math.Max(1, storeItem.Get_amount()));
			}
			else if (item is ICountableRef)
			{
				inventory.AddCount(item.id, Math.Max(1, storeItem.Get_amount()));
			}
			else if (!inventory.HasItem(item.id) || item is IAlwaysAddableRef)
			{
				inventory.items.Add(item.id);
				if (item is ItemPackRef)
					foreach (var packed in ((ItemPackRef)item).storeItems)
						AddStoreItem(packed, fromIap, withAnalytic, eventSource, sourceOverride);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A paid IAP gives its store item and, with it, its reward pack when it has one
		/// (GetIAPRewardRef); the player has paid once more.
		/// </summary>
		public void AddPurchasedIAP(IAPRef iap)
		{
			var storeItem = reference.Find<StoreItemRef>(iap.Get_store_item_id());
			if (storeItem != null && storeItem.item != null)
				AddStoreItem(storeItem, true, false, EventSource.Store, null);
			var reward = GetIAPRewardRef(iap);
			if (reward != null)
				AddStoreItem(reference.Get<StoreItemRef>(reward.pack_id), true, false, EventSource.Store, null);
			gameState.PlayerData.IAPsPurchased++;
		}

		/// <summary>
		/// Gives the reward's currencies, experience and store items.
		/// </summary>
		public virtual void GiveReward(RewardRef reward, DateTime now, EventSource eventSource)
		{
			foreach (var currency in reward.currencies)
				AddCurrency(currency.currencyId, currency.amount);

			AddExperience(reward.xp);

			foreach (var storeItem in reward.store_items)
				AddStoreItem(storeItem, false, true, eventSource, null);
		}

		/// <summary>
		/// Whether the player can pay the price: from the balance, or with conversion from the
		/// conversion currency at the coefficients' ratios (a currency with no ratio cannot be).
		/// </summary>
		public bool CanBuyItem(string storeItemId, string itemId, string upgradableItemId, string currencyId, long price, bool withConversion, DateTime now, TierCoefficientsRef coeffs)
		{
			long lack = GetLackOfCurrency(currencyId, price);
			if (lack == 0)
				return true;
			string convertibleId = _currencyRules.GetDefaultConversionCurrency();
			return withConversion && currencyId != convertibleId && CanConvert(coeffs, currencyId, convertibleId)
				&& HasEnoughCurrency(convertibleId, GetConvertedValue(currencyId, coeffs, convertibleId, lack));
		}

		public bool AddBoughtWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource)
		{
			return AddStoreItem(storeItem, false, withAnalytic, eventSource, null);
		}

		/// <summary>
		/// Every copy bought is kept, each at its own inventory index, so one is always added.
		/// </summary>
		public bool AddBoughtSupportDroneWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource)
		{
			gameState.Inventory.AddSupportDroneWeapon(storeItem.item.id);
			AddStoreItem(storeItem, false, withAnalytic, eventSource, null);
			return true;
		}

		public bool AddBoughtBodySkin(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource)
		{
			return AddStoreItem(storeItem, false, withAnalytic, eventSource, null);
		}

		public bool AddBoughtArmor(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource)
		{
			return AddStoreItem(storeItem, false, withAnalytic, eventSource, null);
		}

		public bool AddBoughtCountable(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource)
		{
			return AddStoreItem(storeItem, false, withAnalytic, eventSource, null);
		}

		public bool AddBoughtBaseUnitSet(StoreItemRef storeItem)
		{
			return AddStoreItem(storeItem, false, true, EventSource.Store, null);
		}

		/// <summary>
		/// The store item that sells the item with the id; null when none does.
		/// </summary>
		public virtual StoreItemRef GetStoreItemOf(InternedString id)
		{
			return reference.GetAll<StoreItemRef>().Find(s => s.Get_item_id() == id);
		}

		/// <summary>
		/// The reward the mission gives for a win or a loss; null when it gives none.
		/// </summary>
		public RewardRef GetRewardsForMission(MissionRef mission, bool win)
		{
			return reference.Find<RewardRef>(win ? mission.reward_id_win : mission.reward_id_lose);
		}

		/// <summary>
		/// What a reward gives, as the result dialogs show it: the outcome, its victory points and
		/// its third currency.
		/// </summary>
		public RewardData CreateRewardDataFromRewardRef(bool win, RewardRef reward)
		{
			var data = new RewardData { Win = win };
			if (reward != null)
			{
				data.VictoryPoints = reward.vp;
				var third = reward.currencies.Find(c => c.currencyId == _currencyRules.GetVaultCurrency());
				data.ThirdCurrencyVault = third == null ? 0 : third.amount;
			}
			return data;
		}

		/// <summary>
		/// The end of the mission last played: the reward the server named, the items dropped, and
		/// on a win the mission completed (a bot's mission is not the last completed one) and its
		/// reward offered once more for a video when one is available.
		/// </summary>
		public void FinishMission(bool win, bool offerVideoAvailable, DateTime now, string rewardId, List<StoreItemRef> droppedStoreItems)
		{
			var reward = string.IsNullOrEmpty(rewardId) ? null : reference.Find<RewardRef>(rewardId);
			if (reward != null)
				GiveReward(reward, now, EventSource.Game);
			if (droppedStoreItems != null)
				foreach (var storeItem in droppedStoreItems)
					AddStoreItem(storeItem, false, true, EventSource.Game, null);

			var mission = reference.Find<MissionRef>(gameState.LastPlayedMissionID);
			if (win && mission != null)
			{
				gameState.PlayerData.CompletedMissions.Add(mission.id);
				if (!(mission is PVPWalledGardenBotRef))
					gameState.PlayerData.LastMissionCompleted = mission.id;
				if (offerVideoAvailable && !mission.block_cva && !gameState.doubleRewardCVAMissions.Contains(mission.id))
					gameState.doubleRewardCVAMissions.Add(mission.id);
			}
			gameState.ActiveMissionID = null;
		}

		/// <summary>
		/// A duel's end: its event points, the third currency won into the vault and the supply,
		/// the run of wins (which a loss ends), and the items dropped.
		/// </summary>
		public virtual void FinishDuel(RewardData reward, bool offerVideoAvailable, DateTime now, List<StoreItemRef> droppedStoreItems)
		{
			gameState.AP += (int)reward.AP;
			AddCurrency(_currencyRules.GetVaultCurrency(), reward.ThirdCurrencyVault + reward.ThirdCurrencySupply);
			gameState.consecutiveWinsRegularPVP = reward.Win ? gameState.consecutiveWinsRegularPVP + 1 : 0;
			if (droppedStoreItems != null)
				foreach (var storeItem in droppedStoreItems)
					AddStoreItem(storeItem, false, true, EventSource.PVP, null);
		}

		/// <summary>
		/// Gives the mission's reward currencies once more for a watched video, if the mission
		/// allows it, and takes the mission off the list of rewards to double.
		/// </summary>
		public virtual void GiveCVADoubleMissionReward(string missionId)
		{
			gameState.doubleRewardCVAMissions.Remove(missionId);
			var mission = reference.Find<MissionRef>(missionId);
			if (mission == null || mission.block_cva)
				return;

			var reward = reference.Find<RewardRef>(mission.reward_id_win);
			if (reward != null)
				foreach (var currency in reward.currencies)
					AddCurrency(currency.currencyId, currency.amount);
		}

		/// <summary>
		/// An ad network's reward: a currency's bonus for the videos watched, or the item that a
		/// video offer gives.
		/// </summary>
		public virtual void GiveUpsightReward(string product, int quantity, DateTime now)
		{
			var offer = reference.Find<EntityRef>(product);
			if (offer is CurrencyRef)
			{
				AddCurrency(product, GetHCBonusesForVideoReward(quantity));
			}
			else if (offer is CVAOfferRef && !string.IsNullOrEmpty(((CVAOfferRef)offer).rewardItemId))
			{
				AddStoreItem(reference.Get<StoreItemRef>(((CVAOfferRef)offer).rewardItemId), false, true, EventSource.Game, null);
			}
		}

		/// <summary>
		/// The hard currency given for the videos watched: one for each.
		/// </summary>
		public long GetHCBonusesForVideoReward(int quantity)
		{
			return quantity;
		}

		public virtual void OnPushNotificationsButtonPressed(long currencyAmount)
		{
			AddCurrency(_currencyRules.GetPushNotificationCurrency(), currencyAmount);
		}

		/// <summary>
		/// Rating the game gives its prize once.
		/// </summary>
		public virtual void IncentivizedRateMe()
		{
			if (consts.prizedRateMeValue > 0 && !gameState.RatedOrDenied)
				AddCurrency(_currencyRules.GetRateMeCurrency(), consts.prizedRateMeValue);
			gameState.RatedOrDenied = true;
		}

		public virtual void AddHCBySubs(int amount, DateTime now)
		{
			AddCurrency(_currencyRules.GetSubscribersCurrency(), amount);
		}

		public virtual void Cheat(Cheat cheat, DateTime now)
		{
			if (cheat.addCurrency.count > 0)
				AddCurrency(cheat.addCurrency.item, cheat.addCurrency.count);
		}

		#endregion

		#region Progress

		/// <summary>
		/// Reaching After_Mission_001_WithAssault gives the tutorial's assault weapon and equips it,
		/// in the place of the assault weapon equipped.
		/// </summary>
		public void SetTutorialStep(TutorialData.Step step)
		{
			gameState.TutorialData.step = step;
			if (step != TutorialData.Step.After_Mission_001_WithAssault)
				return;
			var inventory = gameState.Inventory;
			string weaponId = PlayRulesTutorial.GetAssaultWeaponId(reference);
			if (!inventory.HasItem(weaponId))
				inventory.items.Add(weaponId);
			var equipped = GetEquippedWeaponByType(WeaponType.Assault);
			if (equipped != null)
				inventory.equippedWeapons[inventory.equippedWeapons.IndexOf(equipped.id)] = weaponId;
			else
				inventory.equippedWeapons.Add(weaponId);
		}

		/// <summary>
		/// The equipped weapon of the type; null when none is.
		/// </summary>
		public PlayerWeaponRef GetEquippedWeaponByType(WeaponType type)
		{
			foreach (var weaponId in gameState.Inventory.GetEquippedWeaponIds())
			{
				var weapon = reference.Find<PlayerWeaponRef>(weaponId);
				if (weapon != null && weapon.Get_type() == type)
					return weapon;
			}
			return null;
		}

		/// <summary>
		/// The store item that sells the weapon's upgrade; null when none does.
		/// </summary>
		public StoreItemRef GetStoreItemForWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade)
		{
			return GetStoreItemOf(upgrade.id);
		}

		public void SetEliteModeTutorialState(EliteModeTutorialState state)
		{
			gameState.eliteModeTutorialState = state;
		}

		/// <summary>
		/// Wears the body skin.
		/// </summary>
		public void EquipItem(string itemId)
		{
			gameState.Inventory.equippedBodySkin = itemId;
		}

		/// <summary>
		/// Makes the store item from its recipe's parts, which are used up.
		/// </summary>
		public void CraftItem(StoreItemRef item)
		{
			foreach (var ingredient in item.craftRecipe.GetIngredients())
				gameState.Inventory.AddCount(ingredient.Key, -ingredient.Value);
			AddStoreItem(item, false, true, EventSource.Store, null);
		}

		/// <summary>
		/// The timer on the thing with the id; null when it has none.
		/// </summary>
		public WatchdogItem GetWatchdogItem(string id)
		{
			return gameState.WatchdogItems.Find(w => w.Id == id);
		}

		/// <summary>
		/// Each renewed product's subscription is held while one of its renewals has not expired
		/// by now; one whose renewals have all expired is held no longer.
		/// </summary>
		public void RefreshSubs(List<SubscriptionRenewal> renewals, DateTime now)
		{
			foreach (var renewal in renewals)
				gameState.subscriptions.RemoveAll(s => s.productId == renewal.productId);
			foreach (var renewal in renewals)
			{
				if (renewal.expiryTime > now && !gameState.subscriptions.Exists(s => s.productId == renewal.productId))
					gameState.subscriptions.Add(new SubscriptionState { productId = renewal.productId });
			}
		}

		/// <summary>
		/// Whether the IAP sells a subscription: a subscription of the catalogue is sold through it.
		/// </summary>
		public bool IsSubscription(IAPRef iap)
		{
			return reference.GetAll<SubscriptionRef>().Exists(s => s.iap_ref == iap);
		}

		/// <summary>
		/// The extra reward given with the IAP: the IAP reward of the same id; null for none.
		/// </summary>
		public IAPRewardRef GetIAPRewardRef(IAPRef iap)
		{
			return reference.Find<IAPRewardRef>(iap.id);
		}

		/// <summary>
		/// Whether the endless mode runs fast-forward (the catalogue's endless_fast_forward), in
		/// which tickets cost nothing.
		/// </summary>
		public bool IsEndlessFastForward()
		{
			return consts.endlessFastForward;
		}

		#endregion

		#region Weapon upgrades

		/// <summary>
		/// Gives the item the upgrade for the parameter, in place of the one it had.
		/// </summary>
		public virtual void AssignWeaponUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
		{
			gameState.Inventory.ChangeUpgrade(item_id, upgradeType, upgrade_id);
		}

		/// <summary>
		/// A weapon is evolved once it has an evolution tier upgrade.
		/// </summary>
		public bool IsWeaponEvolved(string weaponId)
		{
			var upgrades = gameState.Inventory.GetUpgrades(weaponId);
			return upgrades != null && upgrades.ContainsKey(UpgradeType.weapon_parameter_evolution_tier);
		}

		/// <summary>
		/// The highest evolution tier (the level of the evolution upgrade) among the player's
		/// weapons of the type; zero when none is evolved.
		/// </summary>
		public virtual int GetMaxEvolvedWeaponTier(WeaponType weaponType)
		{
			int maxTier = 0;
			foreach (var itemId in gameState.Inventory.items)
			{
				var weapon = reference.Find<PlayerWeaponRef>(itemId);
				if (weapon == null || weapon.Get_type() != weaponType || !IsWeaponEvolved(itemId))
					continue;
				var evolution = reference.Get<UpgradeRef>(gameState.Inventory.GetUpgrades(itemId)[UpgradeType.weapon_parameter_evolution_tier]);
				maxTier = Math.Max(maxTier, evolution.level);
			}
			return maxTier;
		}

		#endregion

		#region Play's calls

		/// <summary>
		/// The armor's damage from the mission just played goes to the equipped armor; nothing
		/// when none is equipped.
		/// </summary>
		public void SetArmorSufferedDamageAfterMission(float damage)
		{
			var armor = gameState.Inventory.GetArmor(gameState.Inventory.equippedArmor);
			if (armor != null)
				armor.SufferedDamage += damage;
		}

		/// <summary>
		/// The price of fusing the items into the item: each copy, which raises the item a level,
		/// costs the catalogue's "fuse_price" times the level it raises the item to, so the price is
		/// read before the fuse.
		/// </summary>
		public long GetItemsFusePriceForLevelUp(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			var target = gameState.Inventory.supportDroneWeapons.Find(w => w.Id == item.id && w.Inventory_index == inventoryIndex);
			long level = target == null ? 0 : target.Level;
			long price = 0;
			for (int i = 0; i < fuseItems.Count; i++)
				price += reference.GetCommonValue("fuse_price", 0L) * ++level;
			return price;
		}

		/// <summary>
		/// The copies fused are used up and raise the support drone weapon at the index a level
		/// each; the result is its new level.
		/// </summary>
		public int FuseToItem(string itemId, int inventoryIndex, List<FuseItemData> fuseItems)
		{
			var weapons = gameState.Inventory.supportDroneWeapons;
			var target = weapons.Find(w => w.Id == itemId && w.Inventory_index == inventoryIndex);
			if (target == null)
				throw new InvalidOperationException("No item " + itemId + " at " + inventoryIndex);
			foreach (var fuseItem in fuseItems)
			{
				if (weapons.RemoveAll(w => w.Id == fuseItem.itemId && w.Inventory_index == fuseItem.inventoryIndex && w != target) == 0)
					throw new InvalidOperationException("No item " + fuseItem.itemId + " at " + fuseItem.inventoryIndex);
				target.Level++;
			}
			return target.Level;
		}

		/// <summary>
		/// Keeps the duel's result mail and opponent for a later brag.
		/// </summary>
		public void SetBragData(string mailId, string opponentId, bool shared)
		{
			gameState.bragData = new BragData { mailId = mailId, opponentId = opponentId, shared = shared };
		}

		/// <summary>
		/// The support drone weapons held; each one held goes out with the drone.
		/// </summary>
		public List<SupportDroneWeaponData64> GetEquippedSupportDroneWeaponsData()
		{
			return gameState.Inventory.GetSupportDroneWeapons();
		}

		public RobotRules GetRobotRules()
		{
			return new RobotRules(this);
		}

		/// <summary>
		/// The walled-garden bot the player meets next: the first by order not yet beaten; null
		/// once every one is.
		/// </summary>
		public PVPWalledGardenBotRef GetCurrentWalledGardenBot()
		{
			PVPWalledGardenBotRef current = null;
			foreach (var bot in reference.GetAll<PVPWalledGardenBotRef>())
				if (!gameState.PlayerData.CompletedMissions.Contains(bot.id) && (current == null || bot.order < current.order))
					current = bot;
			return current;
		}

		/// <summary>
		/// The PvP event's rewards whose score the player passed in going from the old score to
		/// the new one.
		/// </summary>
		public List<PVPEventRewardRef> GetCurrentEventScoreReward(int oldScore, int newScore)
		{
			return GetEventScoreReward(EventType.PVPEvent, oldScore, newScore);
		}

		public List<PVPEventRewardRef> GetCurrentBracketEventScoreReward(int oldScore, int newScore)
		{
			return GetEventScoreReward(EventType.PVPBracketEvent, oldScore, newScore);
		}

		private List<PVPEventRewardRef> GetEventScoreReward(EventType eventType, int oldScore, int newScore)
		{
			var result = new List<PVPEventRewardRef>();
			var pvpEvent = GetEvent(eventType);
			if (pvpEvent != null)
				result.AddRange(pvpEvent.rewards.FindAll(r => r.score > oldScore && r.score <= newScore));
			return result;
		}

		/// <summary>
		/// The AP a duel's end gives in the running PvP event: a loss its ap_lose, a win its ap_win
		/// at the run of wins before it (the last one past the list's end); without an event, none.
		/// </summary>
		public int GetDuelAP(bool win)
		{
			var pvpEvent = GetEvent(EventType.PVPEvent);
			if (pvpEvent == null)
				return 0;
			return win ? pvpEvent.ap_win[Math.Min(gameState.consecutiveWinsRegularPVP, pvpEvent.ap_win.Count - 1)] : pvpEvent.ap_lose;
		}

		private PVPEventRef GetEvent(EventType eventType)
		{
			return reference.GetAll<PVPEventRef>().Find(e => e.eventType == eventType);
		}

		/// <summary>
		/// The video offer that doubles the mission's reward: the first double reward offer for the
		/// mission's type (one that names no type is for every type) that no timer holds back. Null
		/// when the mission is not offered its reward doubled, or no offer fits.
		/// </summary>
		public CVAOfferRef GetDoubleMissionRewardCVAOffer(string missionId)
		{
			var mission = string.IsNullOrEmpty(missionId) ? null : reference.Find<MissionRef>(missionId);
			if (mission == null || !gameState.doubleRewardCVAMissions.Contains(missionId))
				return null;
			string missionType = mission.mission_type.ToString();
			return reference.GetAll<CVAMissionDoubleRewardRef>().Find(o => (string.IsNullOrEmpty(o.missionTypes) || o.missionTypes.Contains(missionType)) && GetWatchdogItem(o.id) == null);
		}

		/// <summary>
		/// The region the store item unlocks is the player's before its time.
		/// </summary>
		public bool BuyEarlyUnlock(StoreItemRef storeItem)
		{
			return AddStoreItem(storeItem, false, true, EventSource.Store, null);
		}

		#endregion

		#region Traps

		public int GetTrapLevel(TrapRef trapRef)
		{
			int level;
			return gameState.trapLevels.TryGetValue(trapRef.id, out level) ? level : 0;
		}

		/// <summary>
		/// The copies of the trap held toward its next evolve.
		/// </summary>
		public int GetTrapCount(TrapRef trapRef)
		{
			return gameState.Inventory.GetCount(trapRef.id);
		}

		/// <summary>
		/// The evolve step from the trap's level to the next: the trap's evolves are listed from
		/// level 1 up. Null for a trap not owned or past its last step.
		/// </summary>
		public EvolveRef GetEvolveRef(TrapRef trapRef)
		{
			int level = GetTrapLevel(trapRef);
			if (level < 1 || level > trapRef.evolves.Count)
				return null;
			return reference.Get<EvolveRef>(trapRef.evolves[level - 1]);
		}

		/// <summary>
		/// Raises the trap a level, using up the copies its evolve step asks for.
		/// </summary>
		public void EvolveTrap(TrapRef trapRef)
		{
			var evolveRef = GetEvolveRef(trapRef);
			if (evolveRef == null || GetTrapCount(trapRef) < evolveRef.Get_itemsCount())
				throw new InvalidOperationException("Trap " + trapRef.id + " cannot evolve");

			gameState.Inventory.AddCount(trapRef.id, -evolveRef.Get_itemsCount());
			gameState.trapLevels[trapRef.id] = GetTrapLevel(trapRef) + 1;
		}

		/// <summary>
		/// The first copy of a robot makes the player its owner, not evolved (the robots the robot
		/// rules read); later copies are held as its parts.
		/// </summary>
		private void AddRobot(RobotRef robotRef, int count)
		{
			if (!gameState.Inventory.robots.ContainsKey(robotRef.id))
			{
				gameState.Inventory.robots[robotRef.id] = 0;
				count--;
			}
			gameState.Inventory.AddCount(robotRef.id, count);
		}

		/// <summary>
		/// The first copy of a trap makes the player its owner, at level 1; later copies are held
		/// toward its evolves.
		/// </summary>
		private void AddTrap(TrapRef trapRef, int count)
		{
			if (GetTrapLevel(trapRef) == 0)
			{
				gameState.trapLevels[trapRef.id] = 1;
				count--;
			}
			gameState.Inventory.AddCount(trapRef.id, count);
		}

		#endregion
	}
}
