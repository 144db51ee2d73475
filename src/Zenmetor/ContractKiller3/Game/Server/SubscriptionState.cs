namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A subscription the player has: the store product it was bought as.
	/// </summary>
	public class SubscriptionState
	{
		public string productId;
	}
}
