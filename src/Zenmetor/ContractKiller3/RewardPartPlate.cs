using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One reward of a row of rewards: the item's icon and its amount.
	/// </summary>
	public class RewardPartPlate : MonoBehaviour
	{
		public StoreItemIcon Icon;
		public LabelLocalization Amount;

		public StoreItemRef item { get; private set; }

		public void Init(StoreItemRef storeItem, bool showAmount)
		{
			item = storeItem;
			UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
			bool amountShown = showAmount && storeItem.Get_amount() > 1;
			Amount.gameObject.SetActive(amountShown);
			if (amountShown)
				Amount.nonLocalizedText = string.Format("X{0}", storeItem.Get_amount());
		}
	}
}
