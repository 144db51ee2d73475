namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A turret's damage as the mission sets it: full, through cover and, for rockets, reduced.
	/// </summary>
	public class SentryGunInitialData
	{
		public float Damage;
		public float DamageThroughCover;
		public float DamageReduced;
	}
}
