/*
 * Sends a missile's finished flight, with the missile and its isPlayers flag, to the message's
 * subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A missile has reached its end.
	/// </summary>
	public class MessageMissileFinishedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileFinishedFlight(ThrowableObject missile, bool isPlayers);
		}

		public void Send(ThrowableObject missile, bool isPlayers)
		{
			// Subscribers reached here must implement this ISubscriber, as the as-cast otherwise
			// yields null.
			SendAll((m) => (m as ISubscriber).OnMissileFinishedFlight(missile, isPlayers));
		}
	}
}
