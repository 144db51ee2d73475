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

		/// <summary>
		/// Whether the player can still get the store item: always a currency, a countable or an
		/// item that may always be added; any other item only while the player does not hold it.
		/// </summary>
		public bool IsItemAvailable(StoreItemRef storeItem)
		{
			var item = storeItem.item;
			return item is CurrencyRef || item is ICountableRef || item is IAlwaysAddableRef || !Env.play.rules.gameState.Inventory.HasItem(item.id);
		}
	}
}
