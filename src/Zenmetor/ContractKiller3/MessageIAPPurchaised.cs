namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that a real-money purchase has been granted.
	/// </summary>
	public class MessageIAPPurchaised : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPPurchaised();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnIAPPurchaised());
		}
	}
}
