namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A rocket shooter stops aiming, after its shot or when interrupted.
	/// </summary>
	public class MessageRocketeerAimingFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingFinished(object rocketeer, bool isUnit);
		}

		public void Send(object rocketeer, bool isUnit)
		{
			SendAll((m) => (m as ISubscriber).OnRocketeerAimingFinished(rocketeer, isUnit));
		}
	}
}
