/*
 * Runs as a game service that feeds an analytic object and gates ad billboards by milestone. Init
 * subscribes to currency, energy and Facebook login messages and maps each Milestone value to a
 * name read from reference settings. It also gathers the rewarded-video milestone names from
 * offers, adds the store milestone, and records the store and main-menu milestones. The message
 * handlers forward each new value to the analytic object. ShutDown stops any pending action
 * sequences and drops every message subscription.
 */
using System.Collections.Generic;
using Analytics;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using System.Linq;
using Zenmetor.Facebook;
using Zenmetor.Platform;

namespace Services
{
	public class UpsightClient : Service, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageEnergyChanged.ISubscriber, MessageFBLoginStateChanged.ISubscriber
	{
		/// <summary>
		/// Private logger singleton whose name is fixed in its constructor.
		/// </summary>
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.Upsight");
			}
		}

		public enum Milestone
		{
			STORE,
			MOPUB,
			MAIN_MENU,
			LEVEL_UP,
			MISSION_COMPLETE
		}

		private bool _wasInited;

		private List<string> _allRewardedVideoMilestones = new List<string>();

		/// <summary>
		/// Maps each Milestone to a name that Init reads from reference data.
		/// </summary>
		private Dictionary<Milestone, string> _milestoneNames = new Dictionary<Milestone, string>();

		/// <summary>
		/// Keyed by milestone name; ShutDown terminates and clears every sequence stored here.
		/// </summary>
		private Dictionary<string, ActionSequence> _recordMilestoneActions = new Dictionary<string, ActionSequence>();

		private ActionSequence _waitForInit;

		public System.Action milestoneFinishedAction;

		public UpsightAnalytic analytic = new UpsightAnalytic();

		public override void StartUp()
		{
			base.StartUp();
			_wasInited = false;
			if (!RefUtils.GetBoolOrDefault(Env.play.reference, "isUpsightEnabled", true))
			{
				return;
			}
		}

		public override void ShutDown()
		{
			base.ShutDown();
			// The pending init sequence is terminated and then dropped, so a later ShutDown does
			// not touch it again.
			if (_waitForInit != null)
			{
				_waitForInit.TerminateIfRunning();
				_waitForInit = null;
			}
			if (_recordMilestoneActions.Count > 0)
			{
				foreach (KeyValuePair<string, ActionSequence> recordMilestoneAction in _recordMilestoneActions)
				{
					recordMilestoneAction.Value.TerminateIfRunning();
				}
				_recordMilestoneActions.Clear();
			}
			// Runs after the sequences are stopped and removes the subscriptions Init made.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public bool CanPrepareBillboard(Milestone milestone)
		{
			return false;
		}

		public bool CanPrepareBillboard(string milestoneName)
		{
			return false;
		}

		public void PrepareBillboard(Milestone milestone, bool rewarded_video = false, System.Action onShowBillboardAction = null)
		{
		}

		public void PrepareBillboard(string milestoneName, bool rewarded_video, System.Action onShowBillboardAction = null)
		{
		}

		public void RecordMilestone(Milestone milestone)
		{
		}

		public void RecordMilestone(string milestoneName)
		{
		}

		public void UpdatePlayerUserAttributes(GameState gameState)
		{
		}

		public void UpdateClanUserAttributes(ClanState clanState)
		{
		}

		public string GetIdsInfo()
		{
			return string.Empty;
		}

		/// <summary>
		/// True only with an established Env.telbeto connection and a network status that is
		/// neither Offline nor Unknown.
		/// </summary>
		private bool IsAvailableForAction()
		{
			return Env.telbeto.IsConnectionEstablished() && Networking.connectionStatus != Networking.InternetConnectionStatus.Offline && Networking.connectionStatus != Networking.InternetConnectionStatus.Unknown;
		}

		/// <summary>
		/// Dictionary.Add throws if Init runs twice without clearing _milestoneNames. The
		/// rewarded-video list holds every non-empty offer milestone plus the store milestone, and
		/// duplicates are kept.
		/// </summary>
		private void Init()
		{
			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			GameMessenger.Get<MessageFBLoginStateChanged>().Subscribe(this);
			string storeMilestone = RefUtils.GetString(Env.play.reference, "upsight_rv_store_milestone");
			string mopubMilestone = RefUtils.GetString(Env.play.reference, "upsight_mopub_milestone");
			string missionCompleteMilestone = RefUtils.GetString(Env.play.reference, "upsight_mission_complete_milestone");
			string mainMenuMilestone = RefUtils.GetString(Env.play.reference, "upsight_main_menu_milestone");
			string levelUpMilestone = RefUtils.GetString(Env.play.reference, "upsight_level_up_milestone");
			_milestoneNames.Add(Milestone.STORE, storeMilestone);
			_milestoneNames.Add(Milestone.MOPUB, mopubMilestone);
			_milestoneNames.Add(Milestone.LEVEL_UP, levelUpMilestone);
			_milestoneNames.Add(Milestone.MAIN_MENU, mainMenuMilestone);
			_milestoneNames.Add(Milestone.MISSION_COMPLETE, missionCompleteMilestone);
			_allRewardedVideoMilestones = (from of in Env.play.reference.GetAll<CVAOfferRef>()
				where !string.IsNullOrEmpty(of.upsightMilestone)
				select of.upsightMilestone).ToList();
			_allRewardedVideoMilestones.Add(storeMilestone);
			RecordMilestone(Milestone.STORE);
			RecordMilestone(Milestone.MAIN_MENU);
		}

		private void PrepareBillboard(string milestoneName, System.Action onShowBillboardAction = null)
		{
		}

		/// <summary>
		/// Asks Env.playhaven to skip its next game-launch request and cancel the current one, then
		/// prepares the MOPUB billboard.
		/// </summary>
		public void TryToShowMopubInterstitial(System.Action onShowBillboardAction)
		{
			Env.playhaven.SkipNextGameLaunch();
			Env.playhaven.CancelRequest();
			PrepareBillboard(Milestone.MOPUB, false, onShowBillboardAction);
		}

		/// <summary>
		/// When a MOPUB billboard can be prepared, it is shown only if immediateShow is set.
		/// Otherwise the MOPUB milestone is recorded instead.
		/// </summary>
		public void PrefetchMopubInterstitial(bool immediateShow, System.Action onShowBillboardAction)
		{
			if (CanPrepareBillboard(Milestone.MOPUB))
			{
				if (immediateShow)
				{
					TryToShowMopubInterstitial(onShowBillboardAction);
				}
			}
			else
			{
				RecordMilestone(Milestone.MOPUB);
			}
		}

		public void TryToShowInterstitials()
		{
			// Returns early when there is no screens manager, during the drone or support drone
			// tutorials, or during the elite mode tutorial while it cannot show dialogs.
			if (!ScreensManager.Exists() || TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress || (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs))
			{
				return;
			}
			// Each milestone is checked on its own, so one call can prepare several billboards.
			// The store milestone is recorded every time the guard passes.
			if (CanPrepareBillboard(Milestone.MAIN_MENU))
			{
				PrepareBillboard(Milestone.MAIN_MENU);
			}
			if (CanPrepareBillboard(Milestone.MISSION_COMPLETE))
			{
				PrepareBillboard(Milestone.MISSION_COMPLETE);
			}
			if (CanPrepareBillboard(Milestone.LEVEL_UP))
			{
				PrepareBillboard(Milestone.LEVEL_UP);
			}
			RecordMilestone(Milestone.STORE);
		}

		/// <summary>
		/// The three message handlers pass the new values straight to the analytic object.
		/// </summary>
		public void OnCountableAmountChanged(string id, long amount)
		{
			analytic.UpdateCurrencyBalance(id, amount);
		}

		public void OnEnergyChanged(int amount)
		{
			analytic.UpdateEnergyLevel(amount);
		}

		public void OnFBLoginStateChanged(LoginState state)
		{
			analytic.UpdateFacebookLoginState(state);
		}
	}
}
