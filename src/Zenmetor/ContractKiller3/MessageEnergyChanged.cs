namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the player's new energy to subscribers.
	/// </summary>
	public class MessageEnergyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyChanged(int amount);
		}

		public void Send(int amount)
		{
			SendAll((m) => (m as ISubscriber).OnEnergyChanged(amount));
		}
	}
}
