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

		public static void RecordLevelLoadStart()
		{
		}
	}
}
