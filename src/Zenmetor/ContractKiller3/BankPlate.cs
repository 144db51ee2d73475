/*
 * Fills one bank offer card, either as a free card or from an IAP reference's store item, and on a
 * press sends the tap either to an ad offer launcher or to the purchase callback given to Init.
 * Init must run before Purchase, because Purchase reads the labels, _iapRef and the callback that
 * Init sets. The free path leaves _iapRef unset and skips the reward badge. Purchase tells the two
 * paths apart by comparing HardCurrencyLabel's text with the LID_FREE string.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BankPlate : MonoBehaviour
    {
        public LabelLocalization HardCurrencyLabel;
        public LabelLocalization PriceLabel;
        public LabelLocalization BonusLabel;
        public StoreItemIcon Icon;

        public GameObject MostPopular;
        public LabelLocalization MostPopularText;

        public GameObject SaleBadge;
        public LabelLocalization SaleText;

        public GameObject RewardBadge;

        private Zenmetor.ContractKiller3.Model.IAPRef _iapRef;
        private System.Action<Zenmetor.ContractKiller3.Model.IAPRef, string, bool> _onPurchasePressed;

        public void Init(IIAPProduct product, Zenmetor.ContractKiller3.Model.IAPRef iapRef, bool isFreeCard, System.Action<Zenmetor.ContractKiller3.Model.IAPRef, string, bool> onPurchasePressed)
        {
            if (isFreeCard)
            {
                HardCurrencyLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");
                PriceLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");

                MostPopular.SetActive(false);
                SaleBadge.SetActive(false);
                BonusLabel.gameObject.SetActive(false);

                // The free card has no store item of its own, so its icon comes from a fixed gold
                // pack store item id.
                var itemGold = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>((StringInterning.InternedString)"item_gold_pack_6");
                Icon.Init(itemGold, null);
                _onPurchasePressed = onPurchasePressed;
            }
            else
            {
                _iapRef = iapRef;
                _onPurchasePressed = onPurchasePressed;

                var storeItemRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>(_iapRef.Get_store_item_id());
                // The big number on the card is the store item's amount in short form, not the
                // IAP's amount.
                HardCurrencyLabel.nonLocalizedText = UIUtil.ToShortString(storeItemRef.Get_amount());
                PriceLabel.nonLocalizedText = Env.iaps.GetPriceOfIAP(iapRef);

                UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef, null);

                // The popular badge is shown only when the IAP carries a non-empty text id;
                // otherwise it is hidden, so a reused plate does not keep an old badge.
                string mostPopularTextLid = iapRef.Get_most_popular_text_lid();
                bool isMostPopularTextEnabled = !string.IsNullOrEmpty(mostPopularTextLid);
                MostPopular.SetActive(isMostPopularTextEnabled);
                if (isMostPopularTextEnabled)
                {
                    MostPopularText.nonLocalizedText = Strings.GetString(mostPopularTextLid);
                }

                // The sale ratio is a fraction: 0.25 gives FloorToInt(25) = 25 for
                // LID_SALE_PERCENT. A zero or negative ratio hides the badge.
                float saleRatio = iapRef.Get_sale_ratio();
                bool isSaleEnabled = saleRatio > 0;
                SaleBadge.SetActive(isSaleEnabled);
                if (isSaleEnabled)
                {
                    int ratioPercent = Mathf.FloorToInt(saleRatio * 100);
                    SaleText.nonLocalizedText = Strings.GetStringFormat("LID_SALE_PERCENT", ratioPercent);
                }

                // The bonus follows the same scale: 0.5 becomes 50 for LID_MORE_FREE_PERCENT.
                float bonusPercent = iapRef.Get_bonus_percent();
                bool isBonusEnabled = bonusPercent > 0;
                BonusLabel.gameObject.SetActive(isBonusEnabled);
                if (isBonusEnabled)
                {
                    int ratioPercent = Mathf.FloorToInt(bonusPercent * 100);
                    BonusLabel.nonLocalizedText = Strings.GetStringFormat("LID_MORE_FREE_PERCENT", ratioPercent);
                }

                // This must run after _iapRef is assigned above, because the reward lookup reads
                // it.
                InitRewardBadge();
            }
        }

        public void Purchase()
        {
            // A free card is recognised only by its label text matching the LID_FREE string set in
            // Init.
            if (HardCurrencyLabel.nonLocalizedText == Strings.GetStringFormat("LID_FREE"))
            {
                // The build flag picks which offer wall opens. The free path returns without
                // calling the purchase callback.
                if (AJavaTools.Properties.IsBuildGoogle())
                {
                    Zenmetor.Plugins.AAds.SponsorPay.LaunchOfferWall();
                }
                else
                {
                    AAds.Tapjoy.Launch(true);
                }
                return;
            }
            else
            {
                // With no network, only an OK dialog is shown and the callback is not invoked.
                if (AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
                {
                    ADebug.Log("DDD: Not reachable");
                    StandardDialog.CreateOK
                            (
                                Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),
                                Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"),
                                null
                            );
                }
                else
                {
                    // Passes the shown price text and whether the reward badge is visible, so the
                    // receiver knows if a purchase reward applies.
                    _onPurchasePressed(_iapRef, PriceLabel.nonLocalizedText, RewardBadge.activeSelf);
                }
            }
        }

        /// <summary>
        /// The badge turns on only when the rules return a reward for this IAP, its pack reference
        /// exists, and the store still reports the pack as available. In every other case it is
        /// hidden.
        /// </summary>
        private void InitRewardBadge()
        {
            bool isEnabled = false;
            var rewardRef = Env.play.rules.GetIAPRewardRef(_iapRef);
            if (rewardRef != null)
            {
                var packRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.ItemPackRef>((Zenmetor.StringInterning.InternedString)rewardRef.pack_id);
                if (packRef != null && Env.store.IsItemAvailable(packRef))
                {
                    isEnabled = true;
                }
            }

            RewardBadge.SetActive(isEnabled);
        }
    }
}
