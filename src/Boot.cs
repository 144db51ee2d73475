using System.Collections.Generic;
using Services;
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;

/// <summary>
/// The root of scene 0: creates Env's services, starts them up and drives them every frame. It
/// is kept across level loads.
/// </summary>
public class Boot : MonoBehaviour
{
	private readonly List<Service> _services = new List<Service>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<UIElementManager>();

		Env.flags = new EnvFlagSet();
		// A restart asked for belongs to the run it was asked in.
		Env.shouldSoftRestart = false;
		Env.props = GameProperties.Load();
		Env.coroutineStarter = new CoroutineStarter();
		Env.callbackPump = new CoroutineCallbackPump(Env.coroutineStarter);
		Env.realTime = Add(new Services.RealTime());
		Env.playTime = Add(new PlayTime());
		Env.crittercism = Add(new Crittercism());
		Env.dlc = Add(new DLCService());
		Env.play = Add(new Play());
		Env.player = new Player();
		Env.fb = new Zenmetor.Facebook.FacebookClient();
		Env.playhaven = new Zenmetor.PlayHavenInterface.PlayHaven();
		Env.doMobVideo = Add(new DoMobVideo());
		Env.gameAnalytics = Add(new GameAnalytics());
		Env.qualitySettings = Add(new QualitySettingsService());
		Env.resourcesManager = Add(new ResourcesManager());
		Env.serverTime = Add(new ServerTime());
		Env.netflow = Add(new NetFlow());
		Env.watchdog = Add(new Watchdog());
		Env.clan = Add(new Clan());
		Env.achievements = Add(new Achievements());
		Env.store = Add(new Store());
		Env.rewardEvents = new RewardEvents();
		Env.supplyCollector = Add(new SupplyCollector());
		Env.contextualTutorial = Add(new ContextualTutorial());
		Env.helpShift = new Zenmetor.HelpShift.HelpShift();
		Add(new DoMobAds());
		Env.rateMe = Add(new RateMe());
		Env.deepLinking = Add(new DeepLinking());
		Env.staticData = new StaticData();
		Env.networkWatchdog = new NetworkWatchdog();
		Env.evolvedWeaponParametersCache = new EvolvedWeaponParametersCache();

		foreach (var service in _services)
			service.StartUp();

		Env.flags.Set(EnvFlags.EnvRunning);
		Debug.Log("Boot: services started");

		LoadReference();
	}

	/// <summary>
	/// Assigns the shipped reference data, then links and refreshes every record.
	/// </summary>
	private void LoadReference()
	{
		EntityValuesSetterData.Init();
		var op = Chaining.Chain(Chaining.Chain(Env.play.AssignReference(TestReferenceLoading.GetConfigData(Application.dataPath + "/Config/Data/XML/CK3/reference.bin.lz4")),
			_ => Env.play.CacheAllReferences()), _ => Env.play.RefreshAllReferences());
		op.finished += () =>
		{
			if (op.exception != null)
				Debug.LogException(op.exception);
			else
			{
				Debug.Log("Boot: reference loaded");
				// Upsight reads the catalogue as it starts up.
				Env.upsight = Add(new UpsightClient());
				Env.upsight.StartUp();
				Env.iaps = Add(new IAPs());
				Env.iaps.StartUp();
				Env.telbeto = zenmetor.Telbeto.Telbeto.Instance;
				// These read the catalogue, and the back end's connection, as they start up.
				Env.videoAds = Add(new VideoAds());
				Env.videoAds.StartUp();
				Add(new AutoRestarter()).StartUp();
				// The server outlives a restart of the client, and keeps its player.
				if (Env.cgs == null)
					Env.cgs = new GameServerClient(Env.play.reference);
				else
					Env.cgs.Reconnect(Env.play.reference);
				Env.cgs.SendCmd_getState(new Cmd_getState.Request.Parameters(), StartSession);
			}
		};
	}

	/// <summary>
	/// The player's state from the server, upgraded to the newest format, becomes the rules'
	/// state; the start's flags are then set in order.
	/// </summary>
	private void StartSession(Cmd_getState.Response response)
	{
		// Crash reports start with the server's environment, under the player's id.
		Env.crittercism.UpdateState(Env.cgs.environment);
		Env.crittercism.SetTelbeToUserId(response.playerId);
		Env.serverTime.Sync(response.serverTime);
		Env.flags.Set(EnvFlags.HasValidServerTime);

		var state = GameStateVersioning.ConvertToNewest(response.gameState, Env.play.reference);
		Env.play.rules = new Zenmetor.ContractKiller3.Game.ClientPlayRules(Env.play.reference, new StoreRules(), state, Env.play);
		Env.play.CacheStoreItems();
		Env.flags.Set(EnvFlags.PlayStateLoaded);
		if (state.TutorialData.InProgress())
		{
			Env.tutorial = new Tutorial();
			Env.tutorial.StartUp();
			Env.tutorial.Continue();
		}
		Env.flags.Set(EnvFlags.GameServicesStarted);
		Env.flags.Set(EnvFlags.SessionStarted);
		Env.flags.Set(EnvFlags.GameStarted);
		Env.deepLinking.StartProcessing();
		Debug.Log("Boot: session started for " + response.playerId);
		LevelLoader.LoadMenu();
	}

	private T Add<T>(T service) where T : Service
	{
		_services.Add(service);
		return service;
	}

	private void Update()
	{
		if (Env.shouldSoftRestart)
		{
			Env.Restart();
			return;
		}

		Zenmetor.Platform.Networking.Poll();

		foreach (var service in _services)
			service.Update();
		// The tutorial runs apart from the services: it shuts itself down when it has no step left.
		if (Env.tutorial != null)
			Env.tutorial.Update();

		// A link taken is acted on once the menu's screens are there.
		if (Env.deepLinking.HaveLink && ScreensManager.Exists())
			Env.deepLinking.ProcessLink();

		// Asks for the play time to be saved; PlayTime honours it once enough play has built up.
		Env.playTime.GetTotalTimeInGame(true);
	}

	private void OnGUI()
	{
		foreach (var service in _services)
			service.DrawUnityGUI();
	}

	private void OnApplicationPause(bool pause)
	{
		foreach (var service in _services)
			service.OnApplicationPause(pause);
	}

	private void OnDestroy()
	{
		// The records' caches, some of them static, go with the catalogue.
		Env.play.ResetReference();
		if (Env.tutorial != null)
			Env.ShutdownTutorial();
		for (int i = _services.Count - 1; i >= 0; i--)
			_services[i].ShutDown();

		Env.flags.Reset(EnvFlags.EnvRunning);
	}
}
