using System;
using Services;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;

/// <summary>
/// The static locator of the game's services; the boot component creates them.
/// </summary>
public static partial class Env
{
	public static EnvFlagSet flags = new EnvFlagSet();
	public static GameProperties props;

	/// <summary>
	/// Raised when the reference data has been assigned.
	/// </summary>
	public static Action referenceAssigned;

	public static Services.RealTime realTime;
	public static PlayTime playTime;
	public static CoroutineStarter coroutineStarter;
	public static CoroutineCallbackPump callbackPump;
	public static Play play;
	public static GameServerClient cgs;
	public static zenmetor.Telbeto.Telbeto telbeto;
	public static DLCService dlc;
	public static ResourcesManager resourcesManager;
	public static Crittercism crittercism;
	public static UpsightClient upsight;
	public static Player player;
	public static Zenmetor.Facebook.FacebookClient fb;
	public static Zenmetor.PlayHavenInterface.PlayHaven playhaven;
	public static EliteModeTutorial eliteModeTutorial;
	public static DoMobVideo doMobVideo;
	public static GameAnalytics gameAnalytics;
	public static QualitySettingsService qualitySettings;
	public static ServerTime serverTime;
	public static NetFlow netflow;
	public static Watchdog watchdog;
	public static Clan clan;
	public static RewardEvents rewardEvents;
	public static VideoAds videoAds;
	public static SupplyCollector supplyCollector;
	public static Achievements achievements;
	public static Store store;
	public static Ids ids = new Ids();
	public static Zenmetor.HelpShift.HelpShift helpShift;
	public static IAPs iaps;

	/// <summary>
	/// Set to close the open bank, or to fill it again; the bank clears each once it acts on it.
	/// </summary>
	public static bool closeBank;
	public static bool refreshBank;

	/// <summary>
	/// Set when the player leaves for the offer wall.
	/// </summary>
	public static bool isOfferWallOpened;

	public static bool Online
	{
		get { return Zenmetor.Platform.Networking.connectionStatus == Zenmetor.Platform.Networking.InternetConnectionStatus.Online; }
	}
	public static DeepLinking deepLinking;
	public static RateMe rateMe;
	public static EvolvedWeaponParametersCache evolvedWeaponParametersCache;
	public static NetworkWatchdog networkWatchdog;
	public static StaticData staticData;

	/// <summary>
	/// Asks the start to restart the game (back to scene 0) on its next update.
	/// </summary>
	public static bool shouldSoftRestart;

	/// <summary>
	/// Set while a native view (a video ad) covers the game.
	/// </summary>
	public static bool nativeViewSemaphoreLocked;

	/// <summary>
	/// The link URL waiting for the deep linking service; empty once it has been taken.
	/// </summary>
	public static string deepLinkURL;
	public static System.Collections.Generic.Dictionary<string, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs> androidreceipt = new System.Collections.Generic.Dictionary<string, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs>();

	/// <summary>
	/// The tutorial running; null when none runs.
	/// </summary>
	public static Tutorial tutorial;
	public static ContextualTutorial contextualTutorial;

	/// <summary>
	/// Stops the tutorial once it has no step left.
	/// </summary>
	public static void ShutdownTutorial()
	{
		tutorial.ShutDown();
		tutorial = null;
	}

	/// <summary>
	/// Restarts the game: the start and its services go, and scene 0 loads at the frame's end.
	/// </summary>
	public static void Restart()
	{
		shouldSoftRestart = false;
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Boot>().gameObject);
		UnityEngine.Application.LoadLevel(0);
	}

	/// <summary>
	/// Brings the player's mail and leaderboards up to date, then calls onDone. The server
	/// stand-in keeps neither, so there is nothing to fetch.
	/// </summary>
	public static void SyncMailLeaderboards(Action onDone)
	{
		LangUtils.InvokeEvent(onDone);
	}
}
