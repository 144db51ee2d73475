namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A player weapon that builds up charges before it fires: while the fire control is held it
	/// gains charges_per_second, and it starts shooting once it holds max_charges.
	/// </summary>
	public class ChargingPlayerWeapon : PlayerWeapon
	{
		public int max_charges { get; private set; }
		public float charges_per_second { get; private set; }

		public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
		{
			base.SetDescriptor(descriptor);
			max_charges = descriptor.max_charges;
			charges_per_second = descriptor.charges_per_second;
		}
	}
}
