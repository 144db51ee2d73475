/*
 * Shows a body skin store item on top of the StoreScreenContent base, which supplies
 * currentStoreItem, the buy-button list, the player and clan levels, and the refresh and
 * activation lifecycle. Activation subscribes to leaderboard and watchdog-expiry messages, then
 * fills the name, banner icon and description before updating craft parts and buttons.
 * Deactivation unsubscribes from all of them. UpdateButtons uses ownership, craftability, redirect
 * settings, unlock levels and bundle availability to decide which controls are shown or enabled.
 * Buying and equipping go through Env.play, then refresh the panel and notify the owner. Clear
 * unloads the skin's DLC pack when the next item does not share it and the equipped skin does not
 * use it.
 */
namespace Zenmetor.ContractKiller3
{
    using System;

    using DLC.AssetBundlePack;

    using Zenmetor.ContractKiller3.Custom;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.ContractKiller3.Unity;
    using Zenmetor.Localization;
    using UnityEngine;
            
    public class StoreScreenContentSkin : StoreScreenContent,
        Message.ISubscriber,
        MessageLeaderboardsUpdated.ISubscriber,
        MessageLocalWatchdogItemExpired.ISubscriber
    {
        #region inspector

        public LabelLocalization ItemName;
        public Color PowerColor;
        public Color UpgradedPowerColor;

        public GameObject ParametersBlock;

        public LabelLocalization DescriptionLabel;

        public GameObject EquipButton;
        public GameObject EquippedPlate;

        public GameObject CraftButton;

        public GameObject RedirectButton;
        public LabelLocalization RedirectButtonLabel;

        public LabelLocalization OrLabel;
        public LabelLocalization InfoLabel;

        public GameObject LockedPlate;
        public LabelLocalization LockedLabel;

        public Transform TopButtonPosition;
        public Transform BottomButtonPosition;

        public Transform CraftProgressOffset;

        public Transform IconContainer;

        #endregion

        #region members

        /// <summary>
        /// Cleared and then possibly set by GetRedirectInfo on each UpdateButtons call; OnRedirect
        /// invokes it.
        /// </summary>
        private Action _redirect;

        /// <summary>
        /// Created once in Awake, so UpdateCraftParts can rely on it.
        /// </summary>
        private CraftProgressPlate _craftProgressPlate;

        #endregion

        #region implementation of StoreScreenAbstractContent interface

        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            return storeItem.item is PlayerBodySkinRef
                && !storeItem.Get_coming_soon();
        }

        #endregion

        #region implementation of StoreScreenContent

        protected override void OnRefresh()
        {
            // The base refresh runs first, then the craft plate and buttons are rebuilt from the
            // current state.
            base.OnRefresh();

            UpdateCraftParts();
            UpdateButtons();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // These subscriptions are paired with UnsubscribeFromAll in OnDeactivate.
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);


            var playerBodySkinRef = currentStoreItem.item as PlayerBodySkinRef;
            ItemName.nonLocalizedText = Env.play.GetLocalizedName(currentStoreItem);

            // Old icons are always removed, so an unavailable bundle leaves the container empty.
            IconContainer.DestroyChildren();

            // hide icon if bundle content is not available
            if (IsBundleContentAvailable())
            {
                var icon = Utils.LoadAndInstantiate(playerBodySkinRef.storeBannerPrefab);
                Utils.PlaceUnderAndApplyLayer(icon, IconContainer);
            }
            
            DescriptionLabel.nonLocalizedText = Strings.GetString(playerBodySkinRef.lid_description);

            UpdateCraftParts();
            UpdateButtons();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Decides whether the current skin's DLC pack can be released when switching to nextItem.
        /// </summary>
        protected override void Clear(StoreItemRef nextItem)
        {
            base.Clear(nextItem);

            if (currentStoreItem == null)
            {
                return;
            }

            var playerBodySkinRef = currentStoreItem.item as PlayerBodySkinRef;
            if (playerBodySkinRef == null)
            {
                return;
            }

            // Reopening the same skin or moving to any item in the same pack keeps the pack
            // loaded.
            if (nextItem != null && nextItem.item.id == playerBodySkinRef.id)
            {
                return;
            }

            if (nextItem != null && nextItem.item is IPackRef
                && (nextItem.item as IPackRef).pack_id == playerBodySkinRef.pack_id)
            {
                return;
            }

            var inventory = Env.play.rules.gameState.Inventory;
            PlayerBodySkinRef equippedBodySkinRef = Env.play.reference.Get<PlayerBodySkinRef>(inventory.GetEquippedBodySkin());

            // Example: leaving a skin from pack A while the equipped skin uses pack B unloads A.
            // If the equipped skin also uses A, or the skin has no pack id, nothing is unloaded.
            if (!string.IsNullOrEmpty(playerBodySkinRef.pack_id) 
                && playerBodySkinRef.pack_id != equippedBodySkinRef.pack_id)
            {
                Env.dlc.dlc.TryUnloadPack(playerBodySkinRef.pack_id);
            }
        }

        protected override Transform GetBuyButtonPosition()
        {
            // Returns the top position while the list is empty and the bottom one once it holds
            // any button.
            return _buyButtons.Count > 0 ? BottomButtonPosition : TopButtonPosition;
        }

        protected override void OnBuy(string currency, long price)
        {
            // Buy is passed as the callback, so the purchase steps run only if TryToBuy invokes
            // it.
            Env.play.TryToBuy(currentStoreItem, currency, price, true, Buy);
        }

        /// <summary>
        /// Order matters: the purchase is recorded before equipping, and the refresh and
        /// notification follow so they show the new ownership. The bought message is sent last with
        /// the item id and currency.
        /// </summary>
        protected void Buy(StoreItemRef item, string currency, long price, bool withConversion)
        {
            Env.play.BuyBodySkin(item, currency, price, withConversion);
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
            GameMessenger.Get<MessageItemBought>()
                .Send((string)item.id, currency);
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();

            _craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
        }

        private void UpdateCraftParts()
        {
            _craftProgressPlate.Init(currentStoreItem);
        }

        private void UpdateButtons()
        {
            var bodySkinItemId = currentStoreItem.item.id;

            InventoryData inventory = Env.play.rules.gameState.Inventory;
            bool isOwned = inventory.HasBodySkin(bodySkinItemId);
            bool isEquipped = string.Equals(inventory.GetEquippedBodySkin(), bodySkinItemId);

            bool isCraftable = Env.store.CanBeCrafted(currentStoreItem);
            // Ingredients are only checked for items that have a craft path.
            bool abilityEnough = isCraftable && Env.store.IsEnoughIngredients(currentStoreItem.craftRecipe);

            _redirect = null;
            bool showRedirect = false;
            // A redirect is considered only for unowned items that cannot be crafted right now,
            // and only when they are craftable or have redirect enabled. GetRedirectInfo makes the
            // final call and supplies the label and action.
            if (!isOwned && !abilityEnough)
            {
                if (isCraftable || currentStoreItem.Get_redirect_enabled())
                {
                    string labelText;
                    showRedirect = GetRedirectInfo(currentStoreItem, out labelText, out _redirect);
                    RedirectButtonLabel.nonLocalizedText = labelText;
                }
            }

            RedirectButton.SetActive(showRedirect);

            // For craftable items with no redirect, the label says either that all parts are
            // gathered or that crafting is unavailable.
            if (showRedirect == false && isCraftable)
            {
                InfoLabel.nonLocalizedText = abilityEnough
                    ? Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW")
                    : Strings.GetString("LID_CRAFT_PART_UNAVAILABLE");
            }
            else
            {
                InfoLabel.nonLocalizedText = string.Empty;
            }

            int unlockLevel = Services.Play.GetUnlockLevel(currentStoreItem);
            int unlockClanLevel = Services.Play.GetUnlockClanLevel(currentStoreItem);
            
            // Example: an unlock level of 10 against a player level of 7 locks the item. The level
            // message takes precedence over the clan-level message when both apply.
            bool isLockedLevel = unlockLevel > _level;
            bool isLockedClanLevel = unlockClanLevel > _clanLevel;

            // Owned items, redirected items and craftable items never show the locked plate.
            bool showLockedPlate = !isOwned
                && (isLockedLevel || isLockedClanLevel)
                && !showRedirect && !isCraftable;

            LockedPlate.SetActive(showLockedPlate);

            if (showLockedPlate)
            {
                if (isLockedLevel)
                {
                    LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", unlockLevel);
                }
                else
                {
                    LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", unlockClanLevel);
                }

                HideBuyButtons();
            }
            else if (Env.store.CanBeAdded(bodySkinItemId, string.Empty) &&
                     !showRedirect &&
                     !isCraftable)
            {
                // Buy buttons appear only when the store allows adding the skin and neither a
                // redirect nor crafting applies.
                GenerateBuyButtons();
            }
            else
            {
                HideBuyButtons();
            }

            bool showEquipButton = isOwned && !isEquipped;
            EquipButton.SetActive(showEquipButton);
            // The equip button is enabled here, and HideAllControls may disable it again below.
            SetButtonEnabled(EquipButton, true);

            EquippedPlate.SetActive(isEquipped);

            CraftButton.SetActive(isCraftable);
            SetButtonEnabled(CraftButton, abilityEnough);

            // The "or" label separates two price options and appears only when exactly two buy
            // buttons exist.
            OrLabel.gameObject.SetActive(_buyButtons.Count == 2);

            // This runs last, so missing bundle content overrides every visibility choice above.
            if (!IsBundleContentAvailable())
            {
                HideAllControls();
            }
        }

        protected override void HideBuyButtons()
        {
            base.HideBuyButtons();
            OrLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Plates are hidden, while the craft, equip and buy buttons stay visible but disabled.
        /// </summary>
        private void HideAllControls()
        {
            EquippedPlate.SetActive(false);
            LockedPlate.SetActive(false);
            SetButtonEnabled(CraftButton, false);
            SetButtonEnabled(EquipButton, false);

            _buyButtons.ForEach(b => b.SetEnabled(false));
        }

        protected override void OnEquipPressed()
        {
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
        }

        private void EquipIfPossible()
        {
            EquipIfPossible(currentStoreItem.item.id, currentStoreItem.inventoryIndex);
        }

        /// <summary>
        /// Equipping is silently skipped when the store disallows it or the bundle content is not
        /// available.
        /// </summary>
        private void EquipIfPossible(string item_id, int inventory_index)
        {
            var canBeEquipped = Env.store.CanItemBeEquipped(item_id, inventory_index);
            if (canBeEquipped && IsBundleContentAvailable())
            {
                Env.play.EquipItem(item_id, inventory_index);
            }
        }

        protected override void OnCraftPressed()
        {
            // Crafting is refused without a recipe or enough ingredients.
            if (currentStoreItem.craftRecipe == null || Env.store.IsEnoughIngredients(currentStoreItem.craftRecipe) == false)
            {
                return;
            }

            // The item is captured before crafting so that its id and category can be used for
            // navigation afterwards.
            var storeItem = currentStoreItem;
            var categoryId = storeItem.Get_category_id();
            if (storeItem.item is PlayerWeaponRef)
            {
                // for craft we need real category for weapons (not Parts category)
                var weaponRef = storeItem.item as PlayerWeaponRef;
                categoryId = Env.play.GetStoreCategoryForWeaponType(weaponRef.Get_type()).id;
            }

            Env.play.CraftItem(currentStoreItem);

            // go to store and highlight
            if (ScreensManager.Instance.GetCurrentScreen() is StoreScreen &&
                StoreScreen.displaySettings.categoryId == categoryId)
            {
                (ScreensManager.Instance.GetCurrentScreen() as StoreScreen).SelectAfterUpdate(storeItem.item.id);
            }
            else
            {
                // Otherwise the store is opened on the computed category, and the crafted item is
                // selected after it updates.
                ScreensManager.Instance.SwitchTo<StoreScreen>(
                    s => StoreScreen.SetupAsDefault(categoryId),
                    s => s.SelectAfterUpdate(storeItem.item.id));
            }
        }

        public void OnRedirect()
        {
            _redirect.InvokeEvent();
        }

        public void OnLeaderboardsUpdated()
        {
            Refresh();
        }

        public void OnLocalWatchdogItemExpired(string itemId)
        {
            // Refreshes only when the expired watchdog id matches the chapter that locks the
            // current item.
            if (currentStoreItem != null && string.Equals(currentStoreItem.Get_locked_by_chapter(), itemId))
            {
                Refresh();
            }
        }
    }
}
