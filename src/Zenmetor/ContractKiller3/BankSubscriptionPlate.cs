/*
 * Fills one subscription card in the bank from an IAP reference, in a compact form (full false) or
 * a detailed form (full true). A tap opens the subscription info dialog with the inverse of that
 * flag. The compact form shows a tap-for-details hint, the active badge for the whole subscription
 * group and a "subscribe from" price. The detailed form shows the period text, the active badge
 * for this exact subscription and the plain price.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BankSubscriptionPlate : MonoBehaviour
    {
        public LabelLocalization infoLabel;
        public LabelLocalization bonusLabel;
        public StoreItemIcon itemIcon;

        public GameObject mostPopular;
        public LabelLocalization mostPopularText;

        public GameObject saleBadge;
        public LabelLocalization saleText;

        public GameObject activeSubsBadge;

        private Zenmetor.ContractKiller3.Model.IAPRef _iapRef;
        private bool _fullInfo;

        public void Init(IIAPProduct product, Zenmetor.ContractKiller3.Model.IAPRef iapRef, bool full)
        {
            _iapRef = iapRef;
            _fullInfo = full;

            // The store item id resolves to a subscription reference, which supplies the period
            // text and the active-state checks.
            var storeItemRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.SubscriptionRef>(_iapRef.Get_store_item_id());

            infoLabel.nonLocalizedText = !full ? Strings.GetString("LID_TAP_TO_SEE_DETAILS") : Strings.GetString(storeItemRef.lid_period_short);
            activeSubsBadge.SetActive(!full ? Env.play.IsSubscriptionGroupActive(storeItemRef) : Env.play.IsSubscriptionActive(storeItemRef));

            // The price is read once before the icon callback, so the callback reuses this
            // captured string.
            var priceString = Env.iaps.GetPriceOfIAP(_iapRef);
            // The callback receives the instantiated icon object and finds its labels by the names
            // "ShortName" and "Price", including inactive children. A label that is not found is
            // skipped.
            UIUtil.InitItemIconWithStoreItem(itemIcon, storeItemRef, go =>
            {
                var list = go.transform.GetComponentsInChildren<LabelLocalization>(true).ToList();
                LabelLocalization shortName = list.Find(l => l.name == "ShortName");
                if (shortName)
                {
                    shortName.nonLocalizedText = Strings.GetString(_iapRef.lid_iap_short_name);
                }

                LabelLocalization price = list.Find(l => l.name == "Price");
                if (price)
                {
                    price.nonLocalizedText = !full ? Strings.GetStringFormat("LID_SUBSCRIBE_FROM", priceString) : priceString;
                }
            });

            string mostPopularTextLid = iapRef.Get_most_popular_text_lid();
            bool isMostPopularTextEnabled = !string.IsNullOrEmpty(mostPopularTextLid);
            mostPopular.SetActive(isMostPopularTextEnabled);
            if (isMostPopularTextEnabled)
            {
                mostPopularText.nonLocalizedText = Strings.GetString(mostPopularTextLid);
            }

            // The sale badge works as on the bank plate: a ratio of 0.25 shows 25, and zero or
            // less hides it.
            float saleRatio = iapRef.Get_sale_ratio();
            bool isSaleEnabled = saleRatio > 0;
            saleBadge.SetActive(isSaleEnabled);
            if (isSaleEnabled)
            {
                int ratioPercent = Mathf.FloorToInt(saleRatio * 100);
                saleText.nonLocalizedText = Strings.GetStringFormat("LID_SALE_PERCENT", ratioPercent);
            }
        }


        /// <summary>
        /// Passes the inverse of the mode Init received.
        /// </summary>
        public void OnClickPlate()
        {
            SubscriptionInfoDialog.Create(_iapRef, !_fullInfo);
        }
    }
}
