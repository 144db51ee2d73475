using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's base as it stands: the base upgrades it has.
	/// </summary>
	public class BaseDescriptor
	{
		public readonly List<BaseUpgradeRef> upgrades;

		/// <summary>
		/// The room set, unit set and level are given by the callers; nothing reads them.
		/// </summary>
		public BaseDescriptor(string roomSet, string unitSet, List<BaseUpgradeRef> upgrades, int level)
			: this(roomSet, unitSet, upgrades)
		{
		}

		public BaseDescriptor(string roomSet, string unitSet, List<BaseUpgradeRef> upgrades)
		{
			this.upgrades = upgrades;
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

		/// <summary>
		/// 1 plus the tier upgrade's value, as Play.GetMaxBaseTier counts it; 1 with none.
		/// </summary>
		public float Tier
		{
			get
			{
				float tier = 1;
				foreach (var upgrade in upgrades)
					if (upgrade.parameter_id == UpgradeType.base_parameter_tier)
						tier = System.Math.Max(tier, 1 + upgrade.parameter_value);
				return tier;
			}
		}

		public int UpgradeTier
		{
			get { return (int)Tier; }
		}

		/// <summary>
		/// What the base's upgrades add up to.
		/// </summary>
		public long power
		{
			get
			{
				long sum = 0;
				foreach (var upgrade in upgrades)
					sum += upgrade.power;
				return sum;
			}
		}

		public string GetBaseIconPath()
		{
			return "GUI/Menu/Prefabs/BaseIcons/BaseIconTier" + UpgradeTier;
		}

		public string GetLocalizedName()
		{
			return Strings.GetStringFormat("LID_BASE_TIER", UpgradeTier);
		}

		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			return InventoryUtils.GetAdditionalUpgradePower(upgrade.reference, upgrade);
		}
	}
}
