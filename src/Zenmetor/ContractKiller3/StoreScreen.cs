using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The store screen: set up before it opens with the category to show and whether to buy or
	/// craft; a store item selected is shown by the first of its panels that is for it, the
	/// others being deactivated.
	/// </summary>
	public class StoreScreen : MonoBehaviour
	{
		public class DisplaySettings
		{
			public string categoryId;
			public StoreScreenContentAbstract.Status status;
		}

		public static DisplaySettings displaySettings = new DisplaySettings();

		public StoreItemRef selectedItem { get; private set; }

		/// <summary>
		/// The screen's panels, from their prefabs, under the screen.
		/// </summary>
		private void Awake()
		{
			Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreScreenContentRobo").PlaceUnderAndApplyLayer(transform);
			Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreScreenContentSkin").PlaceUnderAndApplyLayer(transform);
		}

		public static void SetupAsDefault(string categoryId)
		{
			displaySettings = new DisplaySettings { categoryId = categoryId, status = StoreScreenContentAbstract.Status.Default };
		}

		public static void SetupAsCraft(string categoryId)
		{
			displaySettings = new DisplaySettings { categoryId = categoryId, status = StoreScreenContentAbstract.Status.Craft };
		}

		/// <summary>
		/// Selects the store item of the shown category that sells the item.
		/// </summary>
		public void SelectAfterUpdate(string itemId)
		{
			StoreItemRef storeItem = Env.play.reference.GetAll<StoreItemRef>()
				.FirstOrDefault(s => s.Get_item_id() == itemId && s.Get_category_id() == displaySettings.categoryId);
			if (storeItem != null)
				SelectStoreItemAfterUpdate(storeItem.id);
		}

		/// <summary>
		/// Selects the item as SelectAfterUpdate does.
		/// </summary>
		public void Select(string itemId)
		{
			SelectAfterUpdate(itemId);
		}

		public void SelectStoreItemAfterUpdate(string storeItemId)
		{
			selectedItem = Env.play.reference.Get<StoreItemRef>(storeItemId);
			StoreScreenContentAbstract shown = null;
			foreach (StoreScreenContentAbstract content in GetComponentsInChildren<StoreScreenContentAbstract>(true))
			{
				if (shown == null && content.IsForStoreItem(selectedItem))
				{
					shown = content;
					content.Init(selectedItem, displaySettings.status, null, SelectReopened);
					content.Activate();
					content.Refresh();
				}
				else
				{
					content.Deactivate();
				}
			}
		}

		private void SelectReopened(StoreItemRef storeItem)
		{
			SelectStoreItemAfterUpdate(storeItem.id);
		}
	}
}
