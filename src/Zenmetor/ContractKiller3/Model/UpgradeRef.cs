using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// One level of an upgrade of an item's parameter. An item holds one upgrade per parameter;
	/// a higher level replaces the lower one.
	/// </summary>
	public class UpgradeRef : EntityRef, ILevelRef
	{
		public InternedString upgradable_item_id;
		public UpgradeType parameter_id;
		public int parent_levels_count;

		/// <summary>
		/// The power the upgrade adds to its item.
		/// </summary>
		public long power;

		public int level { get; set; }
	}
}
