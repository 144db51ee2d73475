namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that the base was upgraded.
	/// </summary>
	public class MessageBaseUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgraded();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnBaseUpgraded());
		}
	}
}
