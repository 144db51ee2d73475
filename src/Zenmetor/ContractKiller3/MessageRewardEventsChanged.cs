namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that the reward events (free-advertise offers) changed.
	/// </summary>
	public class MessageRewardEventsChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRewardEventsChanged();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnRewardEventsChanged());
		}
	}
}
