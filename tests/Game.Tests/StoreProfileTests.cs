/*
 * Drives the menu's store panels, top bar, player profile dialog and watchdog through the
 * simulated engine, with the game booted and the menu loaded before each test. Most tests load
 * prefabs from Resources and tap their buttons. They then check the local rules state
 * (Env.play.rules) and the server side (Env.cgs), which catches up some frames later, so RunUntil
 * waits for it. Messages sent through GameMessenger drive the top bar and dialogs directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Game.Tests
{
	public class StoreProfileTests : EngineTest
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts from a freshly booted
		/// game with the menu loaded.
		/// </summary>
		public StoreProfileTests()
		{
			BootGame();
			RunUntil(() => Env.flags.Has(EnvFlags.GameStarted));
			DialogTests.LoadMenu();
		}

		private static TopBoard CreateTopBoard()
		{
			// 20 frames (1 s) let the menu create its top bar before it is looked up.
			Engine.RunFrames(20);
			return ScreensManager.Instance.GetComponentInChildren<TopBoard>();
		}

		[Fact]
		public void StoreScreen_SelectingARobotShowsTheRobotPanelAndHidesTheSkinPanel()
		{
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault("category_robots"), s => s.SelectAfterUpdate("robot_guardian"));
			var store = (StoreScreen)ScreensManager.Instance.GetCurrentScreen();
			// The true argument lets GetComponentInChildren find inactive panels, so a hidden
			// panel can be found and asserted inactive.
			var robo = store.GetComponentInChildren<StoreScreenContentRobo>(true);
			Assert.True(robo.gameObject.activeSelf);
			Assert.Equal("Guardian", robo.itemName.nonLocalizedText);
			Assert.False(store.GetComponentInChildren<StoreScreenContentSkin>(true).gameObject.activeSelf);
		}

		[Fact]
		public void Screens_SetUpTheTopBarWithTheirTitleAndTheWayBack()
		{
			var board = CreateTopBoard();
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault("category_robots"));
			// The store shows no back button here; going to settings and back must restore both
			// the title and the hidden button.
			Assert.Equal("Store", board.Title.nonLocalizedText);
			Assert.False(board.BackButton.activeSelf);

			DialogTests.Tap(board, "SettingsButton");
			Assert.Equal("Settings", board.Title.nonLocalizedText);
			DialogTests.Tap(board, "BackButton");
			Assert.IsType<StoreScreen>(ScreensManager.Instance.GetCurrentScreen());
			Assert.Equal("Store", board.Title.nonLocalizedText);
			Assert.False(board.BackButton.activeSelf);
		}

		[Fact]
		public void TopBoard_ShowsCurrenciesLevelAndEnergyAndFollowsTheirMessages()
		{
			var board = CreateTopBoard();
			// A new player's energy is full.
			Assert.Equal("Full", board.EnergyTimer.Label.nonLocalizedText);
			// n0 formats with the current culture's group separators, so the expected text is
			// built the same way.
			Assert.Equal(2000L.ToString("n0"), board.SoftCurrencyLabel.nonLocalizedText);
			Assert.Equal("20", board.HardCurrencyLabel.nonLocalizedText);
			Assert.Equal("Level 1", board.LvlLabel.nonLocalizedText);
			Assert.True(board.RegularCurrencies.activeSelf && !board.EliteCurrencies.activeSelf);
			Assert.False(board.FourthCurrency.activeSelf || board.Robotokens.activeSelf);

			GameMessenger.Get<CurrencyAmountChangedMessage>().Send("hc", 55);
			// A change for an unknown currency id is ignored, leaving the hard-currency label at
			// 55.
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send("unknown", 7);
			Engine.RunFrames(20);
			Assert.Equal("55", board.HardCurrencyLabel.nonLocalizedText);

			GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send(125);
			// 125 seconds left shows as 00:02:05.
			Assert.Equal("00:02:05", board.EnergyTimer.Label.nonLocalizedText);
			// A negative time does not clear the label and an energy of 2 keeps the timer; only
			// the change to 3 brings back Full.
			GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send(-1);
			GameMessenger.Get<MessageEnergyChanged>().Send(2);
			Assert.Equal("00:02:05", board.EnergyTimer.Label.nonLocalizedText);
			GameMessenger.Get<MessageEnergyChanged>().Send(3);
			Assert.Equal("Full", board.EnergyTimer.Label.nonLocalizedText);

			GameMessenger.Get<MessageCurrencyMode>().Send(MessageCurrencyMode.Mode.Elite);
			GameMessenger.Get<MessageFourthCurrencyVisibility>().Send(true);
			GameMessenger.Get<MessageRobotokensVisibility>().Send(true);
			Assert.True(!board.RegularCurrencies.activeSelf && board.EliteCurrencies.activeSelf);
			Assert.True(board.FourthCurrency.activeSelf && board.Robotokens.activeSelf);

			// The energy bar follows the bonus on a purchase, and the full mark rises with it.
			board.EnergyBar3.SetActive(true);
			board.EnergyBar6.SetActive(false);
			Env.play.rules.gameState.PlayerData.MaxEnergyBonus = true;
			GameMessenger.Get<MessageIAPPurchaised>().Send();
			Assert.True(board.EnergyBar6.activeSelf && !board.EnergyBar3.activeSelf);
			Assert.Equal(6, Env.play.rules.GetMaxEnergy());
			// Without a message, the check every 60 seconds catches the change.
			Env.play.rules.gameState.PlayerData.MaxEnergyBonus = false;
			// 1210 frames are 60.5 s, just past the 60 s check.
			Engine.RunFrames(1210);
			Assert.True(board.EnergyBar3.activeSelf && !board.EnergyBar6.activeSelf);
		}

		[Fact]
		public void TopBoard_LevelFollowsAFinishedMissionsExperience()
		{
			var data = Env.play.rules.gameState.PlayerData;
			data.LevelPercent = 0.8f;
			// A top bar made after the change, as the menu's own reads the level as it starts.
			var go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/TopBoard");
			go.PlaceUnderAndApplyLayer(ScreensManager.Instance.transform);
			Engine.RunFrames(20);
			var board = go.GetComponent<TopBoard>();
			Assert.Equal("Level 1", board.LvlLabel.nonLocalizedText);
			Assert.Equal(0.8f, board.ExpProgressBar.value, 3);

			// The mission's reward (120 experience, over the 300 of level 2) comes with the
			// server's reply.
			Env.play.rules.gameState.LastPlayedMissionID = "mission_harbor_arrival";
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival") };
			GameplayController.ObjectiveController = new ObjectiveController { Objective = new ObjectiveKillAll() };
			// The level does not change on FinishMission itself, only within the next three
			// frames.
			Env.play.FinishMission(true, false, 0f);
			Assert.Equal("Level 1", board.LvlLabel.nonLocalizedText);
			Engine.RunFrames(3);
			// Cleared so the static objective controller set above does not stay for other tests.
			GameplayController.ObjectiveController = null;
			Assert.Equal("Level 2", board.LvlLabel.nonLocalizedText);
			Assert.Equal(0.12f, board.ExpProgressBar.value, 3);
		}

		/// <summary>
		/// Collects every expired id in order, so a second report of the same item would show up as
		/// a duplicate.
		/// </summary>
		private class ExpiredItems : MessageLocalWatchdogItemExpired.ISubscriber
		{
			public readonly List<string> ids = new List<string>();

			public void OnLocalWatchdogItemExpired(string itemId)
			{
				ids.Add(itemId);
			}
		}

		[Fact]
		public void Watchdog_ReportsAnItemOnceWhenItsTimeOnTheServersClockRunsOut()
		{
			var expired = new ExpiredItems();
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(expired);
			var now = Env.serverTime.UtcNow;
			// The item expires one hour ahead on the server's clock.
			Env.play.rules.gameState.WatchdogItems.Add(new WatchdogItem { Id = "chapter_2", ExpirationTime = now.AddHours(1) });
			Engine.RunFrames(2);
			Assert.Empty(expired.ids);

			// The two frames before reported nothing, so this two-hour sync of the server clock is
			// what makes the item due.
			Env.serverTime.Sync(now.AddHours(2));
			Engine.RunFrames(2);
			// Unsubscribed before asserting, so a failing assertion does not leave the subscriber
			// registered.
			GameMessenger.UnsubscribeFromAll(expired);
			Assert.Equal(new[] { "chapter_2" }, expired.ids);
		}

		[Fact]
		public void TopBoard_BackAndBankButtons()
		{
			var board = CreateTopBoard();
			int backs = 0;
			// Init takes the back action and a localisation id; LID_FULL shows as Full.
			board.Init(() => backs++, "LID_FULL");
			Assert.Equal("Full", board.Title.nonLocalizedText);
			DialogTests.Tap(board, "BackButton");
			Assert.Equal(1, backs);
			board.SetBackButtonEnabled(false);
			Assert.False(board.BackButton.activeSelf);
			// Disabling the back button also clears the stored back action.
			Assert.Null(board.GetCurrentBackAction());

			DialogTests.Tap(board, "BankButton");
			Assert.NotNull(Object.FindObjectOfType<BankDialog>());
		}
	
		/// <summary>
		/// Waits until the dialog shows the player's stats or has been destroyed, which Unity's
		/// overloaded == reports as null; either ends the wait.
		/// </summary>
		private static PlayerProfileDialog Opened(PlayerProfileDialog dialog)
		{
			RunUntil(() => dialog == null || dialog.UserGameStatsGO.activeSelf);
			return dialog;
		}

		private static void AnswerYes()
		{
			// Taps ButtonYes on the last StandardDialog found, the confirmation each caller
			// expects to be open.
			DialogTests.Tap(Object.FindObjectsOfType<StandardDialog>().Last().YesNoGroup.transform, "ButtonYes");
		}

		/// <summary>
		/// Fills the clan service's rules with a clan named Wolves, led by the local player, and
		/// one other member of the given rank at level 7 with 1500 vp. It returns that member so
		/// tests can watch its rank and removal.
		/// </summary>
		private static ClanMemberState JoinClan(string otherId, ClanMemberState.Rank otherRank)
		{
			var me = Telbeto.Instance.playerInfo;
			Env.clan.rules.state = new ClanState { name = "Wolves", exp = 1200 };
			Env.clan.rules.members.Add(new ClanMemberState { playerId = me.playerId, player_info = me, rank = ClanMemberState.Rank.ClanLeader });
			var other = new ClanMemberState { playerId = otherId, player_info = new PlayerInfo { playerId = otherId, nickName = "Bob" }, rank = otherRank, level = 7, vp = 1500 };
			Env.clan.rules.members.Add(other);
			return other;
		}

		[Fact]
		public void PlayerProfile_LocalPlayerShowsTheServersStatsAsTheLocalProfileHasThem()
		{
			var dialog = Opened(PlayerProfileDialog.Create(Telbeto.Instance.playerInfo));
			// The local profile's equipped weapons are what the dialog's weapon plates are checked
			// against, name for name and power for power.
			var local = new UserProfileDataLocal();
			// A new player's initial weapons.
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01" }, local.GetEquippedWeaponsIds());
			Assert.Equal("Agent", dialog.PlayerName.nonLocalizedText);
			Assert.Equal("1", dialog.PlayerLevelValue.nonLocalizedText);
			Assert.False(dialog.ClanStatsPanel.activeSelf);
			var plates = dialog.WeaponsPanel.GetComponentsInChildren<BaseWeaponPlate>();
			Assert.Equal(local.GetEquippedWeaponsIds(), plates.Select(p => p.name));
			Assert.Equal(local.GetEquippedWeaponsIds().Select(w => UIUtil.ToShortString(local.GetEquippedWeaponPower(w))), plates.Select(p => p.Power.nonLocalizedText));
			Assert.Equal("Assault", plates[0].Icon.text);
			Assert.True(dialog.NoDrone.activeSelf && dialog.BaseInfo.activeSelf && !dialog.InfoPlayerBanned.activeSelf);
			Assert.Equal("Base tier 1", dialog.BaseNameLabel.nonLocalizedText);
			// Neither the challenge on oneself nor an invite outside a clan is offered.
			Assert.False(dialog.ChallengeButton.activeSelf || dialog.InviteButton.activeSelf || dialog.PromoteButton.activeSelf);
		}

		[Fact]
		public void PlayerProfile_RemoteProfileReadsTheEvolvedFlagFromThePowersSign()
		{
			var response = new Cmd_getPlayerStats.Response { banned = true, equippedBody = "skin_agent_stealth" };
			response.equippedWeaponIds.AddRange(new[] { "weapon_assault_02", "weapon_sniper_01" });
			response.weaponPowers.AddRange(new[] { 100L, 200L });
			// The sign of the power carries the evolved flag: 40 marks the assault rifle evolved,
			// while -40 leaves the sniper rifle unevolved yet still reports 40 as its evolve
			// power.
			response.weaponTechPowers.AddRange(new[] { 40L, -40L });
			// A drone id with no known data gives no drone data, yet the drone still reports one
			// list of equipped weapons, with one entry.
			response.supportDroneData["sdw_unknown"] = 5;
			response.trapLevels["trap_a"] = 2;
			var remote = new RemoteUserProfileData(response);
			Assert.True(remote.IsEquippedWeaponEvolved("weapon_assault_02"));
			Assert.False(remote.IsEquippedWeaponEvolved("weapon_sniper_01"));
			Assert.Equal(40, remote.GetEquippedWeaponEvolvePower("weapon_sniper_01"));
			Assert.Equal(2, remote.GetTrapLevel("trap_a"));
			// An absent trap reads as level 0.
			Assert.Equal(0, remote.GetTrapLevel("trap_b"));
			Assert.Null(remote.GetDroneData());
			Assert.Equal(1, remote.GetDroneEquippedWeapons().Single().Count);
			Assert.True(remote.GetBan());
		}

		[Fact]
		public void PlayerProfile_OfficerActionsGoToTheClanServiceAndCloseTheDialog()
		{
			// Bob joins as a plain member under the local leader, so promote and kick are offered
			// but demote is not.
			var bob = JoinClan("p2", ClanMemberState.Rank.Member);
			int refreshes = 0;
			var dialog = Opened(PlayerProfileDialog.Create(bob, Env.clan.rules.state, () => refreshes++));
			Assert.True(dialog.PromoteButton.activeSelf && dialog.KickButton.activeSelf);
			Assert.False(dialog.DemoteButton.activeSelf || dialog.InviteButton.activeSelf || dialog.AcceptButton.activeSelf);

			DialogTests.Tap(dialog, "PromoteButton");
			Assert.Equal("Promote Bob to officer?", Object.FindObjectOfType<StandardDialog>().Message.label.text);
			AnswerYes();
			RunUntil(() => dialog == null);
			Assert.Equal(ClanMemberState.Rank.Officer, bob.rank);
			// The refresh callback runs once for the completed action, and the dialog destroys
			// itself.
			Assert.Equal(1, refreshes);

			dialog = Opened(PlayerProfileDialog.Create(bob, Env.clan.rules.state, () => refreshes++));
			// Now an officer, Bob's profile offers demote.
			Assert.True(dialog.DemoteButton.activeSelf);
			DialogTests.Tap(dialog, "KickButton");
			AnswerYes();
			RunUntil(() => dialog == null);
			Assert.DoesNotContain(bob, Env.clan.rules.members);

			var request = new ClanJoinRequest { playerInfo = new PlayerInfo { playerId = "p3", nickName = "Ann" }, level = 3, vp = 10 };
			var removed = new List<ClanJoinRequest>();
			// A join request opens the accept and decline variant; its callback receives the
			// request once it is handled.
			dialog = Opened(PlayerProfileDialog.Create(request, removed.Add));
			Assert.True(dialog.AcceptButton.activeSelf && dialog.DeclineButton.activeSelf && !dialog.KickButton.activeSelf);
			DialogTests.Tap(dialog, "AcceptButton");
			RunUntil(() => dialog == null);
			Assert.Equal(new[] { request }, removed);
			Assert.Equal("Ann", Env.clan.rules.members.Last().player_info.nickName);

			dialog = Opened(PlayerProfileDialog.Create(new ClanJoinRequest { playerInfo = new PlayerInfo { playerId = "p6" } }, removed.Add));
			DialogTests.Tap(dialog, "DeclineButton");
			RunUntil(() => dialog == null);
			dialog = Opened(PlayerProfileDialog.Create(new PlayerInfo { playerId = "p7", nickName = "Kim" }));
			DialogTests.Tap(dialog, "InviteButton");
			RunUntil(() => dialog == null);
			// Decline also reports its request, making two; the invite has no such callback.
			Assert.Equal(2, removed.Count);
			// The analytics log must hold one CLAN__ event per action, in the order taken.
			Assert.Equal(new[] { "CLAN__Promoted Officer", "CLAN__MemberKickedOut", "CLAN__ApplicationDeclined", "CLAN__InvitationToClanSent" },
				Env.gameAnalytics.events.Where(e => e.StartsWith("CLAN__")));
		}

		[Fact]
		public void PlayerProfile_ChallengeCountsTheDayAndWarsBlockJoining()
		{
			Env.ShutdownTutorial();
			JoinClan("p2", ClanMemberState.Rank.Member);
			var dialog = Opened(PlayerProfileDialog.Create(new PlayerInfo { playerId = "p4", nickName = "Zed" }));
			Assert.True(dialog.ChallengeButton.activeSelf && dialog.InviteButton.activeSelf);
			// With none used today 3 challenges are left; a tap uses one and records the opponent
			// for the duel.
			Assert.Equal("3", dialog.ChallengesCountLeft.nonLocalizedText);
			DialogTests.Tap(dialog, "ChallengeButton");
			Assert.Equal(1, Env.play.rules.gameState.PlayerData.ChallengesTodayCount);
			Assert.Equal("p4", Env.play.rules.gameState.ActiveDuelData.opponentId);

			// At 3 used, the next clan refresh shows the timer instead of the count, and a tap
			// opens the refill dialog.
			Env.play.rules.gameState.PlayerData.ChallengesTodayCount = 3;
			GameMessenger.Get<MessageClanChanged>().Send();
			Assert.True(dialog.ChallengesTimer.gameObject.activeSelf && !dialog.ChallengeCountsObject.activeSelf);
			DialogTests.Tap(dialog, "ChallengeButton");
			Assert.NotNull(Object.FindObjectOfType<RefillChallengesDialog>());

			// While a war goes on a join request is refused with a warning.
			Env.clan.warRules.warEndTime = Env.serverTime.UtcNow.AddDays(1);
			var request = new ClanJoinRequest { playerInfo = new PlayerInfo { playerId = "p5" } };
			var join = Opened(PlayerProfileDialog.Create(request, null));
			DialogTests.Tap(join, "AcceptButton");
			Assert.Equal("Not while the clan war goes on.", Object.FindObjectsOfType<StandardDialog>().Last().Message.label.text);
			// The refused request leaves the dialog open.
			Assert.False(join == null);
		}

		[Fact]
		public void PlayerProfile_BotsShowTheirOwnStats()
		{
			// The first walled-garden bot in the reference data fills the dialog with its own
			// name, level and power, and offers no challenge.
			var bot = Env.play.reference.GetAll<PVPWalledGardenBotRef>().First();
			var dialog = Opened(PlayerProfileDialog.CreateWalledGardenBotProfile(bot));
			Assert.Equal(Env.play.GetPVPWalledGardenBotName(bot), dialog.PlayerName.nonLocalizedText);
			Assert.Equal(bot.level.ToString(), dialog.PlayerLevelValue.nonLocalizedText);
			// The initial weapons, and the tutorial's M4.
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01", "weapon_assault_m4" }, dialog.WeaponsPanel.GetComponentsInChildren<BaseWeaponPlate>().Select(p => p.name));
			Assert.Equal(UIUtil.ToShortString(bot.power), dialog.BasePowerLabel.nonLocalizedText);
			Assert.False(dialog.ChallengeButton.activeSelf);

			var hidden = Opened(PlayerProfileDialog.CreateStaticBotProfile(Env.play.reference.GetAll<StaticBotRef>().First()));
			// A static bot hides its level as *** and shows the not-available panels.
			Assert.Equal("***", hidden.PlayerLevelValue.nonLocalizedText);
			Assert.True(hidden.InfoNotAvailableGO.activeSelf && hidden.BaseInfoNotAvailable.activeSelf && hidden.DroneInfoNotAvailable.activeSelf);
		}
	
		[Fact]
		public void StoreRobot_ShowsPowerAndPartsAndEvolvesWithTheUpgradeButton()
		{
			var robo = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreScreenContentRobo").GetComponent<StoreScreenContentRobo>();
			int refreshes = 0;
			// The panel is tested alone, outside any store screen; refreshes counts the calls of
			// its refresh callback.
			robo.Init(Env.play.reference.Get<StoreItemRef>("store_robot_guardian"), StoreScreenContentAbstract.Status.Default, () => refreshes++, null);
			Assert.Equal("Guardian", robo.itemName.nonLocalizedText);
			// Guardian starts at power 100 of a possible 300.
			Assert.Equal(new[] { "100", "300" }, new[] { robo.itemPower.nonLocalizedText, robo.itemMaxPower.nonLocalizedText });
			Assert.Equal("Shields you from the first hit of every wave.", robo.abilityDescription.nonLocalizedText);
			// Not held: locked, with the redirect to find parts.
			var craft = robo.craftPartsRoot.GetComponentInChildren<CraftProgressPlate>(true);
			var buy = robo.buyButtonsRoot.GetComponentInChildren<TwoPricePlate>(true);
			Assert.True(robo.lockedBlock.activeSelf && robo.redirectButton.activeSelf);
			Assert.False(robo.powerBlock.activeSelf || craft.gameObject.activeSelf || buy.gameObject.activeSelf);
			Assert.Equal("Find more parts in missions", robo.redirectLabel.nonLocalizedText);

			// The same three adds go to both the local rules and the server's rules, so both sides
			// agree before the buy.
			foreach (var rules in new[] { Env.play.rules, Env.cgs.rules })
				for (int i = 0; i < 3; i++)
					rules.AddStoreItem(Env.play.reference.Get<StoreItemRef>("store_robot_guardian"), false, true, EventSource.Store, null);
			var inventory = Env.play.rules.gameState.Inventory;
			robo.Refresh();
			Assert.True(buy.gameObject.activeSelf && craft.gameObject.activeSelf && robo.powerBlock.activeSelf);
			Assert.False(robo.redirectButton.activeSelf || robo.lockedBlock.activeSelf);
			// Evolving costs 500 nanocrystals as the main price and 20 as the second price, and
			// needs 2 of 2 parts.
			Assert.Equal(new[] { "500", "20", "2/2" }, new[] { buy.MainPrice.nonLocalizedText, buy.SecondaryPrice.nonLocalizedText, craft.Count.nonLocalizedText });

			// Too few nanocrystals, which hard currency cannot make up: nothing happens.
			DialogTests.Tap(buy, "MainButton");
			Assert.Equal(0, inventory.GetRobotLevel("robot_guardian"));
			// Both states get 700 nanocrystals; the evolution takes 500, leaving the 200 asserted
			// below.
			Env.play.rules.gameState.currencies["nanocrystals"] = Env.cgs.rules.gameState.currencies["nanocrystals"] = 700;
			DialogTests.Tap(buy, "MainButton");
			// The local level changes at once, but the server's copy is waited for before the
			// currencies are checked.
			RunUntil(() => refreshes > 0);
			Assert.Equal(1, inventory.GetRobotLevel("robot_guardian"));
			RunUntil(() => Env.cgs.rules.gameState.Inventory.GetRobotLevel("robot_guardian") == 1);
			Assert.Equal(200, Env.play.rules.gameState.currencies["nanocrystals"]);
			Assert.Equal("150", robo.itemPower.nonLocalizedText);
			// Level 1 raises the power to 150 and the parts to 2 of 4, not enough for another
			// evolution, so the redirect returns in place of the buy button.
			Assert.Equal("2/4", craft.Count.nonLocalizedText);
			Assert.True(robo.redirectButton.activeSelf && !buy.gameObject.activeSelf);
			DialogTests.Tap(robo, "redirectButton");
			Assert.IsType<PVECampaignScreen>(ScreensManager.Instance.GetCurrentScreen());

			// Setting the robots entry to 3 puts the panel in its max-level view, where none of
			// the buy, craft or redirect controls show.
			inventory.robots["robot_guardian"] = 3;
			robo.Refresh();
			Assert.True(robo.maxLevelReachedBlock.activeSelf);
			Assert.False(robo.redirectButton.activeSelf || buy.gameObject.activeSelf || craft.gameObject.activeSelf);
			Assert.Equal("You have 2 robots", robo.youHaveNRobotsMsg.nonLocalizedText);
		}
	
		[Fact]
		public void StoreBuyButton_AfterATapWithTooLittleOpenedTheBankOrOfflineTheNetworkError_BuysOnceThePlayerHasTheMoney()
		{
			var skin = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreScreenContentSkin").GetComponent<StoreScreenContentSkin>();
			skin.Init(Env.play.reference.Get<StoreItemRef>("store_skin_agent_stealth"), StoreScreenContentAbstract.Status.Default, () => { }, null);
			skin.Activate();
			// Both local and server currencies are zeroed so the first tap falls short and opens
			// the bank.
			var states = new[] { Env.play.rules.gameState, Env.cgs.state };
			foreach (var state in states)
				state.currencies["sc"] = state.currencies["hc"] = 0;
			var button = skin.GetComponentsInChildren<StoreBuyButton>()[0].gameObject;
			UICamera.Notify(button, "OnClick", null);
			DialogTests.Tap(Object.FindObjectOfType<BankDialog>(), "CloseButton");
			// Without a network the tap shows the network watchdog's error dialog; the finally
			// restores reachability even if the tap throws.
			Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				UICamera.Notify(button, "OnClick", null);
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			DialogTests.Tap(Env.networkWatchdog.dialog.OkGroup.transform, "ButtonOK");
			foreach (var state in states)
				state.currencies["sc"] = 1500;
			UICamera.Notify(button, "OnClick", null);
			RunUntil(() => Env.cgs.state.Inventory.HasBodySkin("skin_agent_stealth"));
			Assert.All(states, state => Assert.Equal(0, state.currencies["sc"]));
			Assert.True(Env.play.rules.gameState.Inventory.HasBodySkin("skin_agent_stealth"));
		}

		[Fact]
		public void StoreSkin_BuysEquipsLocksCraftsAndUnloadsTheLeftSkinsPack()
		{
			var skin = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreScreenContentSkin").GetComponent<StoreScreenContentSkin>();
			int refreshes = 0;
			// Re-initialises the same panel with another store item and activates it.
			System.Action<string> show = id =>
			{
				skin.Init(Env.play.reference.Get<StoreItemRef>(id), StoreScreenContentAbstract.Status.Default, () => refreshes++, null);
				skin.Activate();
			};
			var inventory = Env.play.rules.gameState.Inventory;
			show("store_skin_agent_stealth");
			Assert.Equal("Moves unseen.", skin.DescriptionLabel.nonLocalizedText);
			var buttons = skin.GetComponentsInChildren<StoreBuyButton>();
			// The first price button sits at the top position and the second at the bottom, with
			// the Or label between them; the second price reads 15.
			Assert.Same(skin.TopButtonPosition, buttons[0].transform.parent);
			Assert.Same(skin.BottomButtonPosition, buttons[1].transform.parent);
			Assert.Equal("15", buttons[1].PriceLabel.nonLocalizedText);
			Assert.True(skin.OrLabel.gameObject.activeSelf);
			Assert.False(skin.EquipButton.activeSelf || skin.EquippedPlate.activeSelf || skin.CraftButton.activeSelf || skin.LockedPlate.activeSelf);

			// Bought with its first price, and worn at once.
			var stealth = Env.play.reference.Get<StoreItemRef>("store_skin_agent_stealth");
			Assert.True(Env.store.IsItemAvailable(stealth));
			// Buying at 1500 from the starting 2000 soft currency leaves 500; the skin is equipped
			// at once locally and later on the server, and the item leaves the store.
			UICamera.Notify(buttons[0].gameObject, "OnClick", null);
			Assert.Equal("skin_agent_stealth", inventory.GetEquippedBodySkin());
			RunUntil(() => Env.cgs.rules.gameState.Inventory.GetEquippedBodySkin() == "skin_agent_stealth");
			Assert.False(Env.store.IsItemAvailable(stealth));
			Assert.Equal(500, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.True(skin.EquippedPlate.activeSelf && !skin.OrLabel.gameObject.activeSelf && refreshes == 1);
			// Destroy takes effect only at the end of the frame, hence the frame run before
			// checking that the buy buttons are gone.
			Engine.RunFrame();
			Assert.Empty(skin.GetComponentsInChildren<StoreBuyButton>());

			show("store_skin_agent_default");
			DialogTests.Tap(skin, "EquipButton");
			Assert.Equal("skin_agent_default", inventory.GetEquippedBodySkin());

			show("store_skin_agent_elite");
			// The elite skin is locked by level for a new player and offers no buy button.
			Assert.True(skin.LockedPlate.activeSelf);
			Assert.Equal("Unlocks at level 10", skin.LockedLabel.nonLocalizedText);
			Assert.Empty(skin.GetComponentsInChildren<StoreBuyButton>());

			// Leaving a skin that is not worn unloads its pack.
			show("store_skin_agent_ninja");
			Assert.DoesNotContain("pack_skin_agent_elite", Env.dlc.dlc.LoadedPacks.Select(p => (string)p));
			// With too few parts the craft button shows but is disabled.
			Assert.True(skin.CraftButton.activeSelf && !skin.CraftButton.GetComponent<UIButton>().isEnabled);
			Assert.Equal("Not enough parts to craft yet", skin.InfoLabel.nonLocalizedText);
			// Three ninja parts are enough to craft, and crafting consumes all of them.
			inventory.AddCount("part_skin_ninja", 3);
			skin.Refresh();
			Assert.Equal("All parts gathered. Craft now!", skin.InfoLabel.nonLocalizedText);
			DialogTests.Tap(skin, "CraftButton");
			Assert.True(inventory.HasBodySkin("skin_agent_ninja"));
			Assert.Equal(0, inventory.GetCount("part_skin_ninja"));
			RunUntil(() => Env.cgs.rules.gameState.Inventory.HasBodySkin("skin_agent_ninja"));
			// After crafting, the current store screen has the crafted item selected.
			var store = (StoreScreen)ScreensManager.Instance.GetCurrentScreen();
			Assert.Equal("store_skin_agent_ninja", (string)store.selectedItem.id);
		}
	}
}
