using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The game as it plays a mission.
	/// </summary>
	public static class PrototypeGame
	{
		/// <summary>
		/// The mission being played or loaded; null outside one.
		/// </summary>
		public static Mission Mission;

		/// <summary>
		/// When the last level's build started, in seconds since startup.
		/// </summary>
		public static float LevelLoadStartTime { get; private set; }

		public static void RecordLevelLoadStart()
		{
			LevelLoadStartTime = Time.realtimeSinceStartup;
		}
	}
}
