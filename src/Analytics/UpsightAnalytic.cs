/*
 * Reports player state and in-game actions to the Upsight analytics SDK in two ways: as persistent
 * user attributes stored in Upsight, and as one-off custom events carrying a property dictionary.
 * The public Update/Increase methods route through private helpers that read the current attribute
 * from Upsight and write back only on change, or add to the stored count. Event methods build a
 * dictionary that nearly always starts with the player level and send it through
 * RecordCustomEvent. Currency events chain: add and spend events each emit a follow-up balance
 * event for the same currency. Attribute values are ints in Upsight, so long values are clamped
 * before writing.
 */
using System.Collections.Generic;
using System;
using Zenmetor.Facebook;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	public class UpsightAnalytic
	{
		
		public UpsightAnalytic ()
		{
		}
		
		#region Internal fields
		
		/// <summary>
		/// Nested singleton logger; its constructor sets the logger name this class logs under.
		/// </summary>
		private class Logger : LoggerSingleton<Logger>
        {
			public Logger()
            {
				LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.Upsight.Analytic");
			}
		}
		
		#endregion
		
		
		#region Public methods
		/// <summary>
		/// Refreshes every player-level attribute from the given game state and global services in
		/// one pass, so it can be called after load or sync; each field is written only if it
		/// differs from what Upsight already holds.
		/// </summary>
		public void UpdatePlayerUserAttributes(GameState gameState)
		{
			UpdateStringUserAttributeIfNeeded("user_id", zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
			// Any IAP count above zero marks the user as paying (1); zero or negative gives 0.
			UpdateIntUserAttributeIfNeeded("paying_user", gameState.PlayerData.IAPsPurchased <= 0 ? 0 : 1);
			
			// Balances come from the currency rules rather than Calculator, and only currencies
			// that UpdateCurrencyBalance maps get written.
			foreach (CurrencyRef currency in Env.play.reference.GetAll<CurrencyRef>())
			{
				UpdateCurrencyBalance(currency.id, Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency.id));
			}
			
			UpdateEnergyLevel(gameState.PlayerData.EnergyBars);
			UpdatePVPWinStreak(gameState.consecutiveWinsRegularPVP);
			UpdateFacebookLoginState(Env.fb.loginState);
			UpdateLastEventRank(Calculator.GetGlobalEventRank());
			
			long basePower = InventoryUtils.GetBasePower(Env.play.reference,gameState.Inventory);
			UpdateBasePower(basePower);
			
			long dronePower = InventoryUtils.GetCurrentSupportDronePower(Env.play.reference, gameState.Inventory);			
			UpdateDronePower(dronePower);
		}
		
		public void UpdateClanUserAttributes(ClanState clanState)
		{
			// A null clan is stored as an empty string, so leaving a clan clears the attribute
			// instead of keeping the old name.
			UpdateStringUserAttributeIfNeeded("clan", clanState == null ? string.Empty : clanState.name);
		}
		
		// for debugging purpose;
		public string GetDebugInfo()
		{
			return "Upsight user attributes:";
		}
		
		#endregion
		
		#region user attributes managment
		
		/// <summary>
		/// Sets paying_user straight to 1 on purchase, without waiting for the next full refresh.
		/// </summary>
		public void TrackPurchaseIAP()
        {
            UpdateIntUserAttributeIfNeeded("paying_user", 1);
        }
		
		public void IncreaseRewardedVideoViewed(string milestone)
		{
			// One counter per milestone, e.g. milestone "x" increments "rv_complete_x".
			IncreaseIntUserAttribute("rv_complete_" + milestone);
		}
		
		public void IncreaseTotalADsViewed()
		{
			IncreaseIntUserAttribute("total_ads_viewed");
		}
		
		/// <summary>
		/// Maps currency ids to attribute names: "hc" to gold_balance, "sc" to cash_balance, "tc"
		/// to diamond_balance; any other id leaves attributeName null and nothing is written.
		/// </summary>
		public void UpdateCurrencyBalance(String currency, long amount)
		{
			string attributeName = null;
			switch (currency) 
			{
			case "hc":
				attributeName = "gold_balance";
				break;
			case "sc":
				attributeName = "cash_balance";
				break;
			case "tc":
				attributeName = "diamond_balance";
				break;
			}
			
			if (!string.IsNullOrEmpty(attributeName))
			{
				UpdateLongUserAttributeIfNeeded(attributeName, amount);
			}
		}
		
		public void UpdateEnergyLevel(int energy)
		{
			UpdateIntUserAttributeIfNeeded("energy_level", energy);
		}
		
		public void IncreaseDoubleRewardCash(long cash)
		{
			IncreaseLongUserAttribute("rv_cash_earned", cash);
		}


		public void IncreaseDeclinedMilestone(string milestone)
		{
			IncreaseIntUserAttribute("rv_decline_" + milestone);
		}
		
		public void UpdateFacebookLoginState(LoginState loginState)
		{
			// Both LoggedIn and LoggedInViaSdk count as logged in; every other state stores false.
			bool isLogged = loginState == LoginState.LoggedIn || loginState == LoginState.LoggedInViaSdk;
			
			UpdateBoolUserAttributeIfNeeded("facebook_login", isLogged);
		}
		
		
		public void UpdateGlobalLeaderboardRank(int rank)
		{
			UpdateIntUserAttributeIfNeeded("leaderboard_rank", rank);	
		}

		public void UpdateLastCompletedMissionStatus(bool success)
		{
			UpdateBoolUserAttributeIfNeeded("last_campaign_success", success);
		}
		
		public void UpdateLastCompletedPVPStatus(bool success)
		{
			UpdateBoolUserAttributeIfNeeded("last_pvp_success", success);
		}
		
		public void UpdateLastEventRank(int rank)
		{
			UpdateIntUserAttributeIfNeeded("last_event_rank", rank);
		}
		
		public void UpdatePVPWinStreak(int streak)
		{
			UpdateIntUserAttributeIfNeeded("pvp_win_streak", streak);
		}
		
		public void IncreasePVECompletedCount()
		{
			IncreaseIntUserAttribute("campaigns_completed");
		}
		
		public void IncreasePVPCompletedCount()
		{
			IncreaseIntUserAttribute("pvp_completed");
		}
		
		public void IncreaseOTOPurchases()
		{
			IncreaseIntUserAttribute("oto_purchases");
		}

		/// <summary>
		/// Bumps the type-specific counter and then the overall weapons_purchased counter; a type
		/// not in the switch increments only the overall counter.
		/// </summary>
		public void IncreaseWeaponPurchases(WeaponType weaponType) 
		{
			switch (weaponType) 
			{
				case WeaponType.Assault:
					IncreaseIntUserAttribute("assault_purchased");
					break;
				case WeaponType.Energy:
					IncreaseIntUserAttribute("tesla_purchased");
					break;
				case WeaponType.Heavy:
					IncreaseIntUserAttribute("heavy_purchased");
					break;
				case WeaponType.Sniper:
					IncreaseIntUserAttribute("sniper_purchased");
					break;
			}
			IncreaseIntUserAttribute("weapons_purchased");
		}
		
		public void UpdateDronePower(long power)
		{
            UpdateLongUserAttributeIfNeeded("drone_power", power);
		}
		
		public void UpdateBasePower(long power)
		{
			UpdateLongUserAttributeIfNeeded("base_power", power);
		}
		
		
		#endregion
		
		#region Internal methods for user attributes

		/// <summary>
		/// Upsight attributes are ints, so values above int.MaxValue are clamped, e.g.
		/// 3,000,000,000 is stored as 2,147,483,647.
		/// </summary>
		private void SetLongUserAttribute(string attributeName, long newCount)
		{
			SetIntUserAttribute(attributeName, newCount < int.MaxValue ? (int)newCount : int.MaxValue);
		}

		/// <summary>
		/// Reads the stored int and compares it with the long, writing through the clamping setter
		/// only when they differ.
		/// </summary>
		private void UpdateLongUserAttributeIfNeeded(string attributeName, long current)
		{
			if (Upsight.getUserAttributesInt(attributeName) != current)
			{
				SetLongUserAttribute(attributeName, current);
			}
		}

		/// <summary>
		/// Read-modify-write: adds the amount to the stored int in long arithmetic, then clamps on
		/// the way back.
		/// </summary>
		private void IncreaseLongUserAttribute(string attributeName, long amount)
		{
			SetLongUserAttribute(attributeName, Upsight.getUserAttributesInt(attributeName) + amount);
		}

		private void IncreaseIntUserAttribute(string attributeName)
		{
			IncreaseIntUserAttribute(attributeName, 1);
		}

		/// <summary>
		/// Read-modify-write on the stored value; two calls in a row with amount 1 on a stored 4
		/// leave 6.
		/// </summary>
		private void IncreaseIntUserAttribute(string attributeName, int amount)
		{
			SetIntUserAttribute(attributeName, Upsight.getUserAttributesInt(attributeName) + amount);
		}

		private void SetIntUserAttribute(string attributeName, int newCount)
		{
			Upsight.setUserAttributesInt(attributeName, newCount);
		}

		/// <summary>
		/// The IfNeeded helpers skip the SDK write when the stored value already matches, so full
		/// refreshes don't rewrite unchanged attributes.
		/// </summary>
		private void UpdateIntUserAttributeIfNeeded(string attributeName, int current)
		{
			if (Upsight.getUserAttributesInt(attributeName) != current)
			{
				SetIntUserAttribute(attributeName, current);
			}
		}

		private void SetStringUserAttribute(string attributeName, string newValue)
		{
			Upsight.setUserAttributesString(attributeName, newValue);
		}

		private void UpdateStringUserAttributeIfNeeded(string attributeName, string current)
		{
			if (Upsight.getUserAttributesString(attributeName) != current)
			{
				SetStringUserAttribute(attributeName, current);
			}
		}

		private void SetBoolUserAttribute(string attributeName, bool newValue)
		{
			Upsight.setUserAttributesBool(attributeName, newValue);
		}

		private void UpdateBoolUserAttributeIfNeeded(string attributeName, bool current)
		{
			if (Upsight.getUserAttributesBool(attributeName) != current)
			{
				SetBoolUserAttribute(attributeName, current);
			}
		}
		#endregion
		
		#region METRICS

		#region ADS - Rewarded Video
		/// <summary>
		/// Rewarded-video start event; pairs with ADS__RV_COMPLETED, which adds the reward item and
		/// amount under the same milestone.
		/// </summary>
		public void ADS__RV_STARTED (string milestone)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add ("level", Calculator.PlayerLevel());
			properties.Add ("milestone", milestone);
			
			RecordCustomEvent("ads.rv_started", properties);
		}
		
		public void ADS__RV_COMPLETED(string milestone, string reward_item, long reward_amount)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add ("level", Calculator.PlayerLevel());
			properties.Add ("amount", reward_amount);
			properties.Add ("reward", reward_item);
			properties.Add ("milestone", milestone);
			
			RecordCustomEvent("ads.rv_completed", properties);
		}
     
		#endregion
		
		public void PVP__VP_BALANCE(long vp)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add ("level", Calculator.PlayerLevel());
			properties.Add ("balance", vp);
			
			RecordCustomEvent("pvp.victorypoints.balance", properties);
		}
		
		/// <summary>
		/// Sends one of four events chosen by the two flags: pvp.success, pvp.failed,
		/// campaign.success or campaign.failed. Weapon powers are read for the weapon types of the
		/// first room wave set of the current mission.
		/// </summary>
		public void GAMEPLAY__MISSION_FINISH(bool win, bool pvp, OpponentStatsPVP opponentStats = null)
		{		
			string eventName;
			Dictionary<string, object> properties = new Dictionary<string, object>();
		
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("mission", PrototypeGame.Mission.Ref.id);			
			properties.Add("pri_weapon_power", GetEquippedWeaponPower(PrototypeGame.Mission.Ref.room_wave_sets[0].Weapon1));
			properties.Add("sec_weapon_power", GetEquippedWeaponPower(PrototypeGame.Mission.Ref.room_wave_sets[0].Weapon2));
			
			// When pvp is true, opponentStats must be non-null because its fields are read here.
			if (pvp)
			{
				properties.Add("drone_power", GetDronePower());
				// The enemy's primary power is its sniper power and its secondary is its assault
				// power.
				properties.Add("pri_weapon_power_enemy", opponentStats.sniperPower);
				properties.Add("sec_weapon_power_enemy", opponentStats.assaultPower);
				properties.Add("drone_power_enemy", GetEnemyDronePower());

				// The forfeit flag is only attached to losses, taken from the current objective's
				// result.
				if (!win)
				{
					properties.Add("forfeit", GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.Forfeit);
				}
				
				eventName = win ? "pvp.success" : "pvp.failed";
			}
			else
			{
				eventName = win ? "campaign.success" : "campaign.failed";
			}
			
			RecordCustomEvent(eventName, properties);
		}
		
		/// <summary>
		/// Returns 0 when the player has no weapon of that type, so the event still gets a value.
		/// </summary>
		private long GetEquippedWeaponPower(WeaponType wType)
		{			
			PlayerWeaponDescriptor weapon = Calculator.GetWeapon(wType);
			if (weapon == null)
			{
				return 0;
			}

			return Env.play.GetPower(weapon);
		}

		private long GetDronePower()
		{
			return InventoryUtils.GetCurrentSupportDronePower(Env.play.reference, Env.play.rules.gameState.Inventory);			
		}
		
		/// <summary>
		/// Returns 0 when the PvP boss has no drone data.
		/// </summary>
		private long GetEnemyDronePower()
		{
			SupportDroneData64 ddata = PrototypeGame.Mission.pvpBossData.drone_data;
			if (ddata == null)
			{
				return 0;
			}
			
			return InventoryUtils.GetSupportDronePower(Env.play.reference, ddata);	
		}

		public void PVP__ENERGY_REWARD()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("level", Calculator.PlayerLevel());
			RecordCustomEvent("pvp.energy.reward", properties);
		}

		public void PVP__ENERGY_PURCHASE(bool full)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("full_refill", full);
			RecordCustomEvent("pvp.energy.purchase", properties);
		}

		/// <summary>
		/// These overloads funnel into the six-argument string version; the ones without conversion
		/// pass withConversion false, and the ones without coefficients use the tier 1
		/// coefficients.
		/// </summary>
		public void ECONOMY__CONSUME_CURRENCY(CurrencyRef currency, long amount, string weaponId)
		{
			ECONOMY__CONSUME_CURRENCY(currency.id, amount, false, weaponId);
		}

		public void ECONOMY__CONSUME_CURRENCY(string currencyId, long amount, string weaponId)
		{
			ECONOMY__CONSUME_CURRENCY(currencyId, amount, false, weaponId);
		}

		public void ECONOMY__CONSUME_CURRENCY(CurrencyRef currency, long amount, bool withConversion, string itemId, bool instantUpgrade = false)
		{
			ECONOMY__CONSUME_CURRENCY(currency.id, amount, withConversion, itemId, instantUpgrade);
		}

		public void ECONOMY__CONSUME_CURRENCY(string currencyId, long amount, bool withConversion, string itemId, bool instantUpgrade = false)
		{
			TierCoefficientsRef coeffsRef = Env.play.rules.GetCoeffsByTier(1);
			ECONOMY__CONSUME_CURRENCY(currencyId, amount, withConversion, coeffsRef, itemId, instantUpgrade);	
		}

		public void ECONOMY__CONSUME_CURRENCY(CurrencyRef currency, long amount, bool withConversion, TierCoefficientsRef coeffsRef,  string itemId, bool instantUpgrade = false)
		{
			ECONOMY__CONSUME_CURRENCY(currency.id, amount, withConversion, coeffsRef, itemId, instantUpgrade);
		}

		/// <summary>
		/// With conversion, the missing part is paid in the default conversion currency first.
		/// Events are sent in order: a gold spend flagged as exchange for the converted value, a
		/// balance event for the target currency showing the balance plus the shortfall, then the
		/// spend of the full amount. E.g. balance 70 with a shortfall of 30 reports a balance of
		/// 100 before the spend.
		/// </summary>
		public void ECONOMY__CONSUME_CURRENCY(string currencyId, long amount, bool withConversion, TierCoefficientsRef coeffs,  string itemId, bool instantUpgrade = false)
		{
			if (withConversion) 
			{
				long lack = Env.play.rules.GetLackOfCurrency(currencyId, amount);

				string convertibleCurrencyId = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
				long convertedValue = Env.play.rules.GetConvertedValue(currencyId, coeffs, convertibleCurrencyId, lack);
				
				// The exchange spend is recorded under the HC currency id from the rules; this
				// call also sends an HC balance event.
				ECONOMY__CURRENCY_SPEND(Env.play.rules.GetCurrencyRules().GetHCCurrency().id,convertedValue, itemId, instantUpgrade, true);
				// realBalance is false so the supplied balance+lack is reported instead of the
				// live balance.
				ECONOMY__CURRENCY_BALANCE(currencyId, false, GetCurrencyBalance(currencyId) + lack);
				ECONOMY__CURRENCY_SPEND(currencyId, amount, itemId, instantUpgrade, false);
			}
			else
			{
				ECONOMY__CURRENCY_SPEND(currencyId, amount, itemId, instantUpgrade, false);
			}
		}

		public void ECONOMY__CURRENCY_ADD(CurrencyRef currency, long amount, EventSource eventSource)
		{
			ECONOMY__CURRENCY_ADD(currency.id, amount, eventSource);
		}

		/// <summary>
		/// Turns an EventSource into a source label and an earn/reward flag. The label defaults to
		/// the enum name with earn true; VIP becomes "vip" and ladder, PvP and clan war sources
		/// become "reward", both with earn false.
		/// </summary>
		public void ECONOMY__CURRENCY_ADD(string currency, long amount, EventSource eventSource)
		{
			string sourceName = eventSource.ToString();
			bool earn = true;

			switch (eventSource)
			{
				case EventSource.VIP:
					sourceName = "vip";
					earn = false;
					break;

				case EventSource.Game:
					// Game income is labelled "mission" only while a mission id is active;
					// otherwise it keeps the enum name.
					if (!string.IsNullOrEmpty(Env.play.rules.gameState.ActiveMissionID)) 
					{
						sourceName = "mission";
					}
					break;
					
				case EventSource.Bracket:
				case EventSource.PVP:
				case EventSource.PVPBracket:
				case EventSource.ClanWarSeason:
					sourceName = "reward";
					earn = false;
					break;
			}

			ECONOMY__CURRENCY_ADD(currency, amount, sourceName, earn);
		}

		public void ECONOMY__CURRENCY_ADD (CurrencyRef currency, long amount, string source, bool earn)
		{
			ECONOMY__CURRENCY_ADD(currency.id, amount, source, earn);
		}

		/// <summary>
		/// earn picks the ".earn" event name and false picks ".reward". Gold events carry the
		/// current balance, while cash and diamond events carry the source as "type".
		/// </summary>
		public void ECONOMY__CURRENCY_ADD (string currency, long amount, string source, bool earn)
		{
			string eventName = string.Empty;
			Dictionary<string, object> properties = new Dictionary<string, object>();

			switch (currency)
			{
				case "hc":
					eventName = earn ? "economy.gold.earn" : "economy.gold.reward";
					properties.Add("balance", GetCurrencyBalance(currency));
					break;
			
				case "sc":
					eventName = earn ? "economy.cash.earn" : "economy.cash.reward";
					properties.Add("type", source.ToString());			
					break;

				case "tc":
					eventName = earn ? "economy.diamonds.earn" : "economy.diamonds.reward";
					properties.Add("type", source.ToString());			
					break;
			}

			// Zero or negative amounts and unknown currency ids send nothing, not even the
			// follow-up balance event.
			if (amount > 0 && !string.IsNullOrEmpty(eventName))
			{
				properties.Add("level", Calculator.PlayerLevel());
				properties.Add("amount", amount);
				RecordCustomEvent(eventName, properties);

				ECONOMY__CURRENCY_BALANCE (currency);
			}
		}

		/// <summary>
		/// Unlike the add path there is no amount check, so a zero cost is still recorded. Gold
		/// spends carry the item plus instant-upgrade and exchange flags; cash and diamond spends
		/// carry the item as "purchase".
		/// </summary>
		public void ECONOMY__CURRENCY_SPEND (string currency, long amount, string itemId, bool instantUpgrade, bool exchange)
		{
			string eventName = string.Empty;
			Dictionary<string, object> properties = new Dictionary<string, object>();
			
			switch (currency)
			{
				case "hc":
					eventName = "economy.gold.spend";
					properties.Add("item", itemId);
					properties.Add("instant_upgrade", instantUpgrade);
					properties.Add("exchange", exchange);		
					break;
				
				case "sc":
					eventName = "economy.cash.spend";
					properties.Add("purchase", itemId);			
					break;
				
				case "tc":
					eventName = "economy.diamonds.spend";
					properties.Add("purchase", itemId);			
					break;
			}

			if (!string.IsNullOrEmpty(eventName))
			{
				properties.Add("level", Calculator.PlayerLevel());
				properties.Add("cost", amount);
				RecordCustomEvent(eventName, properties);

				// Each recorded spend is followed by a balance event read after the spend call,
				// from the live balance.
				ECONOMY__CURRENCY_BALANCE (currency);
			}
		}

		
		/// <summary>
		/// By default reports the live balance; callers pass realBalance false with an explicit
		/// balance to report a computed value, as the conversion path does.
		/// </summary>
		public void ECONOMY__CURRENCY_BALANCE (string currency, bool realBalance = true, long balance = 0)
		{
			string eventName = string.Empty;
			Dictionary<string, object> properties;
			
			switch (currency)
			{
				case "hc":
					eventName = "economy.gold.balance";
					break;
				
				case "sc":
					eventName = "economy.cash.balance";
					break;
				
				case "tc":
					eventName = "economy.diamonds.balance";
					break;
			}

			if (!string.IsNullOrEmpty(eventName))
			{
				properties = new Dictionary<string, object>();
				properties.Add("level", Calculator.PlayerLevel());
				properties.Add("balance", realBalance ? GetCurrencyBalance(currency) : balance);

				RecordCustomEvent(eventName, properties);
			}
		}

		/// <summary>
		/// Returns 0 for any currency id other than the three handled.
		/// </summary>
		private long GetCurrencyBalance (string currency)
		{
			long balance = 0;

			switch (currency)
			{
				case "hc":
					balance = Calculator.HardCurrencyBalance();
					break;
				
				case "sc":
					balance = Calculator.SoftCurrencyBalance();
					break;
				
				case "tc":
					balance = Calculator.ThirdCurrencyBalance();
					break;
			}

			return balance;
		}

		/// <summary>
		/// Nothing is recorded when Integrity.IsJailbroken() returns true.
		/// </summary>
		public void ECONOMY__IAP_BUY(IAPContext context)
		{
            if (Integrity.IsJailbroken())
            {
                return;
            }
            
            StoreItemRef item = Env.play.reference.Get<StoreItemRef>(context.iap.Get_store_item_id());

			// A store item counts as a gold purchase only when it is a currency whose id is "hc";
			// every other IAP goes to economy.iap.buy.
			bool isGoldBuy = (item.item is CurrencyRef && item.item.id == "hc");
			
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("IAP_bundle", Calculator.IAPPack(context));
			properties.Add("cost", Calculator.IAPCost(context));

			if (isGoldBuy) 
			{
				properties.Add("balance", Calculator.HardCurrencyBalance());
				properties.Add("amount", item.amount);

				string navigationName = Calculator.GetOriginNavigation();
				// If the origin navigation name matches a category flagged in_store, the source is
				// reported as "store" instead of that name.
				CategoryRef category = Env.play.reference.Find<CategoryRef>(navigationName);
				if (category != null && category.in_store) 
				{
					navigationName = "store";
				}

				properties.Add("source", navigationName);
			}
			else
			{
				// Capped at 1: an amount of 5 reports 1, while 0 or a fraction below 1 is passed
				// through unchanged.
				properties.Add("value", (item.amount >= 1) ? 1 : item.amount);
			}

			RecordCustomEvent (isGoldBuy ? "economy.gold.buy" : "economy.iap.buy", properties);
		}

		/// <summary>
		/// storeItem.item must be a PlayerWeaponRef, since the result of the as-cast is
		/// dereferenced directly.
		/// </summary>
		public void ECONOMY__BUY_WEAPON(StoreItemRef storeItem, string currencyId, long price)
		{
			PlayerWeaponRef weaponRef = storeItem.item as PlayerWeaponRef;
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("weapon", weaponRef.id);
			properties.Add("cost", price);
			properties.Add("currency", currencyId);
			properties.Add("type", GetWeaponType(weaponRef.Get_type()));

			RecordCustomEvent("economy.weapon.buy", properties);
		}

		public void ECONOMY__EARN_WEAPON(StoreItemRef storeItem)
		{
			PlayerWeaponRef weaponRef = storeItem.item as PlayerWeaponRef;
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("weapon", weaponRef.id);

			// Earned weapons still report the store item's main price and currency, so cost
			// reflects the item's listed value rather than anything paid.
			long price = storeItem.GetMainPrice();
			string currencyId = storeItem.GetMainPriceCurrency();
			properties.Add("currency", currencyId);
			properties.Add("cost", price);

			properties.Add("type", GetWeaponType(weaponRef.Get_type()));

			RecordCustomEvent("economy.weapon.earn", properties);
		}

		/// <summary>
		/// Called once the upgrade is applied: start_power is the current power minus what this
		/// upgrade adds. E.g. current 1200 with the upgrade adding 150 gives start_power 1050 and
		/// power 150.
		/// </summary>
		public void ECONOMY__WEAPON_UPGRADE(UpgradeRef upgrade, string currencyId, long price, PlayerWeaponRef weapon)
		{			
			PlayerWeaponDescriptor desc = Env.player.GetWeapon(weapon.id);
			
			long upgradePower = desc.GetAdditionalUpgradePower(upgrade);
			long startPower = Env.play.GetPower(desc) - upgradePower;

			Dictionary<string, object> properties = new Dictionary<string, object> ();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("weapon", weapon.id);
			properties.Add("currency", currencyId);
			properties.Add("cost", price);
			// The type is the parameter id with its "weapon_parameter_" prefix removed.
			properties.Add("type", upgrade.parameter_id.ToString().Replace("weapon_parameter_", string.Empty));
			
			// Weapon upgrades number levels from parent_levels_count while base upgrades use
			// upgrade.level; both add 1.
			properties.Add("upgradeLevel", upgrade.parent_levels_count + 1);
			properties.Add("start_power", startPower);
			properties.Add("power", upgradePower);

			RecordCustomEvent("economy.weapon.upgrade", properties);
		}
		
		public void ECONOMY__BASE_UPGRADE(UpgradeRef upgrade, string currencyId, long price)
		{					
			// Uses the currently equipped base; start_power is computed the same way as for
			// weapons.
			BaseDescriptor desc = Env.play.GetEquippedBaseDescriptor();
			
			long upgradePower = desc.GetAdditionalUpgradePower(upgrade);
			long startPower = Env.play.GetPower(desc) - upgradePower;

			Dictionary<string, object> properties = new Dictionary<string, object> ();
			properties.Add("level", Calculator.PlayerLevel());
			properties.Add("currency", currencyId);
			properties.Add("cost", price);
			properties.Add("type", upgrade.parameter_id.ToString().Replace("base_parameter_", string.Empty));			
			properties.Add("upgradeLevel", upgrade.level + 1);
			
			properties.Add("start_power", startPower);
			properties.Add("power", upgradePower);

			RecordCustomEvent("economy.base.upgrade", properties);
		}

		/// <summary>
		/// Returns an empty string for types not listed; Energy is reported as "tesla", matching
		/// the purchase counters above.
		/// </summary>
		private string GetWeaponType(WeaponType wType)
		{
			string wTypeName = string.Empty;
			switch (wType)
			{
				case WeaponType.Assault:
					wTypeName = "assault";
					break;
				case WeaponType.Heavy:
					wTypeName = "heavy";
					break;
				case WeaponType.Sniper:
					wTypeName = "sniper";
					break;
				case WeaponType.Energy:
					wTypeName = "tesla";
					break;
			}

			return wTypeName;
		}
		
		/// <summary>
		/// Single exit point for all custom events sent to the Upsight SDK.
		/// </summary>
		private void RecordCustomEvent(string eventName, Dictionary<string, object> properties) {
			Upsight.recordCustomEvent(eventName, properties);
		}
		
		#endregion
		
		public enum CURRENCY_SOURCE
		{
			offerwall,
			video,
			reward,
			collect,
			pvp_mission,
			base_upgrade,
			pvp,
			exchange
		}
	}
}
