/*
 * Calls UpsightAnalytic's reporting methods directly and checks what reaches the Upsight class:
 * the recorded events, by name, order and property values, and the user attributes. The
 * constructor resets Upsight before booting and runs two frames before taking the analytic from
 * Env. The tests expect no other events to be recorded by then, since they compare whole event
 * lists or call Single. Mission and objective state is set through static fields on PrototypeGame
 * and GameplayController and cleared in a finally block.
 */
using System.Linq;
using UnityEngine;
using Analytics;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	/// <summary>
	/// Upsight's events and user attributes, from a booted game with a new player's state: 2000 sc,
	/// 20 hc, level 1.
	/// </summary>
	public class AnalyticsTests : EngineTest
	{
		private readonly UpsightAnalytic _analytic;

		public AnalyticsTests()
		{
			Upsight.Reset();
			BootGame();
			Engine.RunFrames(2);
			_analytic = Env.upsight.analytic;
		}

		/// <summary>
		/// Joins the recorded event names with spaces, so one Assert.Equal checks the whole ordered
		/// list.
		/// </summary>
		private static string Names()
		{
			return string.Join(" ", Upsight.events.Select(e => e.name));
		}

		/// <summary>
		/// Gives the player the M4 through its store item and assigns its level-2 damage upgrade,
		/// so the power figures in the tests below include that upgrade.
		/// </summary>
		private static void GiveM4WithDamage2()
		{
			Env.play.rules.AddStoreItem(Env.play.reference.Get<StoreItemRef>("store_weapon_assault_m4"), false, false, EventSource.Store, null);
			Env.play.rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_robot_shield_damage, "upgrade_m4_damage_2");
		}

		[Fact]
		public void PlayerAttributes_AreSetFromTheState()
		{
			// Setting IAPsPurchased to 2 gives paying_user 1, a flag rather than the count.
			Env.play.rules.gameState.PlayerData.IAPsPurchased = 2;
			_analytic.UpdatePlayerUserAttributes(Env.play.rules.gameState);

			Assert.Equal(2000, Upsight.getUserAttributesInt("cash_balance"));
			Assert.Equal(20, Upsight.getUserAttributesInt("gold_balance"));
			Assert.Equal(1, Upsight.getUserAttributesInt("paying_user"));
			Assert.Equal(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, Upsight.getUserAttributesString("user_id"));
			Assert.False(Upsight.getUserAttributesBool("facebook_login"));
		}

		[Fact]
		public void SpendWithConversion_ReportsTheExchangeThenTheSpend()
		{
			// 2500 sc lacks 500; at tier 1 (hc worth 80 sc) that is 7 hc.
			_analytic.ECONOMY__CONSUME_CURRENCY("sc", 2500, true, "store_upgrade_assault_02_scope");

			// The exchange is reported first, as a gold spend and balance; the cash balance, spend
			// and balance follow.
			Assert.Equal("economy.gold.spend economy.gold.balance economy.cash.balance economy.cash.spend economy.cash.balance", Names());
			var events = Upsight.events;
			Assert.Equal(7L, events[0].properties["cost"]);
			Assert.Equal(true, events[0].properties["exchange"]);
			// Gold still reads 20 after the 7 hc spend. Cash is reported as 2500, exactly the
			// price, after the exchange, and as 2000 after the spend.
			Assert.Equal(20L, events[1].properties["balance"]);
			Assert.Equal(2500L, events[2].properties["balance"]);
			Assert.Equal("store_upgrade_assault_02_scope", events[3].properties["purchase"]);
			Assert.Equal(2000L, events[4].properties["balance"]);
			// Amounts are boxed as long and the level as int. Assert.Equal on object values needs
			// the boxed types to match, so this is 1 rather than 1L.
			Assert.Equal(1, events[3].properties["level"]);
		}

		[Fact]
		public void IAPBuy_ReportsThePackAndMarksThePlayerPaying()
		{
			// Buying reports one economy.iap.buy event with the price as a float. TrackPurchaseIAP
			// adds no event, since only one is recorded, but it sets paying_user to 1.
			_analytic.ECONOMY__IAP_BUY(new IAPContext { iap = Env.play.reference.Get<IAPRef>("iap_energy_bundle") });
			_analytic.TrackPurchaseIAP();

			var buy = Upsight.events.Single();
			Assert.Equal("economy.iap.buy", buy.name);
			Assert.Equal("com.zenmetor.ck3.energy_bundle", buy.properties["IAP_bundle"]);
			Assert.Equal(1.99f, buy.properties["cost"]);
			Assert.Equal(1, buy.properties["value"]);
			Assert.Equal(1, Upsight.getUserAttributesInt("paying_user"));
		}

		[Fact]
		public void PVPMissionFinish_ReportsPowersAndForfeit()
		{
			GiveM4WithDamage2();
			Env.play.rules.SetTutorialStep(TutorialData.Step.After_Mission_001_WithAssault);
			// The report reads the mission and objective result from these static fields. The
			// finally block clears them even when the call throws, so later tests start without
			// them.
			PrototypeGame.Mission = new Mission
			{
				Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival"),
				pvpBossData = new PVPBossData(),
			};
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new Objective { Result = ObjectiveResult.Forfeit } };
			try
			{
				_analytic.GAMEPLAY__MISSION_FINISH(false, true, new OpponentStatsPVP { sniperPower = 300, assaultPower = 250 });
			}
			finally
			{
				PrototypeGame.Mission = null;
				GameplayController.ObjectiveController = null;
			}

			var finish = Upsight.events.Single();
			Assert.Equal("pvp.failed", finish.name);
			// The mission property is an InternedString, cast to string to compare with a literal.
			Assert.Equal("mission_harbor_arrival", (string)(InternedString)finish.properties["mission"]);
			// The mission's first wave set wants an assault rifle and a sniper rifle: the equipped
			// ones, the M4 (100, and 20 from its damage upgrade) in the first assault rifle's place
			// and the initial sniper rifle.
			Assert.Equal(120L, finish.properties["pri_weapon_power"]);
			Assert.Equal(90L, finish.properties["sec_weapon_power"]);
			// The enemy's primary power is the sniperPower passed in, 300, not the assault 250. No
			// drone power was given, so it reports 0.
			Assert.Equal(300L, finish.properties["pri_weapon_power_enemy"]);
			Assert.Equal(0L, finish.properties["drone_power_enemy"]);
			// The Forfeit objective result is reported as forfeit true.
			Assert.Equal(true, finish.properties["forfeit"]);
		}

		[Fact]
		public void WeaponUpgrade_ReportsThePowerBeforeAndWhatItAdds()
		{
			GiveM4WithDamage2();
			var upgrade = Env.play.reference.Get<UpgradeRef>("upgrade_m4_damage_2");
			_analytic.ECONOMY__WEAPON_UPGRADE(upgrade, "sc", 400, Env.play.reference.Get<PlayerWeaponRef>("weapon_assault_m4"));

			var props = Upsight.events.Single(e => e.name == "economy.weapon.upgrade").properties;
			// Level 2 gives 20 where level 1 gave 10.
			Assert.Equal(10L, props["power"]);
			Assert.Equal(110L, props["start_power"]);
			Assert.Equal(2, props["upgradeLevel"]);
			// The type is reported as the UpgradeType name without its weapon_parameter_ prefix.
			Assert.Equal("robot_shield_damage", props["type"]);
		}
	}
}
