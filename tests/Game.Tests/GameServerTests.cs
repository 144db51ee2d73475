using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;

namespace Game.Tests
{
	public class GameServerTests : EngineTest
	{
		private readonly GameServerClient _server;

		public GameServerTests()
		{
			BootGame();
			_server = new GameServerClient(Env.play.reference, Env.coroutineStarter, null);
		}

		private static Cmd_buyCountable.Request.Parameters Buy(string itemId, string currency, long amount, bool withConversion = false)
		{
			return new Cmd_buyCountable.Request.Parameters { itemId = itemId, currencyType = currency, currencyAmount = amount, withConversion = withConversion };
		}

		[Fact]
		public void GetState_AnswersANewPlayersStateFromTheCatalogue()
		{
			Cmd_getState.Response response = null;
			_server.SendCmd_getState(new Cmd_getState.Request.Parameters(), r => response = r);
			Engine.RunFrame();

			Assert.Equal(GameServerClient.OK, response.result);
			var state = response.gameState;
			Assert.NotSame(_server.state, state);
			Assert.Equal("6.0.0", state.version);
			Assert.Equal(2000, state.currencies["sc"]);
			Assert.Equal(20, state.currencies["hc"]);
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01", "skin_agent_default", "baseunits_starter", "upgrade_assault_02_scope", "upgrade_assault_02_barrel" }, state.Inventory.items);
			Assert.Equal(3, state.Inventory.GetCount("energy_refill_small"));
			Assert.Equal(1, state.Inventory.GetCount("energy_refill_large"));
		}

		[Fact]
		public void Buy_IsAnsweredOKOnALaterFrameWithTheServersStateChanged()
		{
			Cmd_buyCountable.Response response = null;
			_server.SendCmd_buyCountable(Buy("store_energy_refill_small", "hc", 10), r => response = r);
			Assert.Null(response);
			Assert.Equal(20, _server.state.currencies["hc"]);

			Engine.RunFrame();

			Assert.Equal(GameServerClient.OK, response.result);
			Assert.Equal(10, _server.state.currencies["hc"]);
			Assert.Equal(4, _server.state.Inventory.GetCount("energy_refill_small"));
		}

		[Fact]
		public void Buy_ThatTheRulesRefuseIsAnsweredErrorAndChangesNothing()
		{
			var answers = new System.Collections.Generic.List<string>();
			// 5000 sc lacks 3000: without conversion, or at 80 sc a hc with only 20 hc, unpaid.
			_server.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters { itemId = "store_weapon_assault_m4", currencyType = "sc", currencyAmount = 5000 }, r => answers.Add(r.result));
			_server.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters { itemId = "store_weapon_assault_m4", currencyType = "sc", currencyAmount = 5000, withConversion = true }, r => answers.Add(r.result));
			// A weapon already held: the price is taken, then the item refused, so it is put back.
			_server.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters { itemId = "store_weapon_assault_02", currencyType = "sc", currencyAmount = 100 }, r => answers.Add(r.result));
			_server.SendCmd_buyCountable(Buy("store_no_such_item", "sc", 1), null);
			Engine.RunFrame();

			Assert.Equal(new[] { GameServerClient.ERROR, GameServerClient.ERROR, GameServerClient.ERROR }, answers);
			Assert.Equal(2000, _server.state.currencies["sc"]);
			Assert.Equal(20, _server.state.currencies["hc"]);
			Assert.DoesNotContain("weapon_assault_m4", _server.state.Inventory.items);
		}

		[Fact]
		public void FinishMission_GivesTheMissionsRewardForTheOutcome()
		{
			Cmd_finishMission.Response won = null, lost = null;
			_server.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters { missionId = "mission_harbor_arrival", win = false }, r => lost = r);
			Engine.RunFrame();
			Assert.Equal(GameServerClient.OK, lost.result);
			Assert.Equal("", lost.rewardId);
			Assert.Equal(2000, _server.state.currencies["sc"]);

			_server.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters { missionId = "mission_harbor_arrival", win = true }, r => won = r);
			Engine.RunFrame();

			Assert.True(won.win);
			Assert.Equal("reward_mission_001", won.rewardId);
			Assert.Equal(2500, _server.state.currencies["sc"]);
			Assert.Equal(25, _server.state.currencies["hc"]);
			Assert.Equal(4, _server.state.Inventory.GetCount("energy_refill_small"));
			Assert.Contains("mission_harbor_arrival", _server.state.PlayerData.CompletedMissions);
		}

		[Fact]
		public void IAPReceipt_IsFinalizedAndGivenOnlyTheFirstTime()
		{
			var finalized = new System.Collections.Generic.List<bool>();
			var data = new Cmd_validateIAP.Request.Parameters.TelbetoValidationData { productId = "com.zenmetor.ck3.energy_bundle", receipt = "receipt-1" };
			_server.SendCmd_validateIAP(new Cmd_validateIAP.Request.Parameters { data = data }, r => finalized.Add(r.shouldFinalize));
			_server.SendCmd_validateIAP(new Cmd_validateIAP.Request.Parameters { data = data }, r => finalized.Add(r.shouldFinalize));
			GSSIAPResponse subscription = null;
			var gss = new Cmd_IAPValidateGSS.Request.Parameters.GSSValidationData { productId = "com.zenmetor.ck3.sub", payload = "receipt-2" };
			_server.SendCmd_IAPValidateGSS(new Cmd_IAPValidateGSS.Request.Parameters { data = gss }, "com.zenmetor.ck3.sub", r => subscription = r);
			Engine.RunFrame();

			Assert.Equal(new[] { true, false }, finalized);
			Assert.Equal(2, _server.state.Inventory.GetCount("energy_refill_large"));
			Assert.True(subscription.shouldFinalize);
			Assert.Equal("com.zenmetor.ck3.sub", Assert.Single(subscription.newRenewalsForProduct).productId);
		}
	}
}
