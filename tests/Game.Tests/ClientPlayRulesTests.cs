/*
 * Checks ClientPlayRules on a freshly booted game whose new player starts with 2000 sc and 20 hc.
 * Each test calls one rule method, then asserts the currency amounts or inventory it changed and
 * the analytics it left in Upsight.events and Env.gameAnalytics.events. The constructor resets
 * Upsight after booting, so Reported() sees only what the test body caused. Tests also change
 * _rules.gameState directly to set up a case or to go around the rules.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	using Object = UnityEngine.Object;

	/// <summary>
	/// The client's rules as the start builds them, on a new player's state (2000 sc, 20 hc):
	/// each rule as PlayRules applies it, then its analytics.
	/// </summary>
	public class ClientPlayRulesTests : EngineTest
	{
		/// <summary>
		/// The same object as Env.play.rules, cast once. A cast failure here would fail every test
		/// in the class before it runs.
		/// </summary>
		private readonly ClientPlayRules _rules;

		public ClientPlayRulesTests()
		{
			BootGame();
			Engine.RunFrames(2);
			_rules = (ClientPlayRules)Env.play.rules;
			// Boot and the two frames already record events, so the reset must come after them or
			// every Reported() string would start with them.
			Upsight.Reset();
		}

		/// <summary>
		/// Reads through the currency rules, so it shows exactly what GiveReward, AddHCBySubs and
		/// the others added.
		/// </summary>
		private long Amount(string currencyId) { return _rules.GetCurrencyRules().GetCurrencyAmount(currencyId); }

		// The currency adds and weapon earns reported, as "name:amount-or-weapon".
		private static string Reported()
		{
			// Balance events are dropped. Each remaining event shows its "amount" property or,
			// when it has none, its "weapon" property converted through InternedString. An event
			// with neither property throws KeyNotFoundException here.
			return string.Join(" ", Upsight.events.Where(e => !e.name.EndsWith(".balance"))
				.Select(e => e.name + ":" + (e.properties.ContainsKey("amount") ? e.properties["amount"] : (string)(InternedString)e.properties["weapon"])));
		}

		[Fact]
		public void RewardsAndItems_AreGivenThenReportedWithTheirSource()
		{
			// reward_mission_001 adds 500 sc and 5 hc: 2000 + 500 = 2500 and 20 + 5 = 25, and both
			// adds are reported with type "reward".
			_rules.GiveReward(Env.play.reference.Get<RewardRef>("reward_mission_001"), DateTime.UtcNow, EventSource.PVP);
			Assert.Equal(new[] { 2500L, 25L }, new[] { Amount("sc"), Amount("hc") });
			Assert.Equal("economy.cash.reward:500 economy.gold.reward:5", Reported());
			Assert.Equal("reward", Upsight.events.First(e => e.name == "economy.cash.reward").properties["type"]);

			Upsight.Reset();
			var m4 = Env.play.reference.Get<StoreItemRef>("store_weapon_assault_m4");
			// A store weapon added this way is reported as an earn naming the weapon id, not the
			// store item id.
			Assert.True(_rules.AddStoreItem(m4, false, true, EventSource.Game, null));
			Assert.Equal("economy.weapon.earn:weapon_assault_m4", Reported());

			// A weapon bought in the store is not an earned one.
			Upsight.Reset();
			_rules.AddBoughtWeapon(m4, true, EventSource.Store);
			Assert.Equal(string.Empty, Reported());
		}

		[Fact]
		public void PrizesAndDuels_AreGivenThenReported()
		{
			_rules.AddHCBySubs(3, DateTime.UtcNow);
			_rules.OnPushNotificationsButtonPressed(2);
			_rules.FinishDuel(new RewardData { Win = true, ThirdCurrencyVault = 4, ThirdCurrencySupply = 1 }, false, DateTime.UtcNow, null);
			// The vault holds a new player's supply of 5 and the duel's 5.
			Assert.Equal(new[] { 25L, 10L }, new[] { Amount("hc"), Amount("tc") });
			Assert.Equal("economy.gold.earn:3 economy.gold.earn:2 economy.diamonds.earn:5", Reported());
			Assert.Equal("pvp_mission", Upsight.events.First(e => e.name == "economy.diamonds.earn").properties["type"]);
		}

		[Fact]
		public void DoubleMissionReward_IsGivenOnceForAMissionOfferedIt()
		{
			// The mission is not yet in doubleRewardCVAMissions, so nothing is given or reported.
			_rules.GiveCVADoubleMissionReward("mission_harbor_arrival");
			Assert.Equal(2000, Amount("sc"));
			Assert.Equal(string.Empty, Reported());

			_rules.gameState.doubleRewardCVAMissions.Add("mission_harbor_arrival");
			_rules.GiveCVADoubleMissionReward("mission_harbor_arrival");
			Assert.Equal(new[] { 2500L, 25L }, new[] { Amount("sc"), Amount("hc") });
			// The mission is removed once its reward is given, so a second call would give
			// nothing.
			Assert.Empty(_rules.gameState.doubleRewardCVAMissions);
			Assert.Equal("economy.cash.reward:500 economy.gold.reward:5", Reported());
			// The cash from this reward also goes into the rv_cash_earned user attribute.
			Assert.Equal(500, Upsight.getUserAttributesInt("rv_cash_earned"));
		}

		[Fact]
		public void AdRewards_CurrencyOnClaimAndOfferItemsWithTheirDialog()
		{
			// A currency ad reward only opens HardCurrencyDialog. The amount is added when
			// ButtonClaim is tapped (20 becomes 23), and the dialog is destroyed, which Unity's
			// null comparison shows.
			_rules.GiveUpsightReward("hc", 3, DateTime.UtcNow);
			Assert.Equal(20, Amount("hc"));
			var hc = Object.FindObjectOfType<HardCurrencyDialog>();
			Assert.Equal("3", hc.Amount.label.text);
			DialogTests.Tap(hc, "ButtonClaim");
			Assert.True(Amount("hc") == 23 && hc == null);
			Assert.Equal("economy.gold.reward:3", Reported());

			int energy = _rules.gameState.Inventory.GetCount("energy_refill_small");
			// The free-items offer adds one small energy refill at once, stores its store item in
			// Env.play.cvaOfferReward and opens CVAOfferDialog straight away.
			_rules.GiveUpsightReward("cva_free_items_energy", 1, DateTime.UtcNow);
			Assert.Equal(energy + 1, _rules.gameState.Inventory.GetCount("energy_refill_small"));
			Assert.Equal("store_energy_refill_small", (string)Env.play.cvaOfferReward.id);
			var free = Object.FindObjectOfType<CVAOfferDialog>();
			Assert.Equal("Small energy refill", free.Reward.label.text);
			DialogTests.Tap(free, "ButtonOK");

			// Any other offer's dialog waits for the menu.
			_rules.GiveUpsightReward("cva_offer_energy", 1, DateTime.UtcNow);
			Assert.Equal(energy + 2, _rules.gameState.Inventory.GetCount("energy_refill_small"));
			Assert.Null(Object.FindObjectOfType<CVAOfferDialog>());
			// Only after the menu scene loads and two frames run does the held dialog appear, as a
			// REWARD dialog.
			DialogTests.LoadMenu();
			Engine.RunFrames(2);
			Assert.Equal(CVAOfferDialog.DialogType.REWARD, Object.FindObjectOfType<CVAOfferDialog>().type);
			// Each ad reward adds one AD__AD_CONVERSION analytics event: the currency one with its
			// amount, the offers with their id and UPSIGHT.
			Assert.Equal(new[] { "AD__AD_CONVERSION 3", "AD__AD_CONVERSION cva_free_items_energy UPSIGHT", "AD__AD_CONVERSION cva_offer_energy UPSIGHT" },
				Env.gameAnalytics.events.Where(e => e.StartsWith("AD__")));
		}

		[Fact]
		public void EvolutionUpgrade_DropsTheCachedMaxTier()
		{
			_rules.AddStoreItem(Env.play.reference.Get<StoreItemRef>("store_weapon_assault_m4"), false, false, EventSource.Game, null);
			Assert.Equal(0, _rules.GetMaxEvolvedWeaponTier(WeaponType.Assault));

			// The first call assigns a non-evolution upgrade through the rules. The second changes
			// the inventory directly, so the cached max tier stays 0.
			_rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_robot_shield_damage, "upgrade_m4_damage_2");
			_rules.gameState.Inventory.ChangeUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			Assert.Equal(0, _rules.GetMaxEvolvedWeaponTier(WeaponType.Assault));

			// Assigning the evolution tier through the rules drops the cache, so the tier is read
			// again as 2.
			_rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			Assert.Equal(2, _rules.GetMaxEvolvedWeaponTier(WeaponType.Assault));
		}
	}
}
