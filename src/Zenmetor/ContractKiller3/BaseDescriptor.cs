using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's base as it stands: the base upgrades it has.
	/// </summary>
	public class BaseDescriptor
	{
		public readonly List<BaseUpgradeRef> upgrades;

		public BaseDescriptor(List<BaseUpgradeRef> upgrades)
		{
			this.upgrades = upgrades;
		}

		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			return InventoryUtils.GetAdditionalUpgradePower(upgrade.reference, upgrade);
		}
	}
}
