/*
 * Modal dialog that lists what an IAP purchase grants: a plate for the IAP's own store item, then
 * one plate per store item in the reward pack, in a horizontal scrolling grid with progress dots.
 * Create stores the IAP, reward, price, mode and callbacks before Init. Start then runs Fill,
 * which builds the plates, puts the price on the buy label and shows the button group for the
 * mode. Closing calls the cancel callback, while buy and OK both call the OK callback, each after
 * the dialog is destroyed.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardDialog : ModalDialogContent
    {
        /// <summary>
        /// The numeric values index Groups, so Groups must list the before-buy group first and the
        /// after-buy group second.
        /// </summary>
        public enum Type
        {
            BeforeBuy = 0,
            AfterBuy = 1,
        }

        private const string RESOURCE_PATH = "GUI/Common/Prefabs/IAPPurchaseRewardDialog";

        public UIGrid Grid;
        public UIScrollView ScrollView;
        public NGUIControlsLibrary.ProgressDotsControl DotsControl;
        public int DotsAmount;

        public LabelLocalization BuyButtonLabel;

        public string PlayerWeaponPlatePrefabPath;
        public string ConsumablePlatePrefabPath;
        public string DroneWeaponPlatePrefabPath;
        public string CraftPartPlatePrefabPath;
        public string CurrencyPlatePrefabPath;

        public Transform ShiftableTransform;
        /// <summary>
        /// Entry n-1 is the shift used when exactly n plates are shown.
        /// </summary>
        public float[] HorzShiftForPlates;

        public Transform[] Groups;

        private IAPPurchaseRewardDialog.Type _type;
        private Zenmetor.ContractKiller3.Model.IAPRef _iap;
        private Zenmetor.ContractKiller3.Model.IAPRewardRef _rewardRef;
        private string _price;
        private System.Action _onCancel;
        private System.Action _onOK;

        public static IAPPurchaseRewardDialog Create(IAPPurchaseRewardDialog.Type type, Zenmetor.ContractKiller3.Model.IAPRef iap, Zenmetor.ContractKiller3.Model.IAPRewardRef rewardRef, string price, System.Action onOK, System.Action onCancel)
        {
            IAPPurchaseRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaseRewardDialog;
            dialog._iap = iap;
            dialog._type = type;
            dialog._rewardRef = rewardRef;
            dialog._price = price;
            dialog._onCancel = onCancel;
            dialog._onOK = onOK;

            dialog.Init();

            return dialog;
        }

        public override void Init()
        {
            base.Init();

            // The dots are created here but stay hidden until Fill shows them.
            DotsControl.Create(DotsAmount);
            DotsControl.gameObject.SetActive(false);
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        private void Start()
        {
            Fill();
        }

        private void OnDestroy()
        {
        }

        public void OnScrollValueChange()
        {
            // The horizontal scroll bar's value drives the dot position.
            DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
        }

        public void OnClosePressed()
        {
            // Both callbacks must be set, since each is invoked without a null check.
            Destroy();
            _onCancel();
        }

        public void OnBuyPressed()
        {
            Destroy();
            _onOK();
        }

        public void OnOKPressed()
        {
            Destroy();
            _onOK();
        }

        private void Fill()
        {
            DotsControl.gameObject.SetActive(true);
            // Old plates are cleared first so that a repeated Fill does not stack duplicates.
            Grid.transform.DestroyChildren();

            int plateCount = AddPlates();
            Grid.Reposition();
            ScrollView.ResetPosition();

            // Example: 3 plates with four shifts defined moves the content right by
            // HorzShiftForPlates[2] and hides the dots; 6 plates leave the content unshifted with
            // the dots visible. The count is at least 1, so the index is never negative.
            UpdateDialogForSmallPlatesCount(plateCount);

            BuyButtonLabel.nonLocalizedText = _price;

            SetupDialogType();
        }

        private int AddPlates()
        {
            var storeItemRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>(_iap.Get_store_item_id());
            AddRewardPlate(storeItemRef);

            var itemPackRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.ItemPackRef>(_rewardRef.pack_id);
            foreach (var item in itemPackRef.storeItems)
            {
                AddRewardPlate(item);
            }
            // The +1 counts the IAP's own store item added before the pack items.
            return itemPackRef.storeItems.Count + 1;
        }

        private void UpdateDialogForSmallPlatesCount(int platesCount)
        {
            if (HorzShiftForPlates != null && platesCount <= HorzShiftForPlates.Length)
            {
                ShiftableTransform.localPosition += HorzShiftForPlates[platesCount - 1] * Vector3.right;
                DotsControl.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first match picks the prefab. Each store item
        /// must match one of the five checks, or prefab stays null.
        /// </summary>
        private void AddRewardPlate(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            GameObject prefab = null;
            if (IsPlayerWeapon(storeItemRef))
            {
                prefab = Utils.LoadAndInstantiate(PlayerWeaponPlatePrefabPath);
            }
            else if (IsPlayerCountable(storeItemRef))
            {
                prefab = Utils.LoadAndInstantiate(ConsumablePlatePrefabPath);
            }
            else if (IsDroneWeapon(storeItemRef))
            {
                prefab = Utils.LoadAndInstantiate(DroneWeaponPlatePrefabPath);
            }
            else if (IsCraftPart(storeItemRef))
            {
                prefab = Utils.LoadAndInstantiate(CraftPartPlatePrefabPath);
            }
            else if (IsCurrency(storeItemRef))
            {
                prefab = Utils.LoadAndInstantiate(CurrencyPlatePrefabPath);
            }
            Utils.PlaceUnderAndApplyLayer(prefab, Grid.transform);
            var p = prefab.GetComponent<IAPPurchaseRewardPlate>() as IAPPurchaseRewardPlate;
            p.Init(storeItemRef); 
            p.SetScrollView(ScrollView);
        }

        private static Zenmetor.ContractKiller3.Model.EntityRef GetItemRef(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            return storeItemRef.item;
        }

        private static bool IsPlayerWeapon(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            return GetItemRef(storeItemRef) is Zenmetor.ContractKiller3.Model.PlayerWeaponRef;
        }

        private static bool IsPlayerCountable(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            var item = GetItemRef(storeItemRef);
            // Fused items are kept out of the consumable plate even if they are countable, so they
            // fall through to the later checks.
            if (item is IFusedItemRef)
            {
                return false;
            }

            return (item is Zenmetor.ContractKiller3.Model.ICountableRef) || (item is Zenmetor.ContractKiller3.Model.ArmorRef);
        }

        private static bool IsCurrency(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            return GetItemRef(storeItemRef) is Zenmetor.ContractKiller3.Model.CurrencyRef;
        }

        private static bool IsDroneWeapon(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            return GetItemRef(storeItemRef) is Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef;
        }

        private static bool IsCraftPart(Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef)
        {
            return GetItemRef(storeItemRef) is Zenmetor.ContractKiller3.Model.CraftPartRef;
        }

        private void SetupDialogType()
        {
            // Every group is hidden before the one for the current mode is shown.
            foreach (var t in Groups)
                t.gameObject.SetActive(false);

            Groups[(int)_type].gameObject.SetActive(true);
        }
    }
}
