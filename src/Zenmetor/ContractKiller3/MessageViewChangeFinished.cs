namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The camera has finished changing to a view.
	/// </summary>
	public class MessageViewChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeFinished(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll((m) => (m as ISubscriber).OnViewChangeFinished(viewType));
		}
	}
}
