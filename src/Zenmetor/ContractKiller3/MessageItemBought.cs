namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the store item bought and the currency paid to subscribers.
	/// </summary>
	public class MessageItemBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemBought(string storeItemId, string currency);
		}

		public void Send(string storeItemId, string currency)
		{
			SendAll((m) => (m as ISubscriber).OnItemBought(storeItemId, currency));
		}
	}
}
