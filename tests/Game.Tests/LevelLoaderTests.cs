/*
 * Boots the game through the engine host to the menu, then checks how LevelLoader turns a started
 * mission into a playable level. It covers the loading screen, the switch to the "Loader" scene,
 * the player's weapon, the rooms and their links, the DLC packs loaded and released, and the paths
 * from a mission's end back to the menu. It also checks the frame counts of a private coroutine. A
 * LevelLoadedMessage subscriber counts finished loads; each test expects exactly one, so count 1
 * serves as the "level ready" signal.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	public class LevelLoaderTests : EngineTest
	{
		/// <summary>
		/// Counts LevelLoadedMessage deliveries. xUnit builds a new test-class instance per test,
		/// so each test starts with a fresh counter.
		/// </summary>
		private class LevelLoadedCounter : LevelLoadedMessage.ISubscriber
		{
			public int count;

			public void OnLevelLoaded()
			{
				count++;
			}
		}

		private readonly LevelLoadedCounter _loaded = new LevelLoadedCounter();

		/// <summary>
		/// The order matters: all scenes are booted, the menu's ScreensManager is awaited, and only
		/// then is the counter subscribed. So the count reflects only loads the test itself starts.
		/// </summary>
		public LevelLoaderTests()
		{
			BootGameWithAllScenes();
			RunUntil(() => ScreensManager.Instance != null);
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(_loaded);
		}

		/// <summary>
		/// The mission as the level's parts read it, for the rules that need no level.
		/// </summary>
		private static Mission NewMission(string missionId)
		{
			// Only the game state's last played id and the current mission are set. Nothing loads,
			// so callers drive the part under test themselves.
			Env.play.rules.gameState.LastPlayedMissionID = missionId;
			return PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>(missionId) };
		}

		/// <summary>
		/// The mission started from the menu; its level loads in the frames that follow.
		/// </summary>
		private static Mission Start(string missionId)
		{
			Env.play.StartMission(missionId);
			return PrototypeGame.Mission;
		}

		private void Loaded()
		{
			// A count that skipped past 1, such as a doubled load, would never satisfy this wait.
			RunUntil(() => _loaded.count == 1);
		}

		private static UnitNode Node(Room room, PlayerNode.NodeType type)
		{
			return room.Nodes.Get(new NodePlayerTypeSpecification(type));
		}

		[Fact]
		public void Load_ShowsTheLoadingScreenThenLoadsTheLoaderScene()
		{
			Start("mission_harbor_arrival");
			// Right after StartMission returns, the loading screen is up and the menu scene is
			// still loaded, so the scene switch happens in later frames.
			Assert.True(LoadingScreen.IsShown);
			Assert.Equal("Menu", Application.loadedLevelName);

			RunUntil(() => Application.loadedLevelName == "Loader");
			// The menu's ScreensManager is gone once the loader scene is up. The loading screen
			// stays until the level reports that it has loaded.
			Assert.Null(ScreensManager.Instance);
			RunUntil(() => _loaded.count == 1);
			Assert.False(LoadingScreen.IsShown);
		}

		private class WeaponChangeRecorder : MessagePlayerWeaponChangeStarted.ISubscriber
		{
			public PlayerWeapon weapon;

			public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
			{
				weapon = newWeapon;
			}
		}

		[Fact]
		public void Load_ArmsTheProtagonistWithThePlayersEquippedWeaponAndTellsTheHUD()
		{
			var recorder = new WeaponChangeRecorder();
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(recorder);
			// Mission 1's tutorial step equips the catalogue's M4.
			Env.play.rules.SetTutorialStep(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step.After_Mission_001_WithAssault);
			Start("mission_harbor_arrival");
			Loaded();

			var unit = Assert.IsType<PlayerUnit>(GameplayController.PlayerController.Protagonist);
			var weapon = unit.weaponBehaviour.weapon;
			Assert.Equal("weapon_assault_m4", weapon.name);
			Assert.Equal(30, weapon.ammo);
			Assert.Equal(30, weapon.ammoCapacity);
			Assert.Equal(FireType.burst, weapon.fireType);
			// The weapon is owned by the protagonist unit but parented under the player
			// controller's transform. The same instance is announced through the weapon-change
			// message.
			Assert.Same(unit, weapon.owner);
			Assert.Same(GameplayController.PlayerController.transform, weapon.transform.parent);
			Assert.Same(weapon, recorder.weapon);
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(recorder);
		}

		[Fact]
		public void LoadMenu_GoesBackToTheMenuAndReleasesTheLevelsPacks()
		{
			Assert.Equal("Menu", Application.loadedLevelName);
			Start("mission_harbor_arrival");
			Loaded();
			// The mission's pack, the pack holding its room scenes and that pack's base pack.
			Assert.Equal(new[] { "pack_chapter_harbor", "pack_mission_harbor_arrival", "pack_rooms_harbor" },
				Env.dlc.dlc.LoadedPacks.Select(p => (string)p).OrderBy(p => p));

			// One frame after LoadMenu is enough for all of these: the menu scene, its
			// ScreensManager, an empty pack list and no gameplay controller.
			LevelLoader.LoadMenu();
			Engine.RunFrame();
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.NotNull(ScreensManager.Instance);
			Assert.Empty(Env.dlc.dlc.LoadedPacks);
			Assert.False(GameplayController.Present);
		}

		[Fact]
		public void LoadBoot_LoadsSceneZeroAgain()
		{
			LevelLoader.LoadBoot();
			// Scene 0 is checked right after the call with no frame run, so LoadBoot's switch is
			// visible at once.
			Assert.Equal(0, Application.loadedLevel);
			Assert.Null(ScreensManager.Instance);
		}

		[Fact]
		public void Level_IsBuiltFromTheMissionsRoomWaveSetsInTheirOrder()
		{
			Start("mission_harbor_arrival");
			Loaded();

			var rooms = Level.Instance.Rooms;
			// The rooms follow the order of the mission's room wave sets. Each room is unique and
			// pivots on the shared harbor nav mesh.
			Assert.Equal(new[] { "room_harbor_dock", "room_harbor_warehouse" }, rooms.Select(r => r.name));
			Assert.Equal(new[] { "waveset_harbor_dock_assault", "waveset_harbor_warehouse_assault" }, rooms.Select(r => (string)r.WaveSet.id));
			Assert.All(rooms, r =>
			{
				Assert.True(r.IsUnique);
				Assert.Equal("navmesh_harbor", r.NavigationPivot.NavMesh);
			});
			// The loader leaves the rooms inactive; the play starts in the first.
			Assert.Equal(new[] { true, false }, rooms.Select(r => r.gameObject.activeSelf));
			// The rooms are chained backwards through PreviousRoom and forwards through one link
			// from each room's Finish node to the next room's Start node. That link does not use
			// the nav mesh, and the last room's Finish node has no link.
			Assert.Same(rooms[0], rooms[1].PreviousRoom);
			var link = Assert.Single(Node(rooms[0], PlayerNode.NodeType.Finish).Links);
			Assert.Same(Node(rooms[1], PlayerNode.NodeType.Start), link.LinkedNode);
			Assert.False(link.UseNavMesh);
			Assert.Empty(Node(rooms[1], PlayerNode.NodeType.Finish).Links);
			// Not endless: the nav mesh is released once the pivots are set.
			Assert.Null(Navigation.LoadedNavMesh);
			// The units pool keeps the nav mesh name and the chapter id after the mesh itself is
			// released.
			Assert.Equal("navmesh_harbor", Level.Instance.UnitsPool.NavMesh);
			Assert.Equal("chapter_01", (string)Level.Instance.UnitsPool.ChapterId);
			// No specialists: the standard node sets stay.
			Assert.NotNull(rooms[0].transform.Find("dock_nodes_a_robot"));
			// The loader also places the shadow blob prefab in the scene.
			Assert.NotNull(GameObject.Find("ShadowBlobs(Clone)"));
		}

		[Fact]
		public void Level_EndlessWithATicketDropsTheUniqueRoomsAndKeepsTheNavMesh()
		{
			// Start returns before the level is built, so these changes made afterwards still
			// shape it. With one unique room dropped, only the warehouse remains, it is not
			// unique, the mission's unique count falls to 0, and the warehouse's own nav mesh
			// stays loaded.
			var mission = Start("mission_harbor_arrival");
			mission.IsEndless = true;
			mission.ticket = new TicketRef();
			mission.Ref.unique_rooms_count = 1;
			Loaded();

			var room = Assert.Single(Level.Instance.Rooms);
			Assert.Equal("room_harbor_warehouse", room.name);
			Assert.False(room.IsUnique);
			Assert.Equal(0, mission.uniqueRoomsCount);
			Assert.Equal("navmesh_warehouse", Navigation.LoadedNavMesh);
		}

		[Fact]
		public void Level_ARoomListedTwiceGetsItsSpecialistsNodeSetInEachCopy()
		{
			// Adding the dock wave set again gives two rooms from the same set. Adding a
			// specialist must give both copies, not just the first, the same three node sets, the
			// "_robot" one included.
			var mission = Start("mission_harbor_docks");
			mission.Ref.room_wave_sets.Add(Env.play.reference.Get<RoomWaveSetRef>("waveset_harbor_dock_assault"));
			mission.enemySpecialists.Add("robot_guardian", new DefensiveUnitRef());
			Loaded();

			Assert.Equal(2, Level.Instance.Rooms.Count);
			Assert.All(Level.Instance.Rooms, r => Assert.Equal(new[] { "dock_nodes_a", "dock_nodes_b", "dock_nodes_b_robot" },
				r.GetComponentsInChildren<UnitNodesSet>(true).Select(s => s.name).OrderBy(n => n)));
		}

		[Fact]
		public void Level_FinishesOnlyOnceBothLoadedMessagesHaveArrivedInEitherOrder()
		{
			Start("mission_harbor_arrival");
			// The loader component is awaited and one more frame is run so its own start-up is
			// done. The two loaded calls are then made by hand.
			RunUntil(() => Object.FindObjectOfType<LevelLoader>() != null);
			var loader = Object.FindObjectOfType<LevelLoader>();
			Engine.RunFrame();

			// Player first here; the built level sends the gameplay's message first.
			loader.OnPlayerLoaded();
			Engine.RunFrame();
			// A Unity object converts to false once destroyed. So the loader survives after one
			// message and is gone, with the screen hidden and one load counted, after both.
			Assert.True(loader);
			Assert.True(LoadingScreen.IsShown);
			loader.OnGameplayLoaded();
			Engine.RunFrame();
			Assert.False(loader);
			Assert.False(LoadingScreen.IsShown);
			Assert.Equal(1, _loaded.count);
		}

		/// <summary>
		/// The frames PrepareAvailableUpsightCVA takes: one a milestone recorded and one more, or
		/// none when the mission records none.
		/// </summary>
		private static int CVAFrames(Mission mission)
		{
			PrototypeGame.Mission = mission;
			var loader = new GameObject("loader").AddComponent<LevelLoader>();
			// The coroutine is private, so it is found by reflection and stepped with MoveNext.
			// Each yield counts as one frame, and no engine frame runs in between.
			var routine = (IEnumerator)typeof(LevelLoader).GetMethod("PrepareAvailableUpsightCVA", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(loader, null);
			int frames = 0;
			while (routine.MoveNext())
				frames++;
			return frames;
		}

		[Fact]
		public void CVA_MilestonesAreRecordedForPlainMissionsAndDuelsOnly()
		{
			// The tutorial is shut down first, because a tutorial in progress records no
			// milestones (shown below with InProgress).
			Env.ShutdownTutorial();
			// The all-types double reward and the short-range mission offer.
			Assert.Equal(3, CVAFrames(NewMission("mission_harbor_arrival")));
			// The boss's double reward as well.
			Assert.Equal(4, CVAFrames(NewMission("mission_harbor_boss")));
			var duel = NewMission("mission_harbor_arrival");
			duel.pvpBossData = new Zenmetor.ContractKiller3.Game.Server.PVPBossData();
			// A duel records one milestone, so it takes 1 + 1 = 2 frames. The plain mission
			// records two (3 frames) and the boss mission three (4 frames).
			Assert.Equal(2, CVAFrames(duel));
			TutorialProps.InProgress = true;
			try
			{
				Assert.Equal(0, CVAFrames(duel));
			}
			finally
			{
				// InProgress is reset in finally because it is a static field and would otherwise
				// carry into later tests.
				TutorialProps.InProgress = false;
			}
			var challenge = NewMission("mission_harbor_arrival");
			challenge.IsChallenge = true;
			Assert.Equal(0, CVAFrames(challenge));
			var blocked = NewMission("mission_harbor_arrival");
			blocked.Ref.block_cva = true;
			Assert.Equal(0, CVAFrames(blocked));
		}

		[Fact]
		public void PrepareGameplayAndLoadMusic_PutTheGameplayAndTheMusicInPlace()
		{
			// Both are called without a level. PrepareGameplay makes gameplay active at once, but
			// the GameplayRunning flag and the protagonist's destructible only appear after a
			// frame.
			LevelLoader.LoadMusic();
			Assert.NotNull(GameObject.Find("EmotionMusic(Clone)"));

			NewMission("mission_harbor_arrival");
			LevelLoader.PrepareGameplay();
			Assert.True(GameplayController.isGameplayActive);
			Engine.RunFrame();
			Assert.True(Env.flags.Has(EnvFlags.GameplayRunning));
			Assert.NotNull(GameplayController.PlayerController.Protagonist.destructible);
		}

		[Fact]
		public void Mission_FromTheMenuEndsWithItsResultThenGoesBackToTheMenuWithNoWayBackAndTheNewBalances()
		{
			Assert.Equal("Menu", Application.loadedLevelName);
			// The back button is hidden both before the mission and after returning from it.
			Assert.False(Object.FindObjectOfType<TopBoard>().BackButton.activeSelf);
			Start("mission_harbor_arrival");
			Loaded();
			Assert.True(GameplayController.isGameplayActive);
			Engine.RunFrame();
			Assert.NotNull(Env.contextualTutorial.GetActiveTutorial());

			// The objective is of the mission's kind, as its result dialog reads it.
			((ObjectiveKillAll)GameplayController.ObjectiveController.Objective).EnemiesKilled = 6;
			// Setting the result ends the play at once: the contextual tutorial closes, gameplay
			// stops and a wait dialog shows. The mission is cleared only later, and by then both
			// Env.cgs and Env.play record the completion.
			GameplayController.ObjectiveController.Objective.Result = ObjectiveResult.Success;
			Assert.Null(Env.contextualTutorial.GetActiveTutorial());
			Assert.False(GameplayController.isGameplayActive);
			Assert.True(DialogWait.IsShown);
			RunUntil(() => PrototypeGame.Mission == null);
			Assert.Contains("mission_harbor_arrival", Env.cgs.rules.gameState.PlayerData.CompletedMissions);
			Assert.Contains("mission_harbor_arrival", Env.play.rules.gameState.PlayerData.CompletedMissions);
			Assert.True(Env.staticData.LastMissionCompleted);
			Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));

			var result = Object.FindObjectOfType<ResultPVEDialog>();
			// After 40 frames the result dialog shows the kill count of 6 set above.
			Engine.RunFrames(40);
			Assert.Equal("6", result.ValueKilled.nonLocalizedText);
			UICamera.Notify(result.ClaimButton, "OnClick", null);
			Engine.RunFrame();
			// Claiming on the result dialog opens the reward dialog, and claiming there returns to
			// the menu.
			UICamera.Notify(Object.FindObjectOfType<MissionRewardDialog>().transform.Find("ClaimButton").gameObject, "OnClick", null);
			RunUntil(() => ScreensManager.Instance != null);
			Engine.RunFrames(20);
			Assert.False(GameplayController.Present || LoadingScreen.IsShown);
			// The soft currency label is compared with 2500 formatted with group separators
			// ("n0"), the same formatting the label is expected to use.
			Assert.Equal(2500L.ToString("n0"), Object.FindObjectOfType<TopBoard>().SoftCurrencyLabel.nonLocalizedText);
			Assert.False(Object.FindObjectOfType<TopBoard>().BackButton.activeSelf);
		}

		[Fact]
		public void Mission_WhoseEndTheServerRefusesGivesNothingAndGoesBackToTheMenu()
		{
			// A level loaded without the mission's start: the server knows no mission by the id the
			// end is sent with.
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival") };
			// Load is called directly, so StartMission never ran for this mission. No result
			// dialog appears, no completion is recorded, and no flag is left set.
			LevelLoader.Load();
			Loaded();
			GameplayController.ObjectiveController.Objective.Result = ObjectiveResult.Success;
			RunUntil(() => ScreensManager.Instance != null);
			Assert.Empty(Object.FindObjectsOfType<ResultPVEDialog>());
			Assert.False(DialogWait.IsShown || Env.flags.Has(EnvFlags.GameplayRunning) || Env.staticData.LastMissionCompleted);
			Assert.Empty(Env.play.rules.gameState.PlayerData.CompletedMissions);
		}

		[Fact]
		public void DuelAndBotMissionEnd_RunFromTheProfilesChallengeThroughTheLevelToThePvpResult()
		{
			Env.ShutdownTutorial();
			CustomAndroidUtils.isMysteryBoxActive = false;
			var profile = PlayerProfileDialog.Create(new zenmetor.Telbeto.PlayerInfo { playerId = "player_rival" });
			RunUntil(() => profile.UserGameStatsGO.activeSelf);
			UICamera.Notify(profile.ChallengeButton, "OnClick", null);
			RunUntil(() => _loaded.count == 1);
			// The profile's Challenge button starts a PvP challenge in the opponent's room set,
			// here the single dock room.
			Assert.True(PrototypeGame.Mission.IsPVP && PrototypeGame.Mission.IsChallenge);
			Assert.Equal("roomset_harbor", Env.play.rules.gameState.ActiveDuelData.opponentRoomSetId);
			Assert.Equal("room_harbor_dock", Assert.Single(Level.Instance.Rooms).name);

			GameplayController.ObjectiveController.Objective.Result = ObjectiveResult.Success;
			RunUntil(() => Object.FindObjectOfType<ResultPVPDialog>() != null);
			var duel = Object.FindObjectOfType<ResultPVPDialog>();
			Assert.True(duel.data.isRealPvp && duel.data.reward.Win);
			// The running PvP event's AP for a first win.
			Assert.Equal(10, duel.data.reward.AP);
			Assert.Equal("Victory", duel.Title.nonLocalizedText);
			UICamera.Notify(duel.transform.Find("LeaveButton").gameObject, "OnClick", null);
			// The destroyed dialog compares equal to null in Unity once Leave is clicked.
			RunUntil(() => duel == null);

			// A bot mission's result shows the stats of the last duel's opponent.
			NewMission("bot_garden_rookie").pvpBossData = new Zenmetor.ContractKiller3.Game.Server.PVPBossData();
			// FinishMission is called with no level loaded. The bot result reuses the opponent
			// stats object from the duel above, shows 15 victory points and opens no PvE dialog.
			Env.play.FinishMission(true, false, 0f);
			RunUntil(() => Object.FindObjectOfType<ResultPVPDialog>() != null);
			var bot = Object.FindObjectOfType<ResultPVPDialog>();
			Assert.True(!bot.data.isRealPvp && bot.data.reward.Win);
			Assert.Equal("15", bot.VictoryPoints.nonLocalizedText);
			Assert.Same(duel.data.opponentStats, bot.data.opponentStats);
			Assert.Empty(Object.FindObjectsOfType<ResultPVEDialog>());

			// The duel was the day's first challenge on the server too: a restart keeps it counted.
			var boot = Object.FindObjectOfType<Boot>();
			// Restart destroys Boot and boots again. The challenge count read from the rebuilt
			// state is still 1.
			Env.Restart();
			RunUntil(() => boot == null && Env.flags.Has(EnvFlags.GameStarted));
			Assert.Equal(1, Env.play.rules.gameState.PlayerData.ChallengesTodayCount);
		}

		[Fact]
		public void SentryGunSpawnParameters_SitOnTheTurretsSpawnNode()
		{
			var parameters = new GameObject("turret").AddComponent<SentryGunSpawnParameters>();
			// Adding the component also brings an EnemySpawnNode on the same object. Its defaults
			// are a floor mount and targeting the player.
			Assert.NotNull(parameters.GetComponent<EnemySpawnNode>());
			Assert.Equal(SentryGunSpawnParameters.MountType.Floor, parameters.mountType);
			Assert.Equal(SentryGunSpawnParameters.BehaviourType.TargetPlayer, parameters.behaviourType);
		}

		[Fact]
		public void UnitDistanceComparer_SortsTheFarthestUnitFirst()
		{
			var units = new[] { 1f, 5f, -3f }.Select(x =>
			{
				var unit = new GameObject("unit").AddComponent<Unit>();
				unit.transform.position = new Vector3(x, 0f, 0f);
				return unit;
			}).ToList();
			units.Sort(new UnitDistanceComparer(Vector3.zero));
			// Units are ordered by distance from the origin, farthest first: 5, then |-3| = 3,
			// then 1. Comparing a unit with itself gives 0.
			Assert.Equal(new[] { 5f, -3f, 1f }, units.Select(u => u.transform.position.x));
			Assert.Equal(0, new UnitDistanceComparer(Vector3.zero).Compare(units[0], units[0]));
		}

		[Fact]
		public void BuffersSync_AttachesItsCameraToThePostProcessing()
		{
			var postProcess = new GameObject("post").AddComponent<PostProcessManager>();
			// After one frame, a camera carrying BuffersSync is the only camera registered with
			// the existing PostProcessManager.
			var camera = new GameObject("camera", typeof(Camera), typeof(BuffersSync)).GetComponent<Camera>();
			Engine.RunFrame();
			Assert.Same(camera, Assert.Single(postProcess.Cameras));
		}
	}
}
