namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that the leaderboards were updated.
	/// </summary>
	public class MessageLeaderboardsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnLeaderboardsUpdated());
		}
	}
}
