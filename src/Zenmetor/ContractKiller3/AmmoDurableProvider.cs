namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon's ammo: a clip that each shot empties by one, or no clip at all (never runs out).
	/// </summary>
	public class AmmoDurableProvider
	{
		public int ammo;
		public readonly int capacity;
		private readonly bool _noClip;

		public AmmoDurableProvider(int clip, bool noClip)
		{
			ammo = clip;
			capacity = clip;
			_noClip = noClip;
		}

		public bool AnyAmmoLeft()
		{
			return _noClip || ammo > 0;
		}

		public void Consume()
		{
			if (!_noClip && ammo > 0)
				ammo--;
		}

		/// <summary>
		/// A full clip again.
		/// </summary>
		public void Reload()
		{
			ammo = capacity;
		}
	}
}
