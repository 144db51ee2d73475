using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's power part: the power of the player's weapons and base.
	/// </summary>
	public partial class Play : Service
	{
		/// <summary>
		/// The weapon's own power and what each of its upgrades adds.
		/// </summary>
		public long GetPower(PlayerWeaponDescriptor weapon)
		{
			return weapon.Ref.GetPlayerWeaponPower(weapon.upgrades);
		}

		/// <summary>
		/// What the base's upgrades add.
		/// </summary>
		public long GetPower(BaseDescriptor baseDescriptor)
		{
			return baseDescriptor.upgrades.Sum(upgrade => upgrade.power);
		}
	}
}
