using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that an upgrade of a weapon has been bought.
	/// </summary>
	public class MessageWeaponUpgradeBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upRef);
		}

		public void Send(PlayerWeaponRef weaponRef, WeaponUpgradeRef upRef)
		{
			SendAll((m) => (m as ISubscriber).OnWeaponUpgradeBought(weaponRef, upRef));
		}
	}
}
