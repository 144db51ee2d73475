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
		/// <summary>
		/// Moves only by the simulated frame length given to Advance, unlike Unity, where it
		/// follows the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;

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
			(frameCount, timeScale) = (0, 1f);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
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
		/// <summary>
		/// Settable, and by default a folder under the system temp directory that is created on
		/// first read, unlike Unity's read-only, platform-chosen path.
		/// </summary>
		public static string persistentDataPath { get { return Folder(ref persistentPath, "persistent"); } set { persistentPath = value; } }
		public static string temporaryCachePath { get { return Folder(ref cachePath, "cache"); } set { cachePath = value; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Always true in this stub, unlike Unity, where it is false in the editor outside play
		/// mode.
		/// </summary>
		public static bool isPlaying => true;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static event LogCallback logMessageReceived;

		static string Folder(ref string path, string leaf)
		{
			path = path ?? Path.Combine(Path.GetTempPath(), "unity-standin", leaf);
			Directory.CreateDirectory(path);
			return path;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
		public static void LoadLevel(int index) => Engine.RequestLoad(index, false);
		public static void LoadLevel(string name) => Engine.RequestLoad(Engine.SceneIndex(name), false);
		public static void LoadLevelAdditive(string name) => Engine.RequestLoad(Engine.SceneIndex(name), true);
	}

	public static class Debug
	{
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
		public static void LogWarning(object message) => Write(LogType.Warning, "Warning", message, null);
		public static void LogError(object message) => Write(LogType.Error, "Error", message, null);
		public static void LogException(Exception exception) => Write(LogType.Exception, "Exception", exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
	}
}
