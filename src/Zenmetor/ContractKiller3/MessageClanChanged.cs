namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that the player's clan or its members changed.
	/// </summary>
	public class MessageClanChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanChanged();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnClanChanged());
		}
	}
}
