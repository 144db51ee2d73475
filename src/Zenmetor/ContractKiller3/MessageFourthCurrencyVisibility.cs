namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers whether the fourth currency is shown.
	/// </summary>
	public class MessageFourthCurrencyVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFourthCurrencyVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((m) => (m as ISubscriber).OnFourthCurrencyVisibilityChanged(visible));
		}
	}
}
