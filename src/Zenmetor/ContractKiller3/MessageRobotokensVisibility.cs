namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers whether the robotokens currency is shown.
	/// </summary>
	public class MessageRobotokensVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRobotokensVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((m) => (m as ISubscriber).OnRobotokensVisibilityChanged(visible));
		}
	}
}
