/*
 * Checks save-game conversion in GameStateVersioning.ConvertToNewest, the client-server comparison
 * in StateComparator, and the client's contribution and robot rules. SavedState builds a state at
 * a given version that holds only the older CompletedMissions_02 list, with LastMissionCompleted
 * set to "before". That marker shows whether conversion rewrote the field. Conversion changes the
 * state it is given in place, so several tests assert on the input object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	public class GameStateTests : EngineTest
	{
		public GameStateTests()
		{
			BootGame();
		}

		/// <summary>
		/// The entries go into CompletedMissions_02, the list conversion reads from and then
		/// empties.
		/// </summary>
		private static GameState SavedState(string version, params CompletedMissionData[] completed)
		{
			var state = new GameState { version = version };
			state.PlayerData.CompletedMissions_02 = new List<CompletedMissionData>(completed);
			state.PlayerData.LastMissionCompleted = "before";
			return state;
		}

		[Fact]
		public void ConvertToNewest_MovesA500SavesCompletedMissionsIntoTheNewSets()
		{
			var completedAt = new DateTime(2016, 5, 1, 12, 0, 0, DateTimeKind.Utc);
			var state = SavedState(GameStateVersioning.VERSION_5_0_0,
				new CompletedMissionData { Id = "mission_harbor_arrival" },
				new CompletedRepeatableMissionData { Id = "mission_harbor_docks", CompletionTime = completedAt },
				new CompletedMissionData { Id = "bot_garden_rookie" });

			// Of the three entries, the plain ones, including the bot's, go to CompletedMissions
			// in order. The repeatable one goes to CompletedRepeatableMissions with its completion
			// time. LastMissionCompleted ends as mission_harbor_docks, not the bot's id, even
			// though the bot's entry comes last.
			var converted = GameStateVersioning.ConvertToNewest(state, Env.play.reference);

			Assert.Equal(GameStateVersioning.VERSION_6_0_0, converted.version);
			Assert.Equal(new[] { "mission_harbor_arrival", "bot_garden_rookie" }, converted.PlayerData.CompletedMissions);
			Assert.Equal(completedAt, converted.PlayerData.CompletedRepeatableMissions["mission_harbor_docks"]);
			Assert.Equal("mission_harbor_docks", converted.PlayerData.LastMissionCompleted);
			Assert.Empty(converted.PlayerData.CompletedMissions_02);
		}

		[Fact]
		public void Session_A502SaveThatTheServerHoldsReachesTheClientWithItsRepeatableMissions()
		{
			var completedAt = new DateTime(2016, 5, 1, 12, 0, 0, DateTimeKind.Utc);
			// The save is set on the server side at VERSION_5_0_2. After two frames the client's
			// state already holds the converted mission sets.
			Env.cgs.rules.gameState = SavedState(GameStateVersioning.VERSION_5_0_2,
				new CompletedMissionData { Id = "mission_harbor_arrival" },
				new CompletedRepeatableMissionData { Id = "mission_harbor_docks", CompletionTime = completedAt });

			Engine.RunFrames(2);
			var data = Env.play.rules.gameState.PlayerData;
			Assert.Equal(new[] { "mission_harbor_arrival" }, data.CompletedMissions);
			Assert.Equal(completedAt, data.CompletedRepeatableMissions["mission_harbor_docks"]);
		}

		[Fact]
		public void ConvertToNewest_MovesA500SavesUpgradesOntoTheirTemplatesAndRenamesTheirTimers()
		{
			var state = SavedState(GameStateVersioning.VERSION_5_0_0);
			// Two levels of one m4 damage upgrade become a single template entry under
			// weapon_assault_m4, keyed by its upgrade type; level 2 is kept and the old list is
			// emptied.
			state.Inventory.oldUpgrades.AddRange(new[] { "upgrade_m4_damage_2", "upgrade_m4_damage_1" });
			var expires = new DateTime(2017, 1, 2, 0, 0, 0, DateTimeKind.Utc);
			state.WatchdogItems.Add(new WatchdogItem { Id = "store_upgrade_m4_damage_2", ExpirationTime = expires });
			state.WatchdogItems.Add(new WatchdogItem { Id = "store_energy_refill_small", ExpirationTime = expires });

			GameStateVersioning.ConvertToNewest(state, Env.play.reference);

			var m4 = state.Inventory.upgrades["weapon_assault_m4"];
			Assert.Equal("upgrade_template_assault_damage_2", m4[UpgradeType.weapon_parameter_robot_shield_damage]);
			Assert.Single(m4);
			Assert.Empty(state.Inventory.GetAllOldUpgrades());
			// The upgrade's timer is renamed to "weapon;template" and moves after the untouched
			// timer, and both keep their expiration time.
			Assert.Equal(new[] { "store_energy_refill_small", "weapon_assault_m4;upgrade_template_assault_damage_2" }, state.WatchdogItems.ConvertAll(w => w.Id));
			Assert.All(state.WatchdogItems, w => Assert.Equal(expires, w.ExpirationTime));
		}

		[Fact]
		public void ConvertToNewest_LeavesOtherVersionsAndEmptyListsAsTheyAre()
		{
			// A state already at VERSION_6_0_0 is left alone, including its old list and the
			// "before" marker.
			var current = SavedState(GameStateVersioning.VERSION_6_0_0, new CompletedMissionData { Id = "mission_harbor_arrival" });
			GameStateVersioning.ConvertToNewest(current, Env.play.reference);
			Assert.Single(current.PlayerData.CompletedMissions_02);
			Assert.Equal("before", current.PlayerData.LastMissionCompleted);

			var empty = SavedState(GameStateVersioning.VERSION_5_0_2);
			GameStateVersioning.ConvertToNewest(empty, Env.play.reference);
			// An empty old list still sets LastMissionCompleted to the empty string and raises the
			// version.
			Assert.Equal(string.Empty, empty.PlayerData.LastMissionCompleted);
			Assert.Equal(GameStateVersioning.VERSION_6_0_0, empty.version);

			var onlyBots = SavedState(GameStateVersioning.VERSION_5_0_2, new CompletedMissionData { Id = "bot_garden_rookie" });
			GameStateVersioning.ConvertToNewest(onlyBots, Env.play.reference);
			// A list with only a bot mission leaves LastMissionCompleted as it was.
			Assert.Equal("before", onlyBots.PlayerData.LastMissionCompleted);
		}

		[Fact]
		public void CompareStates_IgnoresInventoryOrderAndSyncFieldsAndSavesBothOnAMismatch()
		{
			// The two states differ only in LastPlayedMissionID, ActiveMissionID, old-upgrade
			// order and LastLeaderboardSync, and the comparison skips all of these.
			var client = new GameState { version = "6.0.0", LastPlayedMissionID = "mission_harbor_docks", ActiveMissionID = "a" };
			var server = new GameState { version = "6.0.0", LastPlayedMissionID = "mission_harbor_arrival", ActiveMissionID = "b" };
			client.Inventory.oldUpgrades.AddRange(new[] { "u2", "u1" });
			server.Inventory.oldUpgrades.AddRange(new[] { "u1", "u2" });
			client.PlayerData.LastLeaderboardSync = DateTime.UtcNow;
			// temporaryCachePath points at persistentDir so the mismatch dumps land where the test
			// reads them.
			Application.temporaryCachePath = persistentDir;

			Assert.True(StateComparator.CompareStates(client, server));
			Assert.False(File.Exists(Path.Combine(persistentDir, "unsynced_CLIENT_State.txt")));

			client.PlayerData.LastMissionCompleted = "mission_harbor_boss";
			// One differing mission makes the comparison fail and writes each side to its own
			// unsynced_*_State.txt file; only the client file holds the new value.
			Assert.False(StateComparator.CompareStates(client, server));
			Assert.Contains("mission_harbor_boss", File.ReadAllText(Path.Combine(persistentDir, "unsynced_CLIENT_State.txt")));
			Assert.DoesNotContain("mission_harbor_boss", File.ReadAllText(Path.Combine(persistentDir, "unsynced_SERVER_State.txt")));
		}

		[Fact]
		public void PersonalRules_GiveTheContributionLevelThePlayersExperienceReaches()
		{
			var state = new GameState();
			// The contribution level depends only on state.contribExp, which the test changes on
			// the same state object.
			var personal = new ClientPersonalRules(new PlayRules(Env.play.reference, new StoreRules(), state));

			Assert.Equal(1, personal.GetContributionLevel());
			Assert.Equal(2, personal.GetNextLevel());
			state.contribExp = 1500;
			Assert.Equal(2, personal.GetContributionLevel());
			Assert.Equal("contribution_level_3", (string)personal.GetNextLevelInfo().id);
			state.contribExp = 99999;
			// At 0 experience the level is 1 and the next is 2. At 1500 the level is 2 and the
			// next level's info is contribution_level_3. At 99999 GetNextLevel gives 3, and no
			// level 7 exists.
			Assert.Equal(3, personal.GetNextLevel());
			Assert.Null(personal.GetContributionLevelRefByLevel(7));
			Assert.Equal(new[] { "effect_stun", "effect_burn" }, personal.GetGameplayEffectsFromContribution());
		}

		[Fact]
		public void RobotRules_FindTheEvolveAfterTheRobotsLevelAndEquipThroughTheServer()
		{
			var state = new GameState();
			var robots = new Zenmetor.ContractKiller3.Game.ClientRobotRules(state, Env.play.reference);
			var guardian = Env.play.reference.Get<RobotRef>("robot_guardian");

			// With no guardian in the inventory, the next evolve is level 2. At level 2 there is
			// none, while the max evolve stays level 3 whatever the inventory holds.
			Assert.Equal("robot_evolve_guardian_2", (string)robots.GetNxtEvolveRef(guardian).id);
			state.Inventory.robots["robot_guardian"] = 2;
			Assert.Null(robots.GetNxtEvolveRef(guardian));
			Assert.Equal("robot_evolve_guardian_3", (string)Zenmetor.ContractKiller3.Game.ClientRobotRules.GetMaxEvolveRef(guardian).id);

			Cmd sent = null;
			// The handler keeps the last queued command, so sent holds the equip command each
			// Equip call queues.
			Env.netflow.CmdQueued += cmd => sent = cmd;
			Zenmetor.ContractKiller3.Game.ClientRobotRules.Equip("robot_guardian", "slot_1");
			var equip = (Zenmetor.ContractKiller3.PlayerAccounts.Cmd_equipRobot)sent;
			Assert.Equal("robot_guardian", equip.parameters.robotId);
			// The server equips only a robot the player has.
			RunUntil(() => equip.response != null);
			Assert.False(equip.response.IsOK);
			// The server then holds an entry for the robot at level 0, and that is enough for it
			// to accept the equip.
			Env.cgs.state.Inventory.robots["robot_guardian"] = 0;
			Zenmetor.ContractKiller3.Game.ClientRobotRules.Equip("robot_guardian", "slot_1");
			equip = (Zenmetor.ContractKiller3.PlayerAccounts.Cmd_equipRobot)sent;
			RunUntil(() => equip.response != null);
			Assert.True(equip.response.IsOK);
		}
	}
}
