using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An actor's robot shield has changed by delta.
	/// </summary>
	public class MessageUnitShieldChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitShieldChanged(DestructibleActor actor, float delta);
		}

		public void Send(DestructibleActor actor, float delta)
		{
			SendAll((m) => (m as ISubscriber).OnUnitShieldChanged(actor, delta));
		}
	}
}
