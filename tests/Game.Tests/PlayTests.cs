/*
 * Drives the Play service against the booted game, with the client's rules and the game server's
 * state side by side. Each test changes Env.play or its state, lets frames run so queued commands
 * reach the server and get answered, then checks both sides. Every command the service queues is
 * caught in a list, which is how a test finds its own request and waits on the response. The
 * booted state holds 2000 sc and 20 hc, and the balances below are counted from those.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	/// <summary>
	/// The Play service's jobs on the booted game.
	/// </summary>
	public class PlayTests : EngineTest
	{
		/// <summary>
		/// Every command queued on netflow, in the order it was queued.
		/// </summary>
		private readonly List<Cmd> _sent = new List<Cmd>();

		public PlayTests()
		{
			BootGame();
			Engine.RunFrames(2);
			// The handler is attached only after the boot frames, so commands queued while booting
			// are not recorded.
			Env.netflow.CmdQueued += _sent.Add;
		}

		/// <summary>
		/// The client's game state, as opposed to Env.cgs.state on the server side.
		/// </summary>
		private static GameState State
		{
			get { return Env.play.rules.gameState; }
		}

		internal static StoreItemRef StoreItem(string id)
		{
			return Env.play.reference.Get<StoreItemRef>(id);
		}

		[Fact]
		public void Fuse_TakesAPriceByLevelAndRaisesTheDroneWeaponHereAndOnTheServer()
		{
			// Both sides get the same 5000 sc, so the two states can be compared as a whole at the
			// end.
			State.currencies["sc"] = Env.cgs.state.currencies["sc"] = 5000;
			// Three copies are bought at 800 sc each, and the test waits until the server has
			// answered every buy before fusing.
			for (int i = 0; i < 3; i++)
				Env.play.BuyWeapon(StoreItem("store_sdw_minigun_01"), "sc", 800, false);
			RunUntil(() => _sent.OfType<Cmd_buySupportDroneWeapon>().All(c => c.response != null));
			Assert.All(_sent.OfType<Cmd_buySupportDroneWeapon>(), c => Assert.True(c.response.IsOK));
			long sc = Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc");
			// The copies at inventory indexes 1 and 2 are fused into the one at index 0, and
			// FuseToItem returns the new level, 2.
			var copies = new List<FuseItemData> { new FuseItemData { itemId = "sdw_minigun_01", inventoryIndex = 1 }, new FuseItemData { itemId = "sdw_minigun_01", inventoryIndex = 2 } };
			Assert.Equal(2, Env.play.FuseToItem(Env.play.reference.Get<EntityRef>("sdw_minigun_01"), 0, copies, "sc", false));
			// 500 to level 1, then 1000 to level 2.
			Assert.Equal(sc - 1500, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			RunUntil(() => _sent.OfType<Cmd_fuseItem>().Any(c => c.response != null));
			// The server applies the same fuse: one drone weapon left, at level 2, with the same
			// sc balance.
			Assert.Equal(2, Env.cgs.rules.gameState.Inventory.supportDroneWeapons.Single().Level);
			Assert.Equal(sc - 1500, Env.cgs.rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			// Nothing else tells the two states apart, the last request's time included.
			Assert.True(StateComparator.CompareStates(State, Env.cgs.state));
		}

		[Fact]
		public void BuyRegionUnlock_TakesThePriceAndGivesTheItemHereAndOnTheServer()
		{
			// 1500 off the 2000 sc held leaves 500, on the client at once and on the server once
			// the answer is in.
			Env.play.BuyRegionUnlock(StoreItem("store_skin_agent_stealth"), "sc", 1500, false);
			var buy = _sent.OfType<Cmd_buyRegionUnlock>().Single();
			RunUntil(() => buy.response != null);
			Assert.True(buy.response.IsOK);
			foreach (var state in new[] { State, Env.cgs.state })
			{
				Assert.Equal(500, state.currencies["sc"]);
				Assert.True(state.Inventory.HasItem("skin_agent_stealth"));
			}
		}

		[Fact]
		public void StoreLookup_GivesTheFirstStoreItemOfAnIdOrAllOfThem()
		{
			// GetStoreItemFor gives the first store item selling an id, GetStoreItemsFor gives all
			// of them in the order shown, and an unknown id gives null.
			Assert.Equal("store_weapon_assault_m4", (string)Env.play.GetStoreItemFor(new Zenmetor.StringInterning.InternedString("weapon_assault_m4")).id);
			Assert.Equal(new[] { "store_upgrade_assault_02_scope", "store_upgrade_assault_02_scope_bundle" },
				Env.play.GetStoreItemsFor(new Zenmetor.StringInterning.InternedString("upgrade_assault_02_scope")).Select(s => (string)s.id));
			Assert.Null(Env.play.GetStoreItemFor(new Zenmetor.StringInterning.InternedString("no_such_item")));
		}

		[Fact]
		public void BuyWeapon_TakesTheLackInHardCurrencyAtTheTierRatioAndSendsTheBuy()
		{
			// Both sides get 100 hc so that the conversion can be paid.
			State.currencies["hc"] = 100;
			Env.cgs.state.currencies["hc"] = 100;

			Env.play.BuyWeapon(StoreItem("store_weapon_assault_m4"), "sc", 5000, true);

			// 2000 sc paid, the 3000 lacking at 80 sc a hc: 38 hc.
			Assert.Equal(0, State.currencies["sc"]);
			// 100 - 38 leaves 62 hc, and the weapon is already in the inventory before the server
			// replies.
			Assert.Equal(62, State.currencies["hc"]);
			Assert.Contains("weapon_assault_m4", State.Inventory.items);
			// Exactly one command is queued, carrying the store item id and the conversion flag,
			// and three frames bring back its OK answer.
			var buy = Assert.IsType<Cmd_buyWeapon>(_sent.Single());
			Assert.Equal("store_weapon_assault_m4", (string)buy.parameters.itemId);
			Assert.True(buy.parameters.withConversion);
			Engine.RunFrames(3);
			Assert.True(buy.response.IsOK);
		}

		[Fact]
		public void BuyWeapon_ThatTheServersRulesRefuse_IsAnsweredErrorAndLeavesTheServersState()
		{
			// The server already holds the weapon: it takes the price, refuses the item and puts the price back.
			State.currencies["sc"] = Env.cgs.state.currencies["sc"] = 5000;
			// Only the server gets the weapon beforehand, so the client's buy goes through while
			// the server's rules refuse it.
			Env.cgs.state.Inventory.items.Add("weapon_assault_m4");
			Env.play.BuyWeapon(StoreItem("store_weapon_assault_m4"), "sc", 5000, false);
			Engine.RunFrames(3);

			// The refusal comes back as ERROR, with the server's sc back at 5000 and still only a
			// single M4.
			Assert.Equal(GameServerClient.ERROR, ((Cmd_buyWeapon)_sent.Single()).response.result);
			Assert.Equal(5000, Env.cgs.state.currencies["sc"]);
			Assert.Single(Env.cgs.state.Inventory.items.FindAll(i => i == "weapon_assault_m4"));
		}

		[Fact]
		public void EvolveTrap_UsesTheCopiesRaisesTheLevelAndSendsTheEvolve()
		{
			// Level 1 with three copies is what the step to level 2 asks for, so the trap shows as
			// evolving.
			State.trapLevels["trap_mine_shock"] = 1;
			State.Inventory.AddCount("trap_mine_shock", 3);
			var trap = Env.play.reference.Get<TrapRef>("trap_mine_shock");
			Assert.True(Env.play.HasTrapEvolving(trap));

			// The evolve pays 1000 of the 2000 sc, spends the three copies, reaches level 2 and
			// sends one Cmd_evolveTrap.
			Env.play.EvolveTrap(StoreItem("store_trap_mine_shock"), "sc", 1000, false);

			Assert.Equal(2, Env.play.GetTrapLevel("trap_mine_shock"));
			Assert.Equal(0, State.Inventory.GetCount("trap_mine_shock"));
			Assert.Equal(1000, State.currencies["sc"]);
			Assert.False(Env.play.HasTrapEvolving(trap));
			Assert.IsType<Cmd_evolveTrap>(_sent.Single());
		}

		[Fact]
		public void GetLevelProgress_IsTheShareOfTheLevelDone()
		{
			State.PlayerData.Level = 2;
			State.PlayerData.LevelPercent = 0.5f;

			// Level 2 from 300 exp, level 3 from 800: 550 is half way.
			Assert.Equal(0.5f, Env.play.GetLevelProgress(), 3);
		}

		[Fact]
		public void GetCallToClanPermission_ByDefaultOnlyTheClanLeaderMayCall()
		{
			// With no clan, the player may not call.
			Assert.False(Env.play.GetCallToClanPermission());

			// An officer may not call either, but the same member record raised to clan leader
			// may.
			Env.clan.rules.state = new ClanState { name = "Wolves" };
			var me = new ClanMemberState { playerId = Env.telbeto.playerInfo.playerId, rank = ClanMemberState.Rank.Officer };
			Env.clan.rules.members.Add(me);
			Assert.False(Env.play.GetCallToClanPermission());

			me.rank = ClanMemberState.Rank.ClanLeader;
			Assert.True(Env.play.GetCallToClanPermission());
		}

		[Fact]
		public void DroneWeaponInventory_ListsEachCopyOfTheTypeAsItsOwnStoreItem()
		{
			// Two minigun copies cost 1600 of the 2000 sc, leaving 400. The rocket drone weapon is
			// of another type and stays out of the list.
			Env.play.BuyWeapon(StoreItem("store_sdw_minigun_01"), "sc", 800, false);
			Env.play.BuyWeapon(StoreItem("store_sdw_minigun_01"), "sc", 800, false);
			State.Inventory.AddSupportDroneWeapon("sdw_rocket_01");

			// The list is built over several frames and is read only once it reports finished.
			// Each copy becomes its own store item, whose id ends in its inventory index.
			var list = Env.play.CreateInventoryForEquippedDroneWeaponsByType(DroneWeaponType.minigun);
			Engine.RunFrames(3);

			Assert.True(list.isFinished);
			Assert.Equal(new[] { "store_sdw_minigun_01_inventory_index_0", "store_sdw_minigun_01_inventory_index_1" },
				list.result.Select(s => (string)s.id));
			Assert.All(list.result, s => Assert.Equal("sc", (string)s.mainPriceCurrency));
			Assert.Equal(400, State.currencies["sc"]);
		}

		[Fact]
		public void FinishMission_AppliesTheRewardThenAsksForTheResultDialog()
		{
			State.LastPlayedMissionID = "mission_harbor_arrival";
			// FinishMission reads the current mission and its objective from these statics.
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival") };
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new ObjectiveKillAll() };

			// A win shows the wait dialog while the result is processed. Three frames later the
			// dialog is gone, the mission is cleared and the 500 sc reward has been added to 2000.
			Env.play.FinishMission(true, false, 0f);
			Assert.True(DialogWait.IsShown);
			Engine.RunFrames(3);
			// The objective controller is static, so it is cleared here to keep it out of later
			// tests.
			GameplayController.ObjectiveController = null;

			Assert.False(DialogWait.IsShown);
			Assert.Null(PrototypeGame.Mission);
			Assert.Equal(2500, State.currencies["sc"]);
			Assert.Contains("mission_harbor_arrival", State.PlayerData.CompletedMissions);
			// The PVE result dialog opens with its win part shown.
			var dialog = Object.FindObjectOfType<ResultPVEDialog>();
			Assert.NotNull(dialog);
			Assert.True(dialog.ResultWin.activeSelf);
		}

		[Fact]
		public void Subscriptions_ActiveByProductAndTheSubscribersHardCurrencyAdded()
		{
			var vip = Env.play.reference.Get<SubscriptionRef>("subscription_vip_monthly");
			Assert.False(Env.play.IsSubscriptionActive(vip));

			// A subscription state holding the VIP product's id makes both the subscription and
			// its group active.
			State.subscriptions.Add(new SubscriptionState { productId = "com.zenmetor.ck3.vip_monthly" });
			Assert.True(Env.play.IsSubscriptionActive(vip));
			Assert.True(Env.play.IsSubscriptionGroupActive(vip));

			// The added hc goes through the wait dialog, giving 20 + 30 = 50 once frames have run.
			Env.play.AddSubscribersHC(30);
			Assert.True(DialogWait.IsShown);
			Engine.RunFrames(3);
			Assert.False(DialogWait.IsShown);
			Assert.Equal(50, State.currencies["hc"]);
		}

		[Fact]
		public void ClaimFBRewards_GivesEachGiftOnOkAndClearsTheCachedInvites()
		{
			// One cached Facebook invite carrying a small energy refill as its gift.
			var invite = new Zenmetor.Plugins.ASocial.FacebookEDSMessage { messageId = "m1", giftId = "store_energy_refill_small" };
			invite.from.fbId = "fb-friend";
			ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Add(invite);
			Cmd_fbReceive.Response reply = null;

			// Once the server answers OK, the gift is in the inventory, the cached invites are
			// cleared and an accept event naming the sender is logged.
			Env.play.ClaimFBRewards(new[] { invite }, r => reply = r);
			Engine.RunFrames(3);

			Assert.True(reply.IsOK);
			Assert.Equal(4, State.Inventory.GetCount("energy_refill_small"));
			Assert.Empty(ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages);
			Assert.Contains("SOC_FB_INVITE_ACCEPT fb-friend", Env.gameAnalytics.events);
		}

		[Fact]
		public void ArmorRemainingHits_AreTheDurabilityLessTheWholeDamageSuffered()
		{
			var vest = Env.play.reference.Get<ArmorRef>("armor_kevlar_vest");
			// An undamaged vest has its full 200 hits. With 50.7 damage suffered only the whole 50
			// counts, leaving 150.
			Assert.Equal(200, Env.play.GetArmorRemainingHits(vest));
			State.Inventory.armors["armor_kevlar_vest"] = new ArmorData { SufferedDamage = 50.7f };
			Assert.Equal(150, Env.play.GetArmorRemainingHits(vest));
		}

		[Fact]
		public void PVPIsHard_WhenTheBaseHasLessHealthThanTheBestWeaponsTierAsks_OnceTheWalledGardenIsDone()
		{
			State.Inventory.items.AddRange(new[] { "weapon_assault_m4", "weapon_sniper_dragunov" });
			State.Inventory.equippedBaseUnitSet = "baseunits_starter";
			State.Inventory.ChangeUpgrade("baseunits_starter", UpgradeType.base_parameter_player_health, "upgrade_base_health_1");
			// Until both walled garden bot missions are completed, no PVP counts as hard.
			Assert.False(Env.play.IsLongRangePVPHardForYou());

			State.PlayerData.CompletedMissions.UnionWith(new[] { "bot_garden_rookie", "bot_garden_veteran" });
			// The base gives 100 HP; tier 1 asks 100, tier 3 asks 200: the sniper's 4 stars take tier 3.
			Assert.False(Env.play.IsShortRangePVPHardForYou());
			// The M4 alone keeps short range PVP easy, and adding the AK makes it hard too.
			Assert.True(Env.play.IsLongRangePVPHardForYou());
			State.Inventory.items.Add("weapon_assault_ak");
			Assert.True(Env.play.IsShortRangePVPHardForYou());
		}

		[Fact]
		public void SetEliteModeTutorialState_IsKeptHereAndOnTheServer()
		{
			// The state is set on the client at once and sent as a single command. After three
			// frames the server holds the same state.
			Env.play.SetEliteModeTutorialState(EliteModeTutorialState.Started);

			Assert.Equal(EliteModeTutorialState.Started, State.eliteModeTutorialState);
			var set = Assert.IsType<Cmd_setEliteModeTutorialState>(_sent.Single());
			Engine.RunFrames(3);
			Assert.True(set.response.IsOK);
			Assert.Equal(EliteModeTutorialState.Started, Env.cgs.state.eliteModeTutorialState);
		}
	}
}
