namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The held weapon's charge, from 0 to 1.
	/// </summary>
	public class MessageWeaponCharging : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponCharging(float t);
		}

		public void Send(float t)
		{
			SendAll((m) => (m as ISubscriber).OnWeaponCharging(t));
		}
	}
}
