/*
 * Shows one endless-mode unlock offer: its price, an icon prefab loaded from a path, and, when
 * weapons are given, their icons with the stars and power of the strongest one. Purchase checks
 * the network, forwards the IAP reference to the dialog's callback, and then runs the onClick
 * handlers of the object named CloseButton, whether or not the purchase was forwarded.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EndlessModeBankPlate : MonoBehaviour
    {
        public LabelLocalization priceLabel;
        public Transform iconPlate;
        public Transform[] weaponPlates;
        public ItemStarsPlate starsPlate;
        public LabelLocalization powerLabel;

        private Zenmetor.ContractKiller3.Model.IAPRef _iapRef;
        private System.Action<Zenmetor.ContractKiller3.Model.IAPRef> _onPurchasePressed;

        public void Init(IIAPProduct product, Zenmetor.ContractKiller3.Model.IAPRef iapRef, System.Action<Zenmetor.ContractKiller3.Model.IAPRef> onPurchasePressed, string iconPath, List<StoreItemRef> weaponRefs)
        {
            _iapRef = iapRef;
            _onPurchasePressed = onPurchasePressed;

            priceLabel.nonLocalizedText = GetPriceOfIAP(iapRef); 
            

            GameObject icon = Utils.LoadAndInstantiate(iconPath);
            Utils.PlaceUnderAndApplyLayer(icon, iconPlate);
            // Weapon icons are set only when there are at least two slots and a non-empty list.
            if (weaponPlates != null && weaponPlates.Length > 1 && weaponRefs != null && weaponRefs.Count > 0)
                InitWeaponIcons(weaponRefs);


        }

        public void Purchase()
        {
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
                _onPurchasePressed(_iapRef);
            }
            // This runs after both branches, so a press with no network also triggers the close
            // button's handlers.
            UIButton exitButton = GameObject.Find("CloseButton").GetComponent<UIButton>();
            EventDelegate.Execute(exitButton.onClick);
        }

        /// <summary>
        /// Looks up the received price by the lowercased product id. If none is found, it builds
        /// one from the default price: 4.99 becomes "$4.99".
        /// </summary>
        public string GetPriceOfIAP(Zenmetor.ContractKiller3.Model.IAPRef iapRef)
        {
            string price = null;
            var ItemsRecieved = Env.iaps.ItemsRecieved;
            ItemsRecieved.TryGetValue(iapRef.product_id.ToLower(), out price);
            if (price != null)
            {
                Debug.Log((object) ("DDD: item.price"));
                return price;
            }
            else
            {
                Debug.Log((object) ("DDD: default.price"));
                return  "$" + iapRef.Get_default_price();
            }
        }


        /// <summary>
        /// Fills the slots up to the smaller of the slot count and the list size. It tracks the
        /// WeaponRef with the highest power; the strict comparison keeps the first of equal powers,
        /// so powers 120, 300, 300 select index 1. Items that are not weapons still get an icon but
        /// are never chosen. If no weapon has power above zero, the stars and the power label are
        /// left unchanged.
        /// </summary>
        private void InitWeaponIcons(List<StoreItemRef> weaponRefs)
        {
            long maxpower = 0;
            int maxpowerIndex = -1;
            for (int i = 0; i < weaponPlates.Length; i++)
            {
                if (i < weaponRefs.Count)
                {
                    var storeItemRef = weaponRefs[i];
                    
                    WeaponRef weaponRef = storeItemRef.item as WeaponRef;
                    if(weaponRef != null && maxpower < weaponRef.power)
                    {
                        maxpower = weaponRef.power;
                        maxpowerIndex = i;
                    }
                    StoreItemIcon icon = weaponPlates[i].GetComponent<StoreItemIcon>();
                    UIUtil.InitItemIconWithStoreItem(icon, storeItemRef, null);
                }
            }
            if (maxpowerIndex >= 0 && starsPlate != null)
            {
                starsPlate.SetCount(weaponRefs[maxpowerIndex]);
                powerLabel.nonLocalizedText = UIUtil.ToShortString(maxpower);
            }
        }
    }
}
