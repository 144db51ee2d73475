namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The camera has begun to change to another view.
	/// </summary>
	public class MessageViewChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeStarted(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll((m) => (m as ISubscriber).OnViewChangeStarted(viewType));
		}
	}
}
