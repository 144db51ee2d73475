/*
 * Checks game-wide services that run beside play: auto restart, the network watchdog, the rate
 * prompt, video-ad helpers, the evolved weapon parameter cache, the resource manager and deep
 * linking. Each test boots the game, changes shared Env state such as server time, reachability,
 * flags or mail, then steps frames so the services can react. Restart checks hold the Boot found
 * before. A soft restart destroys it, so Unity's overloaded null comparison turns true, and a new
 * Boot must appear. Tests that change static state, such as
 * GameplayController.ObjectiveController, reachability or the backend connection, restore it in
 * finally blocks so later tests start clean.
 */
using System;
using System.Linq;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Game.Tests
{
	public class ServicesMoreTests : EngineTest
	{
		private void Start()
		{
			// The game counts as started only once the GameStarted flag is set, not when BootGame
			// returns.
			BootGame();
			RunUntil(() => Env.flags.Has(EnvFlags.GameStarted));
		}

		private static void Restarted(Boot before)
		{
			// before == null uses Unity's equality, which is true once the object is destroyed
			// even though the reference is still held; the wait needs both the old Boot gone and
			// the new game started.
			RunUntil(() => before == null && Env.flags.Has(EnvFlags.GameStarted));
			Assert.True(before == null);
			Assert.False(Env.shouldSoftRestart);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<Boot>());
		}

		private static void InactiveFor(double seconds)
		{
			// Both the last request time and the last heartbeat are moved back by the same amount,
			// so any inactivity measure based on either one agrees.
			var then = Env.serverTime.UtcNow.AddSeconds(-seconds);
			Env.play.rules.gameState.lastRequestTime = then;
			Env.telbeto.lastHeartBeatTime = then;
		}

		[Fact]
		public void AutoRestarter_RestartsAfterTooLongInactiveInTheMenuOnResume()
		{
			Start();
			// 500 seconds of inactivity in the menu is not enough for a restart on resume, while
			// 700 below is, so the menu limit lies between them.
			InactiveFor(500);
			Engine.Pause(true);
			Engine.Pause(false);
			Assert.False(Env.shouldSoftRestart);
			Assert.Equal(1, Env.playhaven.gameLaunches);

			var boot = UnityEngine.Object.FindObjectOfType<Boot>();
			InactiveFor(700);
			// A single Pause(false) counts as a resume for the check.
			Engine.Pause(false);
			Assert.True(Env.shouldSoftRestart);
			Restarted(boot);
		}

		[Fact]
		public void AutoRestarter_InGameplayWaitsLongerAndChecksWhenTheBackendReconnects()
		{
			Start();
			try
			{
				// A non-null objective controller makes the services treat the game as in
				// gameplay, where 700 seconds does not trigger a restart.
				GameplayController.ObjectiveController = new ObjectiveController { Objective = new Objective() };
				InactiveFor(700);
				Engine.Pause(false);
				Assert.False(Env.shouldSoftRestart);

				// A disconnect followed by a reconnect a frame later triggers the check; with 2000
				// seconds of inactivity a restart follows within one frame.
				Env.telbeto.SetConnected(false);
				Engine.RunFrame();
				Env.telbeto.SetConnected(true);
				InactiveFor(2000);
				var boot = UnityEngine.Object.FindObjectOfType<Boot>();
				Engine.RunFrame();
				Assert.True(Env.shouldSoftRestart);
				// Cleared before waiting; the finally block clears it again in case an assertion
				// fails first.
				GameplayController.ObjectiveController = null;
				Restarted(boot);
			}
			finally
			{
				GameplayController.ObjectiveController = null;
				Env.telbeto.SetConnected(true);
			}
		}

		[Fact]
		public void AutoRestarter_OfflineInTheMenuEndsInTheNetworkErrorDialogWhoseButtonRestarts()
		{
			Start();
			try
			{
				Application.internetReachability = NetworkReachability.NotReachable;
				// With 590 offline frames no dialog shows; 20 online frames reset the count.
				// Another 590 still show none, but 15 more do, so the limit is over 590 and at
				// most 605 frames of steady disconnection.
				Engine.RunFrames(590);
				Assert.Null(Env.networkWatchdog.dialog);
				// Back online on the way cancels the countdown.
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				Engine.RunFrames(20);
				Application.internetReachability = NetworkReachability.NotReachable;
				Engine.RunFrames(590);
				Assert.Null(Env.networkWatchdog.dialog);
				Engine.RunFrames(15);
				var dialog = Env.networkWatchdog.dialog;
				Assert.Equal("Cannot Connect to Server", dialog.Title.label.text);
				Assert.EndsWith("Error: unknown", dialog.Message.label.text);
				Assert.Equal("Restart", DialogTests.Text(dialog.OkGroup.transform, "ButtonOK/Label"));
				// Only the watchdog's own dialog may be open.
				Assert.Single(UnityEngine.Object.FindObjectsOfType<StandardDialog>());

				var boot = UnityEngine.Object.FindObjectOfType<Boot>();
				UICamera.Notify(dialog.OkGroup.transform.Find("ButtonOK").gameObject, "OnClick", null);
				// The OK button asks for a soft restart at once; reachability is restored before
				// waiting so the new boot does not start offline.
				Assert.True(Env.shouldSoftRestart);
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				Restarted(boot);
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		[Fact]
		public void RateMe_ShowsItsDialogOnceOnlyAfterATriggerMissionCompleted()
		{
			BootGameWithAllScenes();
			RunUntil(() => ScreensManager.Instance != null);
			var state = Env.play.rules.gameState;
			state.LastPlayedMissionID = "mission_harbor_arrival";
			// harbor_arrival does not trigger the prompt, whether or not the last mission counts
			// as completed.
			Env.rateMe.TryToShow();
			Env.staticData.LastMissionCompleted = true;
			Env.rateMe.TryToShow();
			Assert.Null(UnityEngine.Object.FindObjectOfType<RateMeDialog>());

			state.LastPlayedMissionID = "mission_harbor_docks";
			// A player who already rated or refused is never asked, even after a trigger mission.
			state.RatedOrDenied = true;
			Env.rateMe.TryToShow();
			Assert.Null(UnityEngine.Object.FindObjectOfType<RateMeDialog>());

			state.RatedOrDenied = false;
			Env.rateMe.TryToShow();
			var dialog = UnityEngine.Object.FindObjectOfType<RateMeDialog>();
			Assert.True(Env.staticData.RateMeShowed);
			long hc = Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc");
			// Rating closes the dialog, marks the player as rated and adds 10 hard currency.
			DialogTests.Tap(dialog, "ButtonRate");
			Assert.True(dialog == null && state.RatedOrDenied);
			Assert.Equal(hc + 10, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc"));

			// A later run's state, from the server, holds the rating and its prize.
			var boot = UnityEngine.Object.FindObjectOfType<Boot>();
			// After a full restart the state is loaded again; the rating and the 10 hard currency
			// must have been kept.
			Env.Restart();
			Restarted(boot);
			Assert.True(Env.play.rules.gameState.RatedOrDenied);
			Assert.Equal(hc + 10, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			// Shown once, also in a later run.
			Assert.True(Env.staticData.RateMeShowed && Env.staticData.LastMissionCompleted);
			// With the rating flag cleared and a trigger mission set, RateMeShowed still keeps the
			// dialog from showing.
			Env.play.rules.gameState.RatedOrDenied = false;
			Env.play.rules.gameState.LastPlayedMissionID = "mission_harbor_docks";
			Env.rateMe.TryToShow();
			Assert.Null(UnityEngine.Object.FindObjectOfType<RateMeDialog>());
		}

		[Fact]
		public void VideoAds_TheTrackingPromptStoresTheDayOnlyWithoutGrace()
		{
			Start();
			// Right after start neither the tracking prompt nor videos are available.
			Assert.False(Env.videoAds.CanAskForTurnOffLat(false));
			Assert.False(Env.videoAds.IsVideosAvailable());

			// The call without arguments shows the dialog but stores no day.
			Env.videoAds.PleaseTurnOffLat();
			Assert.False(PlayerPrefs.HasKey("last_lat_asking"));
			var dialog = UnityEngine.Object.FindObjectOfType<StandardDialog>();
			Assert.Equal("Limit Ad Tracking", dialog.Title.label.text);
			DialogTests.Tap(dialog.OkGroup.transform, "ButtonOK");
			Assert.True(dialog == null);

			Env.videoAds.PleaseTurnOffLat(false);
			// Ticks divided by TicksPerDay counts whole days since DateTime's zero point, so any
			// time within the same UTC day stores the same number.
			Assert.Equal((int)(Env.serverTime.UtcNow.Ticks / TimeSpan.TicksPerDay), PlayerPrefs.GetInt("last_lat_asking"));
		}

		[Fact]
		public void VideoAds_CurrencyCheckGivesThePartnersCurrencyAndOfferMailButNotInGameplay()
		{
			Start();
			DialogTests.LoadMenu();
			var rules = Env.play.rules;
			long hc = rules.GetCurrencyRules().GetCurrencyAmount("hc");
			int energy = rules.gameState.Inventory.GetCount("energy_refill_small");
			// Three messages: Currency credits its 3 hard currency through a dialog, CVAOffer adds
			// one energy refill at once and opens the offer dialog, and News credits none of its
			// 50.
			Env.cgs.mail.Add(new MailMessage { subject = "Currency", product = "hc", quantity = 3 });
			Env.cgs.mail.Add(new MailMessage { subject = "CVAOffer", product = "cva_offer_energy", quantity = 1 });
			Env.cgs.mail.Add(new MailMessage { subject = "News", product = "hc", quantity = 50 });
			Env.videoAds.CheckCurrency();
			RunUntil(() => UnityEngine.Object.FindObjectOfType<HardCurrencyDialog>() != null);

			Assert.Equal(energy + 1, rules.gameState.Inventory.GetCount("energy_refill_small"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<CVAOfferDialog>());
			var currency = UnityEngine.Object.FindObjectOfType<HardCurrencyDialog>();
			Assert.Equal("3", currency.Amount.label.text);
			currency.OnClaimTapped();
			Assert.Equal(hc + 3, rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			// Claiming empties the mailbox, the News message included.
			Assert.Empty(Env.cgs.mail);

			// In gameplay, with the menu's screens there, mail is ignored.
			Env.flags.Set(EnvFlags.GameplayRunning);
			GameMessenger.Get<MessageMailReceived>().Send(new[] { new MailMessage { subject = "CVAOffer", product = "cva_offer_energy", quantity = 1 } });
			Assert.Equal(energy + 1, rules.gameState.Inventory.GetCount("energy_refill_small"));
			Env.flags.Reset(EnvFlags.GameplayRunning);
			GameMessenger.Get<MessageMailReceived>().Send(new[] { new MailMessage { subject = "CVAOffer", product = "cva_offer_energy", quantity = 1 } });
			Assert.Equal(energy + 2, rules.gameState.Inventory.GetCount("energy_refill_small"));
		}

		[Fact]
		public void EvolvedWeaponParameters_ComeFromTheHighestTierEvolvedWeaponOfTheType()
		{
			Start();
			var reference = Env.play.reference;
			var rules = Env.play.rules;
			var ak = reference.Get<PlayerWeaponRef>("weapon_assault_ak");
			var gold = reference.Get<PlayerWeaponRef>("weapon_assault_gold");
			rules.gameState.Inventory.items.AddRange(new[] { "weapon_assault_ak", "weapon_assault_gold" });
			var cache = Env.evolvedWeaponParametersCache;
			double value;
			// No evolved weapon of the type: the values stay empty.
			Assert.False(cache.GetQuaziEvolutedParameter(ak, UpgradeType.weapon_parameter_robot_shield_damage, out value));

			rules.AssignWeaponUpgrade("weapon_assault_ak", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			// Gold is not evolved itself but takes 4 from the AK, the evolved weapon of its type.
			Assert.True(cache.GetQuaziEvolutedParameter(gold, UpgradeType.weapon_parameter_robot_shield_damage, out value));
			Assert.Equal(4, value);

			// An evolution bought marks the type for recalculation.
			rules.AssignWeaponUpgrade("weapon_assault_gold", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			// The purchase message is what marks the type for recalculation; assigning the upgrade
			// alone does not send it.
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(gold, reference.Get<WeaponUpgradeRef>("upgrade_m4_evolution_2"));
			// The first lookup after the refresh, for the lower tier, gives that weapon's own value.
			Assert.True(cache.GetQuaziEvolutedParameter(ak, UpgradeType.weapon_parameter_robot_shield_damage, out value));
			Assert.Equal(4, value);
			Assert.True(cache.GetQuaziEvolutedParameter(gold, UpgradeType.weapon_parameter_robot_shield_damage, out value));
			Assert.Equal(9, value);
			// The evolution tier parameter itself is never given.
			Assert.False(cache.GetQuaziEvolutedParameter(gold, UpgradeType.weapon_parameter_evolution_tier, out value));
		}

		[Fact]
		public void Resources_QualitySettingsOutliveScenesAndTheMenuAtlasGoesForGameplay()
		{
			Start();
			var quality = Env.qualitySettings.Quality;
			DialogTests.LoadMenu();
			// The quality object taken before the menu loaded is still alive afterwards.
			Assert.False(quality == null);

			var atlas = Resources.Load("Atlases/AtlasMenu/AtlasMenu", typeof(Texture2D));
			// An element created and removed must read as destroyed once UnloadForGameplay has
			// run.
			var cached = UIElement.Create<UIElement>("GUI/Element");
			cached.Remove();
			quality.currentQuality.cleanOnLevelLoad = true;
			bool done = false;
			Env.coroutineStarter.StartCoroutine(Routine(Env.resourcesManager.UnloadForGameplay(), () => done = true));
			RunUntil(() => done);
			Assert.True(cached == null);
			var reloaded = Resources.Load("Atlases/AtlasMenu/AtlasMenu", typeof(Texture2D));
			// A new atlas object shows the old one was unloaded and loaded again.
			Assert.NotSame(atlas, reloaded);

			done = false;
			Env.coroutineStarter.StartCoroutine(Routine(Env.resourcesManager.PrepareForMenu(), () => done = true));
			RunUntil(() => done);
			// PrepareForMenu keeps the atlas that is already loaded.
			Assert.Same(reloaded, Resources.Load("Atlases/AtlasMenu/AtlasMenu", typeof(Texture2D)));
		}

		/// <summary>
		/// Sets the link and runs four frames. The URL must be consumed even when the link is
		/// dropped, and the cast throws if another screen type is current.
		/// </summary>
		private static T Link<T>(string url) where T : MonoBehaviour
		{
			Env.deepLinkURL = url;
			Engine.RunFrames(4);
			Assert.Equal(string.Empty, Env.deepLinkURL);
			return (T)ScreensManager.Instance.GetCurrentScreen();
		}

		[Fact]
		public void DeepLinking_EachRouteOpensItsScreenWithItsSelection()
		{
			Start();
			// The tutorial is shut down first because links in the tutorial are dropped.
			Env.ShutdownTutorial();
			DialogTests.LoadMenu();
			var store = Link<StoreScreen>("ck3://open?screen=weapon&select=store_weapon_assault_m4");
			Assert.Equal("category_assault_rifles", StoreScreen.displaySettings.categoryId);
			Assert.Equal("weapon_assault_m4", store.selectedItem.Get_item_id());
			Assert.Equal("DEEP_LINK weapon store_weapon_assault_m4", Env.gameAnalytics.events.Last());

			// Links with an x? prefix work too, so only the query pairs matter.
			Assert.Equal("chapter_02", Link<PVECampaignScreen>("x?screen=campaign&select=chapter_02").selectedChapter.id);
			store = Link<StoreScreen>("x?screen=pack&select=store_hc_pack_small");
			Assert.Equal("store_hc_pack_small", (string)store.selectedItem.id);
			Assert.Equal("category_consumables", StoreScreen.displaySettings.categoryId);
			// A hidden or unknown box or pack opens the deals.
			store = Link<StoreScreen>("x?screen=pack&select=store_energy_refill_promo");
			Assert.Null(store.selectedItem);
			Assert.Equal("deals", StoreScreen.displaySettings.categoryId);
			Link<StoreScreen>("x?screen=category&select=category_weapon_upgrades");
			Assert.Equal("category_weapon_upgrades", StoreScreen.displaySettings.categoryId);
			Link<StoreScreen>("x?screen=mbox&select=nothing");
			Assert.Equal("deals", StoreScreen.displaySettings.categoryId);
			Link<StoreScreen>("x?screen=categorycraft&select=category_consumables");
			Assert.Equal(StoreScreenContentAbstract.Status.Craft, StoreScreen.displaySettings.status);
			var pvp = Link<PVPLandingScreen>("x?screen=pvp");
			// A second link to the current screen keeps the same screen instance.
			Assert.Same(pvp, Link<PVPLandingScreen>("x?screen=pvp"));
			// A weapon link to something else, or an unknown screen, changes nothing.
			Assert.Same(pvp, Link<PVPLandingScreen>("x?screen=weapon&select=store_hc_pack_small"));
			Assert.Same(pvp, Link<PVPLandingScreen>("x?screen=shop&select=a"));
			// Even an ignored link is logged with its screen and select values.
			Assert.Equal("DEEP_LINK shop a", Env.gameAnalytics.events.Last());

			Env.isOfferWallOpened = false;
			Link<PVPLandingScreen>("x?screen=offerwall");
			Assert.True(Env.isOfferWallOpened);
			Assert.Equal("LaunchFreeCredits", AAds_Wrapper.requests.Last());
			Link<PVPLandingScreen>("x?screen=bank");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<BankDialog>());
		}

		[Fact]
		public void DeepLinking_ALinkInTheTutorialInGameplayOrWhileScreensAreLockedIsDropped()
		{
			Start();
			DialogTests.LoadMenu();
			// Still in the tutorial, the link is consumed but no screen opens.
			Assert.Null(Link<MonoBehaviour>("x?screen=pvp"));
			Env.ShutdownTutorial();
			try
			{
				GameplayController.ObjectiveController = new ObjectiveController { Objective = new Objective() };
				Assert.Null(Link<MonoBehaviour>("x?screen=pvp"));
				GameplayController.ObjectiveController = null;
				ScreensManager.Instance.IsSwitchEnabled = false;
				Assert.Null(Link<MonoBehaviour>("x?screen=pvp"));
				ScreensManager.Instance.IsSwitchEnabled = true;
				Assert.NotNull(Link<PVPLandingScreen>("x?screen=pvp"));
			}
			finally
			{
				GameplayController.ObjectiveController = null;
			}
		}

		[Fact]
		public void DeepLinking_UrlParsersReadTheQueryPairs()
		{
			string screen, select;
			// Later pairs override earlier ones, so screen becomes pvp. In select=x=y only the
			// part after the first '=' is kept, and "junk" without '=' is skipped.
			Assert.True(DeepLinking.GetLinkFromUrl("a://b?screen=bank&select=x=y&junk&screen=pvp", out screen, out select));
			Assert.Equal("pvp", screen);
			Assert.Equal("x", select);
			// False without a select value, though screen is still filled in.
			Assert.False(DeepLinking.GetLinkFromUrl("a://b?screen=bank", out screen, out select));
			Assert.Equal("bank", screen);
			Assert.Null(select);
			Assert.Empty(DeepLinking.GetRequestParametersFromULR("a://b"));
		}

		private static System.Collections.IEnumerator Routine(System.Collections.IEnumerator inner, Action onDone)
		{
			// Yielding the inner enumerator runs it to the end as a nested coroutine, so onDone
			// fires only after it has finished; the tests wait on the flag it sets.
			yield return inner;
			onDone();
		}
	}
}
