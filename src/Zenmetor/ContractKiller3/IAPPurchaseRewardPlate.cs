/*
 * A base reward plate connects its drag handler to the dialog's scroll view. Its subclasses fill
 * an icon and labels from a store item: consumables and currency show an amount and a text, and
 * craft parts show their category. The dialog calls Init and then SetScrollView on each plate it
 * creates.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate : MonoBehaviour
    {
        public UIDragScrollView DragScroll;

        public void SetScrollView(UIScrollView scrollView)
        {
            DragScroll.scrollView = scrollView;
        }

        /// <summary>
        /// The base does nothing; subclasses call it first and then fill their own widgets.
        /// </summary>
        public virtual void Init(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
        }
    }


    public class IAPPurchaseRewardPlate_Consumable : IAPPurchaseRewardPlate
    {
        public StoreItemIcon Icon;
        public LabelLocalization X;
        public LabelLocalization Count;
        public LabelLocalization Label;

        override public void Init(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);
            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef, null);
            int c = storeItemRef.Get_amount();
            Count.nonLocalizedText = c.ToString();
            Label.nonLocalizedText = Strings.GetString(storeItemRef.Get_lid_info());
            // The "x" and the count appear only when the amount is above one: an amount of 1 hides
            // both, and 5 shows "5".
            X.gameObject.SetActive(c > 1);
            Count.gameObject.SetActive(c > 1);
        }
    }

    public class IAPPurchaseRewardPlate_CraftPart : IAPPurchaseRewardPlate
    {
        public LabelLocalization CategoryLabel;
        public StoreItemIcon Icon;

        override public void Init(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);
            // The category is hidden on the icon before it is set up, because the label below
            // shows it instead.
            Icon.HideCategoryOnIcon(true);
            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef, null);
            // The cast expects a CraftPartRef, which matches the dialog choosing this prefab
            // through IsCraftPart.
            var craftPartRef = storeItemRef.item as Zenmetor.ContractKiller3.Model.CraftPartRef;
            CategoryLabel.nonLocalizedText = Strings.GetString(craftPartRef.lid_part_category);
        }
    }

    public class IAPPurchaseRewardPlate_Currency : IAPPurchaseRewardPlate
    {
        public StoreItemIcon Icon;
        public LabelLocalization X;
        public LabelLocalization Count;
        public LabelLocalization Label;

        public override void Init(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);
            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef, null);
            int c = storeItemRef.Get_amount();
            Count.nonLocalizedText = c.ToString();
            // Currency uses the item's plain text id, where consumables use the info text id.
            Label.nonLocalizedText = Strings.GetString(storeItemRef.Get_lid());
            X.gameObject.SetActive(c > 1);
            Count.gameObject.SetActive(c > 1);
        }
    }
}
