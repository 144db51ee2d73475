using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A rocket shooter starts aiming at a point.
	/// </summary>
	public class MessageRocketeerAimingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingStarted(object rocketeer, Vector3 target, bool isUnit);
		}

		public void Send(object rocketeer, Vector3 target, bool isUnit)
		{
			SendAll((m) => (m as ISubscriber).OnRocketeerAimingStarted(rocketeer, target, isUnit));
		}
	}
}
