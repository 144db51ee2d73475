namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player has begun to change to another weapon.
	/// </summary>
	public class MessagePlayerWeaponChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon);
		}

		public void Send(PlayerWeapon newWeapon)
		{
			SendAll((m) => (m as ISubscriber).OnPlayerWeaponChangeStarted(newWeapon));
		}
	}
}
