namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes a countable's id and its new amount (a currency's balance) to subscribers.
	/// </summary>
	public class MessageCountableAmountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCountableAmountChanged(string id, long amount);
		}

		public void Send(string id, long amount)
		{
			SendAll((m) => (m as ISubscriber).OnCountableAmountChanged(id, amount));
		}
	}
}
