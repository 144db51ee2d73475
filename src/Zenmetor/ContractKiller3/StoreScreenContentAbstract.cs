using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A panel of the store screen that shows one kind of store item: the screen asks each panel
	/// whether it is for the selected item, gives it the item (with how the store was opened and
	/// the callbacks for a refresh or for reopening on another item) and activates it.
	/// </summary>
	public abstract class StoreScreenContentAbstract : MonoBehaviour
	{
		/// <summary>
		/// How the store was opened: to buy, or to craft.
		/// </summary>
		public enum Status
		{
			Default,
			Craft,
		}

		public abstract bool IsActive();
		public abstract void Init(StoreItemRef item, Status status, Action onRefreshInvoked, Action<StoreItemRef> onReopenInvoked);
		public abstract void SetSCBuyOverride(Action scBuyOverride);
		public abstract void SetCraftOverride(Action<StoreScreenContent> craftOverride);
		public abstract void SetEquipOverride(Action<StoreScreenContent> equipOverride);
		public abstract void Refresh();
		public abstract void Activate();
		public abstract void Deactivate();
		public abstract bool IsForStoreItem(StoreItemRef storeItem);
	}
}
