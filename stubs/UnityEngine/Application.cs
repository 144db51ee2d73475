// Part of the Unity engine stand-in: simulated time, application facts and level loading, and the log.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float smoothDeltaTime => deltaTime;
		public static float fixedTime => time;

		internal static void Advance(float frame)
		{
			realtimeSinceStartup += frame;
			unscaledTime += frame;
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			frameCount++;
		}

		internal static void Clear()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			(frameCount, timeScale, fixedDeltaTime) = (0, 1f, 0.02f);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public enum NetworkReachability
	{
		NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
	}

	public enum LogType
	{
		Error, Assert, Warning, Log, Exception
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application
	{
		static string persistentPath;
		static string cachePath;

		public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string persistentDataPath { get { return Folder(ref persistentPath, "persistent"); } set { persistentPath = value; } }
		public static string temporaryCachePath { get { return Folder(ref cachePath, "cache"); } set { cachePath = value; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static string version { get; set; } = "1.0.0";
		public static string bundleIdentifier { get; set; } = "com.standin.game";
		public static string unityVersion => "5.6.7f1";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static int levelCount => Engine.SceneCount;
		public static bool isLoadingLevel => Engine.LoadPending;
		public static event LogCallback logMessageReceived;

		static string Folder(ref string path, string leaf)
		{
			path = path ?? Path.Combine(Path.GetTempPath(), "unity-standin", leaf);
			Directory.CreateDirectory(path);
			return path;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
		public static void Quit() => Engine.quitRequested = true;
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void LoadLevel(int index) => Engine.RequestLoad(index, false, null);
		public static void LoadLevel(string name) => Engine.RequestLoad(Engine.SceneIndex(name), false, null);
		public static void LoadLevelAdditive(int index) => Engine.RequestLoad(index, true, null);
		public static void LoadLevelAdditive(string name) => Engine.RequestLoad(Engine.SceneIndex(name), true, null);
		public static AsyncOperation LoadLevelAsync(string name) => LoadLevelAsync(Engine.SceneIndex(name));

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(index, false, op);
			return op;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;

		// One line on the console, then the log event (a handler's exception is not logged again, to avoid loops).
		static void Write(LogType type, string label, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine("[" + label + "] " + text);
			try
			{
				Application.RaiseLog(text, stackTrace ?? "", type);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("[Exception] in a log handler: " + e.GetType().FullName + ": " + e.Message);
			}
		}

		public static void Log(object message) => Write(LogType.Log, "Log", message, null);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(LogType.Warning, "Warning", message, null);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, "Error", message, null);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception exception) => Write(LogType.Exception, "Exception", exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition) => Assert(condition, "Assertion failed");

		public static void Assert(bool condition, object message)
		{
			if (!condition) Write(LogType.Assert, "Assert", message, null);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
		{
		}
	}
}
