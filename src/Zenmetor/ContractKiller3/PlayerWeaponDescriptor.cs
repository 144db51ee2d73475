using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon as the player holds it: the weapon and the upgrades it has.
	/// </summary>
	public class PlayerWeaponDescriptor
	{
		public readonly PlayerWeaponRef Ref;
		public readonly List<UpgradeRef> upgrades;

		public PlayerWeaponDescriptor(PlayerWeaponRef weaponRef, List<UpgradeRef> upgrades)
		{
			Ref = weaponRef;
			this.upgrades = upgrades;
		}

		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			return InventoryUtils.GetAdditionalUpgradePower(Ref.reference, upgrade);
		}
	}
}
