namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the id of a local watchdog item whose time ran out.
	/// </summary>
	public class MessageLocalWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLocalWatchdogItemExpired(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll((m) => (m as ISubscriber).OnLocalWatchdogItemExpired(itemId));
		}
	}
}
