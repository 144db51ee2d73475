using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A part collected to craft an item; linkedStoreItems are the store items it crafts, named
	/// by linked_store_item_ids and linked at cache time.
	/// </summary>
	public class CraftPartRef : EntityRef
	{
		[LocalizableField]
		public string lid_part_category;

		public List<InternedString> linked_store_item_ids;

		public List<StoreItemRef> linkedStoreItems { get; private set; }

		/// <summary>
		/// True when the first store item the part crafts sells a player weapon.
		/// </summary>
		public bool IsWeaponPart()
		{
			return linkedStoreItems != null && linkedStoreItems.Count > 0 && linkedStoreItems[0] != null
				&& linkedStoreItems[0].item is PlayerWeaponRef;
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			linkedStoreItems = new List<StoreItemRef>();
			if (linked_store_item_ids == null)
				return;
			foreach (var storeItemId in linked_store_item_ids)
				linkedStoreItems.Add(iReference.Get<StoreItemRef>(storeItemId));
		}
	}
}
