using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The reward of a VIP level: the store items it gives, named by store_item_ids and linked
	/// at cache time, in the order of the data.
	/// </summary>
	public class VIPEventRewardRef : EntityRef
	{
		[LocalizableField]
		public string lid_level;

		public bool exclusive;

		/// <summary>
		/// The VIP level that reaches the reward.
		/// </summary>
		public int level;

		public List<InternedString> store_item_ids;

		public List<StoreItemRef> store_items { get; private set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			store_items = new List<StoreItemRef>();
			if (store_item_ids == null)
				return;
			foreach (var storeItemId in store_item_ids)
				store_items.Add(iReference.Get<StoreItemRef>(storeItemId));
		}
	}
}
