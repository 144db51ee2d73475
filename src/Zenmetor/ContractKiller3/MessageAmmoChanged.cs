/*
 * Send gives the weapon, ammo and capacity to OnAmmoChanged on each subscriber that SendAll passes
 * to the lambda.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon's ammo has changed.
	/// </summary>
	public class MessageAmmoChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAmmoChanged(AmmoWeapon weapon, int ammo, int ammoCapacity);
		}

		public void Send(AmmoWeapon weapon, int ammo, int ammoCapacity)
		{
			SendAll((m) => (m as ISubscriber).OnAmmoChanged(weapon, ammo, ammoCapacity));
		}
	}
}
