namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The held weapon's accuracy set has changed (zoom in or out).
	/// </summary>
	public class MessageAccuracyDataSetChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyDataSetChanged(AccuracyDataSet accuracy);
		}

		public void Send(AccuracyDataSet accuracy)
		{
			SendAll((m) => (m as ISubscriber).OnAccuracyDataSetChanged(accuracy));
		}
	}
}
