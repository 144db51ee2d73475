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

		/// <summary>
		/// The base's room set and unit set; empty when not known.
		/// </summary>
		public readonly string roomSet = string.Empty;
		public readonly string unitSet = string.Empty;

		public BaseDescriptor(List<BaseUpgradeRef> upgrades)
		{
			this.upgrades = upgrades;
		}

		public BaseDescriptor(string roomSet, string unitSet, List<BaseUpgradeRef> upgrades)
			: this(upgrades)
		{
			this.roomSet = roomSet;
			this.unitSet = unitSet;
		}

		/// <summary>
		/// The player's health in this base: what its player health upgrades give.
		/// </summary>
		public float player_health
		{
			get
			{
				float health = 0;
				foreach (var upgrade in upgrades)
					if (upgrade.parameter_id == UpgradeType.base_parameter_player_health)
						health += upgrade.parameter_value;
				return health;
			}
		}

		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			return InventoryUtils.GetAdditionalUpgradePower(upgrade.reference, upgrade);
		}
	}
}
