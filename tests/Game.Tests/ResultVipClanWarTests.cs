/*
 * Drives the booted game through the end of a mission: the result dialog, its reward, drop, part
 * and level-up dialogs, and the double-reward video offer, whose outcome is checked again after a
 * restart. It also checks the VIP event dialogs and the clan war map, rank and cell views built
 * from their prefabs. The class subscribes to MessageGame and records every message type in order,
 * so a test can check the order of dialog closing and level finishing. Each test gets a new
 * instance, so the constructor's boot, tutorial shutdown and subscription run again before each
 * one. A test either sets up a mission through Play and FinishMission or builds a dialog directly
 * with its Create method, then acts by tapping buttons and running frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Game.Tests
{
	/// <summary>
	/// The mission and duel results, the VIP event dialogs and the clan war cell views, on the
	/// booted game.
	/// </summary>
	public class ResultVipClanWarTests : EngineTest, MessageGame.ISubscriber
	{
		private const string MISSION = "mission_harbor_arrival";

		/// <summary>
		/// Message types in arrival order since the constructor subscribed.
		/// </summary>
		private readonly List<MessageGame.Type> _messages = new List<MessageGame.Type>();

		void MessageGame.ISubscriber.OnMessageGame(MessageGame.Type type)
		{
			_messages.Add(type);
		}

		public ResultVipClanWarTests()
		{
			BootGame();
			// Runs two frames after boot before the tutorial is shut down.
			Engine.RunFrames(2);
			Env.ShutdownTutorial();
			// Keeps the mystery box off by default; the VIP reward test switches it on where it
			// matters.
			CustomAndroidUtils.isMysteryBoxActive = false;
			GameMessenger.Get<MessageGame>().Subscribe(this);
		}

		private static GameState State
		{
			get { return Env.play.rules.gameState; }
		}

		private static void Tap(GameObject go)
		{
			// Sends OnClick the way NGUI would, then runs a frame so dialogs opened or closed by
			// the click exist before the next assert.
			UICamera.Notify(go, "OnClick", null);
			Engine.RunFrame();
		}

		/// <summary>
		/// Every loaded object of the type; tests use it to count open dialogs.
		/// </summary>
		private static T[] Open<T>() where T : Object
		{
			return Object.FindObjectsOfType<T>();
		}

		private static string Text(LabelLocalization label)
		{
			return label.nonLocalizedText;
		}

		/// <summary>
		/// Ends the mission through Play (the server's reply included) and gives its result dialog.
		/// </summary>
		private static void Play(string mission)
		{
			// Sets the last played mission id and a Mission built from the catalogue with an empty
			// PVPBossData, which is all the result dialog reads from the mission.
			State.LastPlayedMissionID = mission;
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>(mission), pvpBossData = new PVPBossData() };
		}

		private static ResultPVEDialog FinishMission(bool win, bool videoAvailable)
		{
			Play(MISSION);
			// The result dialog reads its kill count from this kill-all objective: 7 kills, shown
			// later as "7".
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new ObjectiveKillAll { EnemiesKilled = 7 } };
			Env.play.FinishMission(win, videoAvailable, 0f);
			Engine.RunFrames(3);
			// Cleared after three frames so the objective does not leak into a later dialog or
			// test.
			GameplayController.ObjectiveController = null;
			return Object.FindObjectOfType<ResultPVEDialog>();
		}

		[Fact]
		public void MissionEnd_RunsFromTheServerReplyThroughTheResultAndRewardDialogsToTheLevelEnd()
		{
			var dialog = FinishMission(true, false);

			Assert.Equal("Victory", Text(dialog.Title));
			Assert.True(dialog.ResultWin.activeSelf && !dialog.ResultLose.activeSelf);
			Assert.Equal("All enemies eliminated", Text(dialog.ObjectiveLabel));
			Assert.True(dialog.KillAllObjective.activeSelf && dialog.RegularObjective.activeSelf && !dialog.EliminateObjective.activeSelf);
			// With no video offered, the plain Claim button shows instead of the double-reward
			// pair.
			Assert.True(dialog.ClaimButton.activeSelf && !dialog.CVADoubleRewardButtons.activeSelf);
			Assert.Equal("Claim", Text(dialog.LeaveLabel));
			// One plate for each currency of the reward, then the XP; the counters run up in 1.8 s.
			Engine.RunFrames(40);
			Assert.Equal("7", Text(dialog.ValueKilled));
			var plates = dialog.RewardPlatePositions.Select(p => p.GetComponentInChildren<RewardPlateAnimated>()).Where(p => p != null).ToList();
			Assert.Equal(new[] { "sc", "hc" }, plates.OfType<CurrencyRewardPlateAnimated>().Select(p => p.currencyIcon.currencyId));
			// Reward plates follow the currency order sc then hc, and the XP plate comes last:
			// 500, 5 and 120.
			Assert.Equal(new[] { "500", "5", "120" }, plates.Select(p => Text(p.amountLabel)));

			Tap(dialog.ClaimButton);
			var reward = Open<MissionRewardDialog>().Single();
			Assert.Equal(new[] { "store_energy_refill_small", "store_upgrade_assault_02_barrel" }, reward.Rewards.plates.Select(p => (string)p.item.id));
			// A second tap while the reward dialog is open does not stack another one.
			Tap(dialog.ClaimButton);
			Assert.Single(Open<MissionRewardDialog>());

			DialogTests.Tap(reward, "ClaimButton");
			Engine.RunFrames(3);
			Assert.True(dialog == null);
			Assert.False(DialogWait.IsShown);
			// The result dialog closes first, and the level counts as finished only after the
			// reward is claimed.
			Assert.Equal(new[] { MessageGame.Type.ResultDialogClosed, MessageGame.Type.LevelFinished }, _messages);
		}

		[Fact]
		public void LevelUp_ItsDialogFollowsTheRewardsAndTheMissionEndsOnceItIsLeft()
		{
			// Starts the player at 0.8 of a level so this mission's XP carries them into the next
			// level.
			State.PlayerData.LevelPercent = 0.8f;
			var dialog = FinishMission(true, false);
			Tap(dialog.ClaimButton);
			DialogTests.Tap(Open<MissionRewardDialog>().Single(), "ClaimButton");
			Engine.RunFrames(3);
			// LevelFinished is held back while the level-up dialog is open.
			Assert.DoesNotContain(MessageGame.Type.LevelFinished, _messages);
			DialogTests.Tap(Open<LevelUpDialog>().Single(), "NextButton");
			Engine.RunFrames(3);
			Assert.Equal(new[] { MessageGame.Type.ResultDialogClosed, MessageGame.Type.LevelUpDialogOpened, MessageGame.Type.LevelUpDialogClosed, MessageGame.Type.LevelFinished }, _messages);
		}

		[Fact]
		public void DoubleRewardOffer_ShownWithAPreloadedVideoWatchingItSavesTheMissionElseItCountsAsDeclined()
		{
			// Marking the double-reward zone ready makes the video count as preloaded, so the
			// offer appears when videoAvailable is true.
			AAds_Wrapper.readyZones.Add("vz_double_reward_production");
			var declined = FinishMission(true, true);
			Assert.True(declined.CVADoubleRewardButtons.activeSelf && !declined.ClaimButton.activeSelf);
			DialogTests.Tap(declined, "CVADoubleRewardButtons/LeaveButton");
			DialogTests.Tap(Open<MissionRewardDialog>().Single(), "ClaimButton");
			Engine.RunFrames(3);
			// Leaving without watching is logged as a declined offer under Clear_CVA_AD.
			Assert.Contains("Clear_CVA_AD", Env.gameAnalytics.events);

			Env.gameAnalytics.events.Clear();
			var watched = FinishMission(true, true);
			DialogTests.Tap(watched, "CVADoubleRewardButtons/WatchButton");
			Assert.True(AAds_Wrapper.buttonCVAPressed);
			// Watching records which mission the doubled reward belongs to.
			Assert.Equal(MISSION, Env.play.doubleRewardCVAMissionId);
			// The video's mail, which the server hands over as the game comes back from it, doubles
			// the mission's currencies here and on the server.
			var doubled = new Dictionary<string, long>(State.currencies);
			// The expected totals add the mission's currency reward once more: 500 sc and 5 hc.
			doubled["sc"] += 500;
			doubled["hc"] += 5;
			Env.cgs.mail.Add(new zenmetor.Telbeto.MailMessage { subject = "CVAOffer", product = "cva_double_reward", quantity = 1 });
			Engine.Background(30f);
			// Waits until the mail has been handled and the sc balance has reached the doubled
			// amount.
			RunUntil(() => State.currencies["sc"] == doubled["sc"]);
			DialogTests.Tap(watched, "CVADoubleRewardButtons/LeaveButton");
			DialogTests.Tap(Open<MissionRewardDialog>().Single(), "ClaimButton");
			Engine.RunFrames(3);
			Assert.True(watched == null);
			// A watched offer is not logged as declined.
			Assert.DoesNotContain("Clear_CVA_AD", Env.gameAnalytics.events);
			var boot = Object.FindObjectOfType<Boot>();
			Env.Restart();
			// Waits until the old Boot object is destroyed and the game has started again, so the
			// state compared below has been reloaded after the restart.
			RunUntil(() => boot == null && Env.flags.Has(EnvFlags.GameStarted));
			Assert.Equal(doubled, State.currencies);
		}

		[Fact]
		public void Defeat_ShowsNoOfferAndOnlyXPThenTheDropAndEachWeaponPartDialogOneAtATime()
		{
			AAds_Wrapper.readyZones.Add("vz_double_reward_production");
			State.LastPlayedMissionID = MISSION;
			// The zone is ready and the mission is already marked for a doubled reward, yet a
			// defeat must still show no offer.
			State.doubleRewardCVAMissions.Add(MISSION);
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new ObjectiveKillAll { EnemiesKilled = 2 } };
			int next = 0;
			// Built directly with three drops and a callback; next counts how often the callback
			// runs.
			var dialog = ResultPVEDialog.Create(false, null, new List<string> { "store_energy_refill_small", "store_part_assault_m4_stock", "store_part_assault_m4_barrel" }, () => next++);
			GameplayController.ObjectiveController = null;

			Assert.Equal("Defeat", Text(dialog.Title));
			Assert.True(dialog.ResultLose.activeSelf && dialog.ClaimButton.activeSelf && !dialog.CVADoubleRewardButtons.activeSelf);
			Assert.Equal("Not all enemies were eliminated", Text(dialog.ObjectiveLabel));
			Assert.Equal("Leave", Text(dialog.LeaveLabel));
			// No intel nor currency plate: the XP plate alone, in the first place.
			Assert.Equal(new[] { 1, 0, 0, 0, 0 }, dialog.RewardPlatePositions.Select(p => p.childCount));

			Tap(dialog.ClaimButton);
			Assert.Empty(Open<MissionRewardDialog>());
			// A defeat skips the mission reward dialog and goes straight to the drop dialog, which
			// holds all three drops.
			var drop = Open<DropDialog>().Single();
			Assert.Equal("Loot", Text(drop.Title));
			Assert.Equal(3, drop.Rewards.plates.Count);
			Assert.Empty(Open<CraftPartRewardDialog>());
			DialogTests.Tap(drop, "ClaimButton");
			// The two weapon parts each get their own dialog, one at a time: the first button
			// reads Next and the last reads Claim.
			foreach (var label in new[] { "Next", "Claim" })
			{
				var part = Open<CraftPartRewardDialog>().Single();
				Assert.Equal(label, Text(part.ButtonLabel));
				Tap(part.ButtonLabel.gameObject);
			}
			Engine.RunFrames(2);
			// The callback runs once, after the last part dialog, and the result dialog is gone by
			// then.
			Assert.Equal(1, next);
			Assert.True(dialog == null);
		}

		[Fact]
		public void BossAndEliteMissions_ShowTheBossPanelWithIntelAndTheElitePrefabWithoutAnEmptyXPPlate()
		{
			Play("mission_harbor_boss");
			// Created with no objective controller set; the boss mission's data alone switches on
			// the eliminate panel.
			var boss = ResultPVEDialog.Create(true, null, null, null);
			Assert.True(boss.EliminateObjective.activeSelf && !boss.RegularObjective.activeSelf && boss.Eliminated.activeSelf);
			Assert.Equal("Harbor Captain", Text(boss.Name));
			Assert.Equal("Harbor Captain eliminated", Text(boss.ObjectiveLabel));
			Assert.Equal(1, boss.IconParent.childCount);
			Engine.RunFrames(40);
			// The first two plates read 3 and 0 once the counters finish.
			Assert.Equal(new[] { "3", "0" }, boss.RewardPlatePositions.Take(2).Select(p => Text(p.GetComponentInChildren<RewardPlateAnimated>().amountLabel)));

			Play("mission_refinery_tower");
			// A kill-all objective with no kills, so no XP is earned.
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new ObjectiveKillAll() };
			var elite = ResultPVEDialog.Create(true, null, null, null);
			GameplayController.ObjectiveController = null;
			Assert.StartsWith("ResultPVEDialogElite", elite.name);
			// The elite prefab is used for this mission, and with nothing earned every plate slot
			// stays empty, with no empty XP plate.
			Assert.All(elite.RewardPlatePositions, p => Assert.Equal(0, p.childCount));
		}

		[Fact]
		public void VIPNewLevelAndStartedDialogs_ShowTheLevelsTopRewardAndTheEventsTimer()
		{
			DialogTests.LoadMenu();
			var vip = Env.play.reference.Get<VIPEventRef>("vip_event_spring");
			// The event ends 3630 s from now, which is 1 h 0 min 30 s, so the timer starts with
			// "01:00:".
			State.WatchdogItems.Add(new WatchdogItem { Id = "vip_event_spring", ExpirationTime = Env.serverTime.UtcNow.AddSeconds(3630) });

			var level = VIPEventNewLevelDialog.Create(vip, 3);
			Assert.Equal("VIP Veteran", Text(level.Title));
			Assert.Equal("Congratulations! You have reached VIP Veteran!", Text(level.Congrats));
			Assert.StartsWith("01:00:", Text(level.Timer.Label));
			// This level's top reward is a weapon, so the weapon block and its exclusive mark show
			// and the amount stays hidden.
			Assert.True(level.WeaponBlock.activeSelf && level.Exclusive.activeSelf && !level.Amount.gameObject.activeSelf);
			Assert.Equal("100", Text(level.Power));
			DialogTests.Tap(level, "ViewEventButton");
			Assert.True(level == null);
			Assert.IsType<VIPEventScreen>(ScreensManager.Instance.GetCurrentScreen());

			// The started dialog shows the event's first level, VIP Recruit, whose reward is an
			// amount (X3) and not a weapon.
			var started = VIPEventStartedDialog.Create(vip);
			Assert.Equal("VIP Recruit", Text(started.Title));
			Assert.Equal("X3", Text(started.Amount));
			Assert.True(!started.WeaponBlock.activeSelf && !started.Exclusive.activeSelf);
		}

		[Fact]
		public void VIPRewardDialog_ClaimOpensTheStoreOnASingleWeaponUnlessTheMysteryBoxIsOpen()
		{
			DialogTests.LoadMenu();
			var weapon = new List<StoreItemRef> { PlayTests.StoreItem("store_weapon_assault_m4") };
			var dialog = VIPEventRewardDialog.Create(5000, weapon, true);
			Assert.Equal("You have spent 5000 gold!", Text(dialog.Message));
			Assert.Equal("store_weapon_assault_m4", (string)dialog.RewardForRank.plates.Single().item.id);
			CustomAndroidUtils.isMysteryBoxActive = true;
			// With the mystery box active, Claim closes the dialog without opening any screen.
			DialogTests.Tap(dialog, "ClaimButton");
			Assert.True(dialog == null && ScreensManager.Instance.GetCurrentScreen() == null);

			CustomAndroidUtils.isMysteryBoxActive = false;
			// Neither two rewards nor a false last argument lead to the store; only a single
			// weapon with true does, below.
			DialogTests.Tap(VIPEventRewardDialog.Create(5000, new List<StoreItemRef> { weapon[0], PlayTests.StoreItem("store_energy_refill_small") }, true), "ClaimButton");
			DialogTests.Tap(VIPEventRewardDialog.Create(5000, weapon, false), "ClaimButton");
			Assert.Null(ScreensManager.Instance.GetCurrentScreen());
			DialogTests.Tap(VIPEventRewardDialog.Create(5000, weapon, true), "ClaimButton");
			Assert.IsType<StoreScreen>(ScreensManager.Instance.GetCurrentScreen());
			Assert.Equal("category_assault_rifles", (string)Env.play.GetStoreCategoryForWeaponType(WeaponType.Assault).id);
		}

		[Fact]
		public void MapPreview_HexShowsTheEntranceViewOnEntranceCellsAndTheMarkerFollowsUntilRemoved()
		{
			var hex = Utils.LoadAndInstantiate("GUI/ClanWars/Prefabs/MapPreviewHex").GetComponent<MapPreviewHex>();
			// An Entrance cell shows the entrance view; a default cell ref shows the default view.
			hex.Init(new ClanWarFieldCellRef { type = CellType.Entrance });
			Assert.True(hex.entranceView.activeSelf && !hex.defaultView.activeSelf);
			hex.Init(new ClanWarFieldCellRef());
			Assert.True(!hex.entranceView.activeSelf && hex.defaultView.activeSelf);

			var parent = new GameObject("Map").transform;
			var marker = UIElement.CreateNGUI<MapPreviewEntranceMarker>("GUI/ClanWars/Prefabs/MapPreviewEntranceMarker", parent);
			var entrance = new GameObject("Entrance").transform;
			var camera = new GameObject("Camera").AddComponent<Camera>();
			// Init hands the entrance and the camera to the marker's FollowTransform, and Remove
			// clears both.
			marker.Init(entrance, camera);
			var follow = marker.GetComponent<FollowTransform>();
			Assert.True(follow.target == entrance && follow.targetCamera == camera);
			marker.Remove();
			Assert.True(follow.target == null && follow.targetCamera == null);
		}

		[Fact]
		public void RankIconAndLayers_ShowTheRanksSpriteAndLayerKeepingItForTheSameRank()
		{
			var icon = new GameObject("Rank").AddComponent<RankIcon>();
			icon.Init(ClanMemberState.Rank.Officer);
			Assert.Equal("cell_rang_icon_officer", icon.uiSprite.spriteName);
			icon.Init(ClanMemberState.Rank.ClanLeader);
			Assert.Equal("cell_rang_icon_leader", icon.uiSprite.spriteName);

			// Only the member and leader prefabs are set; a rank with no prefab ends with no
			// layer.
			var layers = new RankLayers { memberPrefab = "GUI/ClanWars/Prefabs/RankLayerMember", leaderPrefab = "GUI/ClanWars/Prefabs/RankLayerLeader" };
			var parent = new GameObject("Cell").transform;
			layers.Show(ClanMemberState.Rank.Member, parent);
			var member = layers.currentLayer;
			Assert.Equal(parent, member.transform.parent);
			// Showing the same rank again keeps the existing layer instead of making another one.
			layers.Show(ClanMemberState.Rank.Member, parent);
			Assert.Same(member, layers.currentLayer);
			layers.Show(ClanMemberState.Rank.ClanLeader, parent);
			// Changing rank hides the previous layer.
			Assert.False(member.gameObject.activeSelf);
			Assert.NotNull(layers.currentLayer.cellName);
			layers.Show(ClanMemberState.Rank.Officer, parent);
			Assert.Null(layers.currentLayer);
		}

		[Fact]
		public void TrapsEditHexLayer_ShowsTheNameOnTheBordersColourOnlyWhenAddressedAndTheCellsName()
		{
			var layer = Utils.LoadAndInstantiate("GUI/ClanWars/Prefabs/TrapsEditHexLayer").GetComponent<TrapsEditHexLayer>();
			Assert.False(layer.name.gameObject.activeSelf || layer.nameBG.gameObject.activeSelf);
			// The border's colour is set before Init; Init copies it onto the name background.
			layer.border.color = Color.red;
			layer.Init(Env.play.reference.Get<TrapRef>("trap_mine_shock"), "Viper", new Coord(2, 4));
			Assert.True(layer.name.gameObject.activeSelf && layer.nameBG.gameObject.activeSelf);
			Assert.Equal(Color.red, layer.nameBG.color);
			Assert.Equal("Viper", Text(layer.name));
			// Cells are named by a column letter from the first coordinate and a 1-based row from
			// the second: (2,4) gives C5, (0,0) gives A1 and (1,3) gives B4.
			Assert.Equal("C5", Text(layer.cellName));
		}

		[Fact]
		public void WinHexCell_ShowsItsNumberInTheEmptyViewAndInTheRankLayerOfTheMemberWhoFillsIt()
		{
			var cell = Utils.LoadAndInstantiate("GUI/ClanWars/Prefabs/WinHexCellVisualStatus").GetComponent<WinHexCellVisualStatus>();
			cell.InitCoord(new Coord(0, 0));
			cell.SetMember(null);
			Assert.True(cell.empty.activeSelf && !cell.nonEmpty.activeSelf);
			Assert.Equal("A1", Text(cell.empty.GetComponentInChildren<LabelLocalization>()));

			// The prefab's own rank layers supply the officer layer, which is parented to the cell
			// and carries its name.
			cell.SetMember(new ClanMemberState { rank = ClanMemberState.Rank.Officer });
			Assert.True(cell.nonEmpty.activeSelf && !cell.empty.activeSelf);
			Assert.Equal(cell.transform, cell.rankLayers.currentLayer.transform.parent);
			Assert.Equal("A1", Text(cell.rankLayers.currentLayer.cellName));
		}

		[Fact]
		public void AttackerHexCell_ShowsItsNumberInItsOwnLabelOnceItsMemberLeaves()
		{
			var cell = Utils.LoadAndInstantiate("GUI/ClanWars/Prefabs/AttackerHexCellVisualStatus").GetComponent<AttackerHexCellVisualStatus>();
			// Only the member prefab is needed for the member rank used here.
			cell.rankLayers.memberPrefab = "GUI/ClanWars/Prefabs/RankLayerMember";
			var own = cell.cellNumberLabel;
			cell.InitCoord(new Coord(7, 0));
			cell.SetMember(new ClanMemberState { rank = ClanMemberState.Rank.Member });
			cell.SetMember(null);
			cell.InitCoord(new Coord(1, 3));
			// After the member leaves, a later InitCoord still writes the new number into the
			// cell's own label.
			Assert.Equal("B4", Text(own));
		}
	}
}
