using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A missile has been launched along the ray.
	/// </summary>
	public class MessageMissileStartedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileStartedFlight(ThrowableObject missile, Ray ray, bool isPlayers);
		}

		public void Send(ThrowableObject missile, Ray ray, bool isPlayers)
		{
			SendAll((m) => (m as ISubscriber).OnMissileStartedFlight(missile, ray, isPlayers));
		}
	}
}
