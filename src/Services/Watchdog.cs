using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// The player's watchdog items (the timers on what the player has), as the play state holds
	/// them.
	/// </summary>
	public class Watchdog : Service
	{
		private DateTime _lastCheck;

		/// <summary>
		/// The item for the id; null when the player has no timer on it.
		/// </summary>
		public WatchdogItem GetItem(string id)
		{
			return Env.play.rules.GetWatchdogItem(id);
		}

		/// <summary>
		/// Each item whose expiration time on the server's clock passed since the last frame is
		/// reported expired.
		/// </summary>
		public override void Update()
		{
			if (!Env.flags.Has(EnvFlags.GameServicesStarted))
				return;

			DateTime now = Env.serverTime.UtcNow;
			foreach (var item in Env.play.rules.gameState.WatchdogItems)
			{
				if (item.ExpirationTime > _lastCheck && item.ExpirationTime <= now)
					GameMessenger.Get<MessageLocalWatchdogItemExpired>().Send(item.Id);
			}
			_lastCheck = now;
		}
	}
}
