namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the player's new experience to subscribers.
	/// </summary>
	public class MessageExperienceChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExperienceChanged(int exp);
		}

		public void Send(int exp)
		{
			SendAll((m) => (m as ISubscriber).OnExperienceChanged(exp));
		}
	}
}
