namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission being played: its parts are set while one runs.
	/// </summary>
	public static class GameplayController
	{
		/// <summary>
		/// Whether a mission is being played.
		/// </summary>
		public static bool Present
		{
			get { return ObjectiveController != null; }
		}

		/// <summary>
		/// The mission's objective; null outside a mission.
		/// </summary>
		public static ObjectiveController ObjectiveController { get; set; }

		/// <summary>
		/// The player's side of the mission; null outside a mission.
		/// </summary>
		public static PlayerController PlayerController { get; set; }
	}
}
