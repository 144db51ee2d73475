namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the seconds left until the next energy point is restored; negative when none is being restored.
	/// </summary>
	public class MessageEnergyRestoreTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyRestoreTimeRemaining(int time);
		}

		public void Send(int time)
		{
			SendAll((m) => (m as ISubscriber).OnEnergyRestoreTimeRemaining(time));
		}
	}
}
