/*
 * Checks PlayRules on its own, with no server or message flow involved. Each test builds the rules
 * over the booted game's catalogue and a fresh GameState holding 100 sc and 5 hc. It then calls
 * one rule and reads the result back through the rules' currency, level and inventory getters.
 * Every amount asserted below follows from that starting purse and the catalogue entries the tests
 * name.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	public class PlayRulesTests : EngineTest
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so these rules and their state never carry
		/// from one test to the next.
		/// </summary>
		private readonly PlayRules _rules;

		public PlayRulesTests()
		{
			BootGame();
			// BootGame runs first because Env.play.reference is the catalogue the rules read
			// prices, rewards and conversion ratios from.
			_rules = new PlayRules(Env.play.reference, new StoreRules(), new GameState());
			// This starting purse of 100 sc and 5 hc is what every balance below is counted from.
			_rules.gameState.currencies["sc"] = 100;
			_rules.gameState.currencies["hc"] = 5;
		}

		[Fact]
		public void ConsumeCurrency_TakesThePriceAndConvertsWhatIsLackingIntoHardCurrency()
		{
			// Without conversion the price simply comes off the balance: 100 - 40 leaves 60.
			_rules.ConsumeCurrency("sc", 40, false);
			Assert.Equal(60, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));

			// 160 sc lacks 100; at tier 1 (hc worth 80 sc) that costs 1.25, so 2 hc.
			_rules.ConsumeCurrency(null, "sc", 160, true, _rules.GetCoeffsByTier(1));
			// All 60 sc held go toward the price first, so sc ends at 0, and the 2 hc spent leave
			// 5 - 2 = 3.
			Assert.Equal(0, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Equal(3, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
		}

		[Fact]
		public void ConsumeCurrency_RefusesAPriceThePlayerCannotPay()
		{
			// 101 is one more than the 100 sc held, and conversion is not allowed here.
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency("sc", 101, false));
			// With conversion the lack is 6 * 80 + 1 = 481 sc, which at 80 sc a hc needs 7 hc
			// against the 5 held.
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency(null, "sc", 100 + 6 * 80 + 1, true, _rules.GetCoeffsByTier(1)));
			// A hc price above the 5 hc held is refused even with conversion allowed.
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency(null, "hc", 6, true, _rules.GetCoeffsByTier(1)));
			// A refused call takes nothing at all, so every balance stays as set up, including tc,
			// which was never given.
			Assert.Equal(100, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Equal(5, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			Assert.Equal(0, _rules.GetCurrencyRules().GetCurrencyAmount("tc"));
		}

		[Fact]
		public void Conversion_UsesTheTiersRatiosRoundedUp()
		{
			// tier_for_formula is 1 for tier 0.5 and 2 for 2.7: a fractional tier is cut down to a
			// whole one and never goes below 1.
			Assert.Equal(1f, _rules.GetCoeffsByTier(0.5f).tier_for_formula);
			Assert.Equal(2f, _rules.GetCoeffsByTier(2.7f).tier_for_formula);
			// At tier 1 a hc is worth 80 sc, so 160 sc is exactly 2 hc and 161 rounds up to 3.
			Assert.Equal(2, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(1), "hc", 160));
			Assert.Equal(3, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(1), "hc", 161));
			// Tier 3 has its own ratio of 120 sc a hc, so 240 sc gives 2.
			Assert.Equal(2, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(3), "hc", 240));
			// The lack is the part of a price the balance does not cover: 0 for 100 against the
			// 100 held, and 1 for 101.
			Assert.Equal(0, _rules.GetLackOfCurrency("sc", 100));
			Assert.Equal(1, _rules.GetLackOfCurrency("sc", 101));
			// Converting tc into hc throws rather than returning a value.
			Assert.Throws<InvalidOperationException>(() => _rules.GetConvertedValue("tc", _rules.GetCoeffsByTier(1), "hc", 1));
		}

		[Fact]
		public void CurrencyRulesAndPrices_FollowTheCatalogue()
		{
			// hc is the default conversion currency, which is why ConsumeCurrency above makes up a
			// lack in hc.
			Assert.Equal("hc", (string)_rules.GetCurrencyRules().GetHCCurrency().id);
			Assert.Equal("sc", (string)_rules.GetCurrencyRules().GetSCCurrency().id);
			Assert.Equal("hc", _rules.GetCurrencyRules().GetDefaultConversionCurrency());

			var offer = Env.play.reference.Get<StoreItemRef>("store_energy_refill_small");
			// GetPrice gives the offer's main price when asked in its main currency, and 0 for a
			// currency the offer is not priced in.
			Assert.Equal(offer.GetMainPrice(), PlayRules.GetPrice(offer, offer.GetMainPriceCurrency()));
			Assert.Equal(0, PlayRules.GetPrice(offer, "tc"));
		}

		[Fact]
		public void GiveReward_AddsItsCurrenciesExperienceAndStoreItems()
		{
			// The mission reward adds 500 sc, 5 hc, one small energy refill, the assault 02 barrel
			// upgrade and some experience.
			_rules.GiveReward(Env.play.reference.Get<RewardRef>("reward_mission_001"), DateTime.UtcNow, EventSource.Game);

			Assert.Equal(600, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Equal(10, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			Assert.Equal(1, _rules.gameState.Inventory.GetCount("energy_refill_small"));
			Assert.True(_rules.gameState.Inventory.HasItem("upgrade_assault_02_barrel"));
			// That experience leaves the player on level 1, 40% of the way through it, which
			// GetPlayerExpNew counts back as 120 total experience.
			Assert.Equal(1, _rules.GetPlayerLevel());
			Assert.Equal(0.4f, _rules.GetPlayerLevelPercent(), 4);
			Assert.Equal(120, _rules.GetPlayerExpNew(1, _rules.GetPlayerLevelPercent()));
		}

		[Fact]
		public void Experience_RaisesTheLevelAndStopsAtTheLast()
		{
			// PlayerData is edited directly to place the player near the end of level 7 before the
			// reward is given.
			var data = _rules.gameState.PlayerData;
			data.Level = 7;
			data.LevelPercent = 0.9f;
			// Level 7 at 0.9 is 4040 total experience. The reward's experience carries that past
			// the start of level 8, leaving 60 of that level's 1300.
			Assert.Equal(4040, _rules.GetPlayerExpNew(7, 0.9f));
			_rules.GiveReward(Env.play.reference.Get<RewardRef>("reward_mission_001"), DateTime.UtcNow, EventSource.Game);
			Assert.Equal(8, _rules.GetPlayerLevel());
			Assert.Equal(60f / 1300f, _rules.GetPlayerLevelPercent(), 4);

			// Level 8 has no level-up reward, level 9 has reward_level_9, and a level far past the
			// last gives null.
			Assert.Null(_rules.GetLevelUpReward(8));
			Assert.Equal("reward_level_9", (string)_rules.GetLevelUpReward(9).id);
			Assert.Null(_rules.GetLevelUpReward(42));

			// At level 10 the same reward adds no progress, so both level and percent stay where
			// they were.
			data.Level = 10;
			data.LevelPercent = 0f;
			_rules.GiveReward(Env.play.reference.Get<RewardRef>("reward_mission_001"), DateTime.UtcNow, EventSource.Game);
			Assert.Equal(10, _rules.GetPlayerLevel());
			Assert.Equal(0f, _rules.GetPlayerLevelPercent());
		}

		[Fact]
		public void AddStoreItem_AddsAnItemOnceAndCountsAndCurrenciesEachTime()
		{
			var weapon = Env.play.reference.Get<StoreItemRef>("store_weapon_assault_02");
			// The first add of a weapon returns true. A second add returns false and leaves a
			// single copy in items.
			Assert.True(_rules.AddStoreItem(weapon, false, true, EventSource.Store, null));
			Assert.False(_rules.AddStoreItem(weapon, false, true, EventSource.Store, null));
			Assert.Single(_rules.gameState.Inventory.items.FindAll(i => i == "weapon_assault_02"));

			var energy = Env.play.reference.Get<StoreItemRef>("store_energy_refill_small");
			// Consumables count up on each add instead, so two adds of the small refill give a
			// count of 2.
			_rules.AddStoreItem(energy, false, true, EventSource.Store, null);
			_rules.AddStoreItem(energy, false, true, EventSource.Store, null);
			Assert.Equal(2, _rules.gameState.Inventory.GetCount("energy_refill_small"));

			// A hc pack pays its currency on every add: 5 + 100 gives 105.
			_rules.AddStoreItem(Env.play.reference.Get<StoreItemRef>("store_hc_pack_small"), true, true, EventSource.Store, null);
			Assert.Equal(105, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
		}

		[Fact]
		public void AddStoreItem_APackGivesItsStoreItemsOnce_AndARobotIsOwnedThenGathersParts()
		{
			var pack = Env.play.reference.Get<StoreItemRef>("pack_endless_unlock_1");
			// A pack adds its own id to items, followed by the store items it contains, in the
			// order the assertion lists.
			Assert.True(_rules.AddStoreItem(pack, true, true, EventSource.Store, null));
			Assert.Equal(new[] { "pack_endless_unlock_1", "weapon_assault_02", "weapon_assault_m4" }, _rules.gameState.Inventory.items);
			// A second add of the same pack returns false and adds nothing, so items stays at
			// three entries.
			Assert.False(_rules.AddStoreItem(pack, true, true, EventSource.Store, null));
			Assert.Equal(3, _rules.gameState.Inventory.items.Count);

			var robot = Env.play.reference.Get<StoreItemRef>("store_robot_guardian");
			// The first robot add makes the robot owned at its first evolve step. The other two
			// adds become a count of 2, and the robot id never appears in items.
			for (int i = 0; i < 3; i++)
				_rules.AddStoreItem(robot, false, true, EventSource.Store, null);
			Assert.Equal("robot_evolve_guardian_1", (string)_rules.GetRobotRules().GetCurEvolveRef("robot_guardian").id);
			Assert.Equal(2, _rules.gameState.Inventory.GetCount("robot_guardian"));
			Assert.DoesNotContain("robot_guardian", _rules.gameState.Inventory.items);
		}

		[Fact]
		public void RefreshSubs_HoldsAProductOnlyWhileARenewalHasNotExpired()
		{
			var now = DateTime.UtcNow;
			// Builds a renewal for a product id with the given expiry time.
			Func<string, DateTime, SubscriptionRenewal> renewal = (product, expiry) => new SubscriptionRenewal { productId = product, expiryTime = expiry };
			// Only renewals that expire after now are kept: monthly expired a day ago and is
			// dropped, while yearly is held.
			_rules.RefreshSubs(new List<SubscriptionRenewal> { renewal("monthly", now.AddDays(-1)), renewal("yearly", now.AddDays(1)) }, now);
			Assert.Equal(new[] { "yearly" }, _rules.gameState.subscriptions.ConvertAll(s => s.productId));
			// A refresh replaces the list instead of adding to it, so a lone expired yearly
			// renewal leaves no subscriptions at all.
			_rules.RefreshSubs(new List<SubscriptionRenewal> { renewal("yearly", now.AddDays(-2)) }, now);
			Assert.Empty(_rules.gameState.subscriptions);
		}

		[Fact]
		public void Traps_AreOwnedAtLevelOneAndEvolveWithTheCopiesTheirStepAsks()
		{
			var trap = Env.play.reference.Get<TrapRef>("trap_mine_shock");
			var store = Env.play.reference.Get<StoreItemRef>("store_trap_mine_shock");
			// A trap that is not owned has no evolve step yet.
			Assert.Null(_rules.GetEvolveRef(trap));

			// The first of the four adds makes the trap owned at level 1. The other three become
			// its copies, and the step to level 2 is then offered.
			for (int i = 0; i < 4; i++)
				_rules.AddStoreItem(store, false, true, EventSource.Store, null);
			Assert.Equal(1, _rules.GetTrapLevel(trap));
			Assert.Equal(3, _rules.GetTrapCount(trap));
			Assert.Equal("evolve_trap_mine_shock_2", (string)_rules.GetEvolveRef(trap).id);

			// Evolving spends the three copies the step asks for and raises the level to 2. With
			// no copies left, a second evolve throws and the level stays at 2.
			_rules.EvolveTrap(trap);
			Assert.Equal(2, _rules.GetTrapLevel(trap));
			Assert.Equal(0, _rules.GetTrapCount(trap));
			Assert.Throws<InvalidOperationException>(() => _rules.EvolveTrap(trap));
			Assert.Equal(2, _rules.GetTrapLevel(trap));
		}

		[Fact]
		public void WeaponUpgrades_ReplaceByParameterAndAnEvolutionUpgradeEvolvesTheWeapon()
		{
			// The M4 is put straight into items so that upgrades can be assigned to an owned
			// weapon.
			_rules.gameState.Inventory.items.Add("weapon_assault_m4");
			_rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_robot_shield_damage, "upgrade_m4_damage_1");
			// A second upgrade for the same parameter replaces the first, and damage upgrades
			// alone do not make the weapon evolved.
			_rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_robot_shield_damage, "upgrade_m4_damage_2");
			Assert.False(_rules.IsWeaponEvolved("weapon_assault_m4"));
			Assert.Equal(0, _rules.GetMaxEvolvedWeaponTier(WeaponType.Assault));

			// An evolution tier upgrade marks the weapon evolved and raises the best Assault tier
			// to 2, while other weapon types stay at 0.
			_rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			Assert.True(_rules.IsWeaponEvolved("weapon_assault_m4"));
			Assert.Equal(2, _rules.GetMaxEvolvedWeaponTier(WeaponType.Assault));
			Assert.Equal(0, _rules.GetMaxEvolvedWeaponTier(WeaponType.Sniper));

			var upgrades = InventoryUtils.GetUpgradesRef<UpgradeRef>(Env.play.reference, _rules.gameState.Inventory.GetUpgrades("weapon_assault_m4"));
			// The weapon keeps one upgrade per parameter, damage_2 then evolution_2, and a null
			// upgrade list gives an empty list.
			Assert.Equal(new[] { "upgrade_m4_damage_2", "upgrade_m4_evolution_2" }, upgrades.ConvertAll(u => (string)u.id));
			Assert.Empty(InventoryUtils.GetUpgradesRef<UpgradeRef>(Env.play.reference, null));
		}

		[Fact]
		public void DuelsAndVideoRewards_AddTheirCurrenciesPointsAndItems()
		{
			var energy = Env.play.reference.Get<StoreItemRef>("store_energy_refill_small");
			// AP adds up over duels (30 + 5 = 35), and tc comes from the vault and supply parts (7
			// + 3 = 10). The listed store items are given with the result.
			_rules.FinishDuel(new RewardData { Win = true, AP = 30, ThirdCurrencyVault = 7, ThirdCurrencySupply = 3 }, false, DateTime.UtcNow, new List<StoreItemRef> { energy });
			_rules.FinishDuel(new RewardData { Win = true, AP = 5 }, false, DateTime.UtcNow, null);
			Assert.Equal(35, _rules.gameState.AP);
			Assert.Equal(10, _rules.GetCurrencyRules().GetCurrencyAmount("tc"));
			// Two wins in a row make a streak of 2, and the loss below resets it to 0.
			Assert.Equal(2, _rules.gameState.consecutiveWinsRegularPVP);
			Assert.Equal(1, _rules.gameState.Inventory.GetCount("energy_refill_small"));
			_rules.FinishDuel(new RewardData { Win = false }, false, DateTime.UtcNow, null);
			Assert.Equal(0, _rules.gameState.consecutiveWinsRegularPVP);

			// The double reward pays the mission's reward again (100 + 500 sc) and takes the
			// mission off the offer list.
			_rules.gameState.doubleRewardCVAMissions.Add("mission_harbor_arrival");
			_rules.GiveCVADoubleMissionReward("mission_harbor_arrival");
			Assert.Equal(600, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Empty(_rules.gameState.doubleRewardCVAMissions);

			// Upsight's 3 hc are added to the 10 held after the double reward, giving 13.
			_rules.GiveUpsightReward("hc", 3, DateTime.UtcNow);
			Assert.Equal(13, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			// GetStoreItemOf finds the store item that sells a given item id.
			Assert.Equal("store_weapon_assault_02", (string)_rules.GetStoreItemOf("weapon_assault_02").id);
		}

		[Fact]
		public void RateMe_GivesItsPrizeOnce()
		{
			// Called twice, the rate-me prize is paid only once: 5 + 10 = 15 hc, and the player is
			// marked as rated.
			_rules.IncentivizedRateMe();
			_rules.IncentivizedRateMe();
			Assert.True(_rules.gameState.RatedOrDenied);
			Assert.Equal(15, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
		}

		[Fact]
		public void StoreChecks_CanBuyWithConversionAndKnowSubscriptionsAndTimers()
		{
			var coeffs = _rules.GetCoeffsByTier(1);
			// Without conversion the price must fit inside the 100 sc held.
			Assert.True(_rules.CanBuyItem("s", "i", "i", "sc", 100, false, DateTime.UtcNow, coeffs));
			Assert.False(_rules.CanBuyItem("s", "i", "i", "sc", 101, false, DateTime.UtcNow, coeffs));
			// With conversion the 5 hc cover up to 5 * 80 = 400 sc more at tier 1, so 500 passes
			// and 501 fails.
			Assert.True(_rules.CanBuyItem("s", "i", "i", "sc", 100 + 5 * 80, true, DateTime.UtcNow, coeffs));
			Assert.False(_rules.CanBuyItem("s", "i", "i", "sc", 100 + 5 * 80 + 1, true, DateTime.UtcNow, coeffs));
			// A hc price above the hc held fails even with conversion.
			Assert.False(_rules.CanBuyItem("s", "i", "i", "hc", 6, true, DateTime.UtcNow, coeffs));

			// IsSubscription tells the VIP monthly product apart from a plain bundle.
			Assert.True(_rules.IsSubscription(Env.play.reference.Get<IAPRef>("iap_vip_monthly")));
			Assert.False(_rules.IsSubscription(Env.play.reference.Get<IAPRef>("iap_energy_bundle")));

			// GetWatchdogItem finds an entry by its Id and gives null when no entry has that Id.
			_rules.gameState.WatchdogItems.Add(new WatchdogItem { Id = "store_trap_mine_shock" });
			Assert.NotNull(_rules.GetWatchdogItem("store_trap_mine_shock"));
			Assert.Null(_rules.GetWatchdogItem("store_weapon_assault_02"));
		}

		[Fact]
		public void FinishMission_GivesTheRewardAndCompletesAWonMission()
		{
			var mission = Env.play.reference.Get<MissionRef>("mission_harbor_arrival");
			// Only a won mission has a reward; a lost one gives null.
			var reward = _rules.GetRewardsForMission(mission, true);
			Assert.Equal("reward_mission_001", (string)reward.id);
			Assert.Null(_rules.GetRewardsForMission(mission, false));
			Assert.True(_rules.CreateRewardDataFromRewardRef(true, reward).Win);

			_rules.gameState.LastPlayedMissionID = "mission_harbor_arrival";
			_rules.gameState.ActiveMissionID = "mission_harbor_arrival";
			// A lost finish completes nothing but still clears the active mission.
			_rules.FinishMission(false, true, DateTime.UtcNow, null, null);
			Assert.Empty(_rules.gameState.PlayerData.CompletedMissions);
			Assert.Null(_rules.gameState.ActiveMissionID);

			// A won finish pays the named reward (100 + 500 sc) and records the last played
			// mission as completed and as last completed. It also puts the mission on the double
			// reward list.
			_rules.FinishMission(true, true, DateTime.UtcNow, "reward_mission_001", null);
			Assert.Equal(600, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Contains("mission_harbor_arrival", _rules.gameState.PlayerData.CompletedMissions);
			Assert.Equal("mission_harbor_arrival", _rules.gameState.PlayerData.LastMissionCompleted);
			Assert.Equal(new[] { "mission_harbor_arrival" }, _rules.gameState.doubleRewardCVAMissions);
		}

		[Fact]
		public void DoubleMissionRewardOffer_IsTheFirstForTheMissionsTypeWhileItIsOffered()
		{
			// A mission gets an offer only while it is on the double-reward list.
			Assert.Null(_rules.GetDoubleMissionRewardCVAOffer("mission_harbor_boss"));
			_rules.gameState.doubleRewardCVAMissions.AddRange(new[] { "mission_harbor_boss", "mission_harbor_arrival" });
			// The boss mission gets the boss offer, and a regular mission gets the plain one.
			Assert.Equal("cva_double_reward_boss", (string)_rules.GetDoubleMissionRewardCVAOffer("mission_harbor_boss").id);
			Assert.Equal("cva_double_reward", (string)_rules.GetDoubleMissionRewardCVAOffer("mission_harbor_arrival").id);

			// Once a watchdog item carries the boss offer's id, the boss mission gets the plain
			// offer instead. A null mission id gives null.
			_rules.gameState.WatchdogItems.Add(new WatchdogItem { Id = "cva_double_reward_boss" });
			Assert.Equal("cva_double_reward", (string)_rules.GetDoubleMissionRewardCVAOffer("mission_harbor_boss").id);
			Assert.Null(_rules.GetDoubleMissionRewardCVAOffer(null));
		}
	}
}
