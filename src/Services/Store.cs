using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The store's side of the player's state: what it hands the player goes in through the rules.
	/// </summary>
	public class Store : Service
	{
		public bool AddStoreItem(StoreItemRef item, EventSource eventSource)
		{
			return Env.play.rules.AddStoreItem(item, false, true, eventSource, null);
		}
	}
}
