using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A store item that gives a pack of store items; storeItems are named by store_item_ids and
	/// linked at cache time, in the order of the data.
	/// </summary>
	public class ItemPackRef : StoreItemRef
	{
		public List<InternedString> store_item_ids;

		public List<StoreItemRef> storeItems { get; private set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			storeItems = new List<StoreItemRef>();
			if (store_item_ids == null)
				return;
			foreach (var storeItemId in store_item_ids)
				storeItems.Add(iReference.Get<StoreItemRef>(storeItemId));
		}
	}
}
