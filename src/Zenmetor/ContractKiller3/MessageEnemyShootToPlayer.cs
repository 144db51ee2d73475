namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy has fired at the player.
	/// </summary>
	public class MessageEnemyShootToPlayer : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnemyShootToPlayer(Unit shooter);
		}

		public void Send(Unit shooter)
		{
			SendAll((m) => (m as ISubscriber).OnEnemyShootToPlayer(shooter));
		}
	}
}
