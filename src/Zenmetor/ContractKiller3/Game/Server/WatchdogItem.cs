using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A timer on something the player has (a store item, an upgrade), running until its
	/// expiration time.
	/// </summary>
	public class WatchdogItem
	{
		public string Id;
		public DateTime ExpirationTime;
	}
}
