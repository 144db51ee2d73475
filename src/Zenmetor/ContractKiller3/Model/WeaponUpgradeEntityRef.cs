using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A weapon upgrade as a store item sells it; it keeps every store item that sells it.
	/// </summary>
	public class WeaponUpgradeEntityRef : WeaponUpgradeRef
	{
		public List<StoreItemRef> upgradeStoreItems { get; private set; }

		public WeaponUpgradeEntityRef()
		{
			upgradeStoreItems = new List<StoreItemRef>();
		}

		/// <summary>
		/// A store item is kept once, however often it refreshes.
		/// </summary>
		public void AddUpgradeStoreItem(StoreItemRef storeItem)
		{
			if (!upgradeStoreItems.Contains(storeItem))
				upgradeStoreItems.Add(storeItem);
		}
	}
}
