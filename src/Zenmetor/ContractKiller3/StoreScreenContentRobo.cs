/*
 * Shows a robot store item and its upgrade state, reading every value from an IInfoProvider. Init
 * takes only robot items that are not marked coming soon, re-initializes the panel's own
 * RobotStoreInfoProvider with the item and hands it to SetInfoProvider. SetInfoProvider moves the
 * itemChanged subscription to the new provider and calls Refresh. Refresh rebuilds labels, stars,
 * craft progress, the icon and the buy, redirect, locked and max-level blocks. When the provider
 * raises itemChanged, the panel refreshes and then calls the callback given to Init; buy buttons
 * and the redirect button call back into the provider's Upgrade and Redirect.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using DLC.AssetBundlePack;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.ContractKiller3.UI;
    using Zenmetor.Localization;
    using UnityEngine;

    public class StoreScreenContentRobo : StoreScreenContentAbstract
    {
        #region Inspector

        public LabelLocalization itemName;
        public LabelLocalization itemPower;
        public LabelLocalization itemMaxPower;
        public LabelLocalization abilityDescription;
        public LabelLocalization redirectLabel;
        public LabelLocalization youHaveNRobotsMsg;

        public ItemStarsPlate stars;

        public Transform bannerRoot;
        public Transform buyButtonsRoot;
        public ProgressBarParametersPlate parametersRoot;
        public Transform craftPartsRoot;
        public GameObject redirectButton;
        public GameObject maxLevelReachedBlock;
        public GameObject lockedBlock;
        public GameObject powerBlock;

        public Shader notAvailableShader;

        #endregion

        #region members

        /// <summary>
        /// Set by Init and called after every refresh that itemChanged triggers.
        /// </summary>
        private Action _onRefreshInvoked;

        /// <summary>
        /// Created on the first Refresh under craftPartsRoot and reused afterwards.
        /// </summary>
        private CraftProgressPlate _craftPartPlate;

        #endregion

        /// <summary>
        /// Extends IUpgradeParametersInfoProvider so the same provider object can also be passed to
        /// parametersRoot.Init.
        /// </summary>
        public interface IInfoProvider : IUpgradeParametersInfoProvider
        {
            event Action itemChanged;

            string GetRedirectText();
            IStoreItemPriceInfoProvider GetItemPrice();
            bool IsItemLocked();
            string GetItemName();
            long GetItemPower();
            long GetItemMaxPower();
            float GetItemTier();
            GameObject GetItemIconPrefab();
            string GetAbilityDescription();
            long GetPartsCount();
            long GetRequiredPartsCountForEvolve();
            void Upgrade(string currency);
            void Redirect();
        }

        /// <summary>
        /// A single instance per panel, re-initialized by Init for each robot item rather than
        /// replaced.
        /// </summary>
        private readonly RobotStoreInfoProvider _roboInfoProvider = new RobotStoreInfoProvider();
        private IInfoProvider _infoProvider;
        private TwoPricePlate _buyButtons;
        private UITexture _itemTexture;

        #region public functiions

        public void SetInfoProvider(IInfoProvider infoProvider)
        {
            // This is a reference comparison, so passing the current provider again only refreshes
            // and does not subscribe OnItemChanged a second time.
            bool isProviderChanged = _infoProvider != infoProvider;

            if (_infoProvider != null)
            {
                if (isProviderChanged)
                {
                    _infoProvider.itemChanged -= OnItemChanged;
                }
            }

            _infoProvider = infoProvider;
            // Refresh runs before subscribing, so the handler never fires for the initial render.
            Refresh();

            if (isProviderChanged)
            {
                _infoProvider.itemChanged += OnItemChanged;
            }
        }

        #endregion

        #region implementing StoreScreenContent

        public override bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public override void Init(StoreItemRef item, Status status, Action onRefreshInvoked, Action<StoreItemRef> onReopenInvoked)
        {
            // Items meant for other panels are ignored, and the previous provider and callback
            // stay in place.
            if (!IsForStoreItem(item))
            {
                return;
            }

            _roboInfoProvider.Init(item);
            _onRefreshInvoked = onRefreshInvoked;
            SetInfoProvider(_roboInfoProvider);
        }

        /// <summary>
        /// The SC-buy, craft and equip overrides are accepted and ignored by this panel.
        /// </summary>
        public override void SetSCBuyOverride(Action scBuyOverride)
        {
        }

        public override void SetCraftOverride(Action<StoreScreenContent> craftOverride)
        {
        }

        public override void SetEquipOverride(Action<StoreScreenContent> equipOverride)
        {
        }

        #endregion

        public override void Refresh()
        {
            // Nothing can be drawn until SetInfoProvider has supplied a provider.
            if (_infoProvider == null)
            {
                return;
            }

            if (_craftPartPlate == null)
            {
                _craftPartPlate = CraftProgressPlate.Create(craftPartsRoot);
            }

            // The buttons are created only once, so OnUpgrade is subscribed to onBuy only once.
            if (_buyButtons == null)
            {
                _buyButtons = TwoPricePlate.Create(buyButtonsRoot);
                _buyButtons.onBuy += OnUpgrade;
            }

            long itemPower = _infoProvider.GetItemPower();
            long itemMaxPower = _infoProvider.GetItemMaxPower();
            // Max level counts only when power equals the maximum exactly.
            bool itemMaxPowerReached = itemPower == itemMaxPower;

            {
                itemName.nonLocalizedText = _infoProvider.GetItemName();
                this.itemPower.nonLocalizedText = UIUtil.ToShortString(itemPower);
                this.itemMaxPower.nonLocalizedText = UIUtil.ToShortString(itemMaxPower);
                abilityDescription.nonLocalizedText = _infoProvider.GetAbilityDescription();

                stars.SetCount(_infoProvider.GetItemTier());
            }

            // The cast happens before the division, so 3 parts of 4 gives 0.75 instead of 0. A
            // required count of 0 gives Infinity, or NaN when the part count is also 0.
            float craftRatio = (float) _infoProvider.GetPartsCount()/_infoProvider.GetRequiredPartsCountForEvolve();
            {
                _craftPartPlate.ChangeProgress(craftRatio, craftRatio);

                long partsCount = _infoProvider.GetPartsCount();
                _craftPartPlate.ChangeInfo(Strings.GetString("LID_CRAFT_PARTS_FOUND"), partsCount, partsCount, _infoProvider.GetRequiredPartsCountForEvolve());
            }

            // The icon is rebuilt on every refresh, and _itemTexture is cleared so it can only
            // point at the new icon.
            bannerRoot.DestroyChildren();
            _itemTexture = null;

            GameObject itemPrefab = _infoProvider.GetItemIconPrefab();
            GameObject itemIcon = Utils.Instantiate(itemPrefab);

            if (itemIcon != null)
            {
                _itemTexture = itemIcon.GetComponentInChildren<UITexture>();
                Utils.PlaceUnderAndApplyLayer(itemIcon, bannerRoot);
            }

            // The price is pushed to the buttons only while an upgrade is still possible.
            if (!itemMaxPowerReached)
            {
                _buyButtons.Init(_infoProvider.GetItemPrice());
            }

            bool showRedirectButton = false;
            // Example: 5 parts of 4 required gives a ratio of 1.25, which enables the buttons when
            // not at max power. With 2 of 4 the redirect text is fetched instead.
            bool showBuyButtons = craftRatio >= 1f && !itemMaxPowerReached;

            if (!showBuyButtons)
            {
                string redirectText = _infoProvider.GetRedirectText();
                showRedirectButton = !string.IsNullOrEmpty(redirectText);
                redirectLabel.nonLocalizedText = redirectText;
            }

            {
                // At max level the redirect is hidden even when the provider returns text.
                showRedirectButton = showRedirectButton && !itemMaxPowerReached;
                bool showCraftProgressPlate =
                    !itemMaxPowerReached
                    && !_infoProvider.IsItemLocked();

                // The gray shader is applied only to the icon instantiated in this call.
                if (_infoProvider.IsItemLocked())
                {
                    SetShaderToGray();
                }

                redirectButton.SetActive(showRedirectButton);
                _buyButtons.gameObject.SetActive(showBuyButtons);
                _craftPartPlate.gameObject.SetActive(showCraftProgressPlate);
                // The flag tells the parameter bars whether an upgrade can currently be bought.
                parametersRoot.Init(_infoProvider, showBuyButtons);
            }

            maxLevelReachedBlock.SetActive(itemMaxPowerReached);
            lockedBlock.SetActive(_infoProvider.IsItemLocked());
            powerBlock.SetActive(!_infoProvider.IsItemLocked());

            // At max level the message number is the current part count.
            if (itemMaxPowerReached)
            {
                youHaveNRobotsMsg.nonLocalizedText =
                    Strings.GetStringFormat("LID_YOU_HAVE_N_ROBOTS", _infoProvider.GetPartsCount());
            }
        }

        public override void Activate()
        {
            gameObject.SetActive(true);

            // Opening this panel also switches the currency display to Elite mode.
            GameMessenger.Get<MessageCurrencyMode>()
            .Send(MessageCurrencyMode.Mode.Elite);
        }

        public override void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            return storeItem.item is RobotRef && !storeItem.Get_coming_soon();
        }

        public void OnCheatResetRobots()
        {
        }

        public void OnCheatAdd1Part()
        {
        }

        private void OnItemChanged()
        {
            Refresh();
            // The owner is notified only after the panel itself has refreshed.
            _onRefreshInvoked.InvokeEvent();
        }

        public void OnRedirect()
        {
            _infoProvider.Redirect();
        }

        /// <summary>
        /// The price is ignored, and the provider performs the upgrade with the chosen currency.
        /// </summary>
        private void OnUpgrade(string currency, long price)
        {
            _infoProvider.Upgrade(currency);
        }

        /// <summary>
        /// Does nothing when no icon with a UITexture was created.
        /// </summary>
        private void SetShaderToGray()
        {
            if (_itemTexture != null)
            {
                _itemTexture.shader = notAvailableShader;
            }
        }
    }
}
