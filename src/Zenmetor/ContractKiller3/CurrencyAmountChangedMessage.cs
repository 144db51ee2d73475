namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes a currency's id and the player's new balance of it to subscribers.
	/// </summary>
	public class CurrencyAmountChangedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCurrencyAmountChanged(string currency, long amount);
		}

		public void Send(string currency, long amount)
		{
			SendAll((m) => (m as ISubscriber).OnCurrencyAmountChanged(currency, amount));
		}
	}
}
