namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A player weapon that builds up charges before it fires; it holds up to max_charges.
	/// </summary>
	public class ChargingPlayerWeapon : PlayerWeapon
	{
		public int max_charges { get; private set; }

		public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
		{
			base.SetDescriptor(descriptor);
			max_charges = descriptor.max_charges;
		}
	}
}
