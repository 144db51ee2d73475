using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// The player's watchdog items (the timers on what the player has), as the play state holds
	/// them.
	/// </summary>
	public class Watchdog : Service
	{
		/// <summary>
		/// The item for the id; null when the player has no timer on it.
		/// </summary>
		public WatchdogItem GetItem(string id)
		{
			return Env.play.rules.GetWatchdogItem(id);
		}
	}
}
