using Services;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The rules of Facebook gifts.
	/// </summary>
	public static class PlayRulesFacebook
	{
		/// <summary>
		/// The gift's store item goes to the player; a gift the catalogue does not know gives
		/// nothing.
		/// </summary>
		public static void GiveFacebookReward(Store store, StoreItemRef item, EventSource eventSource)
		{
			if (item != null)
				store.AddStoreItem(item, eventSource);
		}
	}
}
