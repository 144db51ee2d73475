/*
 * Modal bank dialog that offers up to three endless-mode unlock packs for real money. Create logs
 * analytics, builds the dialog from its prefab, and then either fills it at once when validated
 * products exist or starts IAP loading, showing the load part and, on failure, the retry part.
 * Fill matches each unlock pack to a platform IAP reference and a validated product, skips packs
 * that are unmatched, hidden or unavailable, and puts one plate per remaining pack into the fixed
 * slots. Start subscribes to messages and connection changes, OnDestroy removes those
 * subscriptions, and a purchase message rebuilds the plates.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using ZenmetorUnity.Wrapper;


namespace Zenmetor.ContractKiller3
{
    public class EndlessModeBankDialog : ModalDialogContent, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/EndlessModeBankDialog";

        public UIWidget Background;
        public GameObject LoadPart;
        public GameObject RetryPart;
        public Transform[] plates ;

        public void OnClosePressed()
        {
            Env.gameAnalytics.NAV__NAVIGATION(Analytics.Calculator.GetOriginNavigation());
            Env.playhaven.BankClose();
            Destroy();
        }
        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static EndlessModeBankDialog Create()
        {
            Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(new Analytics.IAPContext());
            EndlessModeBankDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EndlessModeBankDialog;
            dialog.Init();
            dialog.OnTryValidateIAPs();
            return dialog;
        }

        public override void Init()
        {
            base.Init();
            Env.gameAnalytics.NAV__NAVIGATION("bank");
        }

        public void OnTryValidateIAPs()
        {
            // Products count as ready only when the list exists and is not empty; otherwise
            // loading starts again.
            if (Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
            {
                Fill();
            }
            else
            {
                LoadPart.SetActive(true);
                RetryPart.SetActive(false);

                Env.iaps.BeginIAPs
                (
                    () =>
                    {
                        // Unity's overloaded equality makes a destroyed dialog compare equal to
                        // null, so a callback that arrives after the dialog closed does nothing.
                        if (this != null)
                        {
                            Fill();
                        }
                    },
                    () =>
                    {
                        if (this != null)
                        {
                            LoadPart.SetActive(false);
                            RetryPart.SetActive(true);
                        }
                    }
                );
            }
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
        }

        /// <summary>
        /// Fill rebuilds every plate from scratch and runs the availability check again, so the
        /// shown offers follow the purchase.
        /// </summary>
        public void OnIAPPurchaised() 
        {
            Fill();
        }

        void OnConnectionStatusChanged(Zenmetor.Platform.Networking.InternetConnectionStatus newConnectionStatus)
        {
        }

        void Start()
        {
           
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            Zenmetor.Platform.Networking.onConnectionStatusChanged += OnConnectionStatusChanged;

            Env.playhaven.BankLaunch();
        }

        /// <summary>
        /// This must undo exactly what Start subscribed to, so that no message or event reaches a
        /// destroyed dialog.
        /// </summary>
        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            Zenmetor.Platform.Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
        }

        private void OnPurchasePressed(Zenmetor.ContractKiller3.Model.IAPRef iapRef)
        {
                // The product id is lowercased before the purchase is requested.
                AIAP_Wrapper.Instance.RequestPurchase(iapRef.product_id.ToLower());
        }

        /// <summary>
        /// Only the first child of each slot is removed. It is deactivated and detached before
        /// Destroy because Unity destroys objects at the end of the frame, and detaching frees the
        /// slot at once for the plate Fill places next.
        /// </summary>
        private void DestroyPlates()
        {
            foreach (Transform t in plates) { 
                if(t.childCount>0){
                    Transform o = t.GetChild(0);
                    o.gameObject.SetActive(false);
                    o.parent = null;
                    UnityEngine.Object.Destroy(o.gameObject);
                }
            }
        }

        private void Fill()
        {
           
            LoadPart.SetActive(false) ;
            RetryPart.SetActive(false);
            // The Amazon build flag selects the AMAZON platform; every other build uses GOOGLE.
            var iaps = RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, AJavaTools.Properties.IsBuildAmazon() ? PlatformType.AMAZON : PlatformType.GOOGLE);
            var unlockIAPs = Env.iaps.IAP.GetValidatedProducts();
            // Unlock packs are picked by category and sorted by their order, so the first three
            // usable packs fill the slots.
            var unlocks = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.ItemPackRef>().FindAll(i => i.Get_category_id() == "endlessmode_unlock");
            unlocks.Sort(Env.play.CompareItemsByOrder);

            DestroyPlates();
            string postfix = IDs.GetPlatformPostfix();
            int plateCount = 0;
            foreach (var unlock in unlocks)
            {
                // The platform-specific IAP id (pack iap id plus postfix) is tried first, then the
                // bare iap id.
                var iapRef = iaps.Find(i => i.id == unlock.Get_iap_id()+postfix);
                if(iapRef == null)
                {
                    iapRef = iaps.Find(i => i.id == unlock.Get_iap_id());
                }
                if (iapRef == null) continue;

                var productId = iapRef.Get_product_id();
                if (string.IsNullOrEmpty(productId)) continue;

                // A pack is shown only if the store returned a validated product with the same
                // product id.
                var currentProduct = unlockIAPs.FirstOrDefault(p => productId == p.productIdentifier);
                if (currentProduct == null) continue;

                // Если скрыто в движке - пропускаем
                if (unlock.Get_hidden()) continue;

                // Если куплено - пропускаем    
                if (!Env.store.IsItemAvailable(unlock)) continue;


                string plateName = (string)unlock.Get_icon_pack_id();
                var go = Utils.LoadAndInstantiate(plateName);
                // plates needs at least three entries, because the count can reach three before
                // the loop stops.
                Utils.PlaceUnderAndApplyLayer(go,plates[plateCount]);
                var plate = go.GetComponent<EndlessModeBankPlate>();

                // Weapon icons are passed only for packs with more than one store item; a
                // single-item pack passes an empty list, and the plate then skips weapon icons.
                List<StoreItemRef> weaponRefs = new List<StoreItemRef>();
                if (unlock.storeItems.Count>1)
                    foreach (var storeItem in unlock.storeItems)
                    {
                        weaponRefs.Add(storeItem);
                    }
                plate.Init(currentProduct, iapRef, OnPurchasePressed, unlock.Get_icon_small_path(), weaponRefs);
                plateCount++;
                if(plateCount >= 3)
                {
                    break;
                }
            }
        }
    }
}
