/*
 * A modal dialog for VIP spending rewards: it shows the amount spent and a panel of the reward
 * items built from a plate prefab. On claim it closes. When the reward is exactly one weapon and
 * redirect was requested, it opens the store on that weapon's category and selects the weapon,
 * unless the mystery box is active.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventRewardDialog";

        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

        public LabelLocalization Message;
        public EventRewards RewardForRank;

        private List<StoreItemRef> _storeItems;
        private bool _shouldRedirect;

        public static VIPEventRewardDialog Create(long hcGoal, List<StoreItemRef> storeItems, bool shouldRedirect)
        {
            VIPEventRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventRewardDialog;

            dialog._storeItems = storeItems;
            dialog._shouldRedirect = shouldRedirect;

            dialog.Message.nonLocalizedText = Strings.GetStringFormat("LID_YOU_SPENT_DIGIT", hcGoal);
            // The large plate prefab is loaded here and passed to the rewards panel to build each
            // item.
            dialog.RewardForRank.Init(storeItems, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);

            dialog.Init();
            return dialog;
        }

        public void OnClaimTapped()
        {
            // The dialog is destroyed before any redirect to the store.
            Destroy();

            if (_storeItems.Count == 1)
            {
                StoreItemRef item = _storeItems[0];
                PlayerWeaponRef weapon = item.item as PlayerWeaponRef;

                if (weapon != null && _shouldRedirect)
                {
                    // The store is opened with two callbacks: one sets the weapon's category as
                    // the default, the other selects the weapon.
                    CategoryRef category = Env.play.GetStoreCategoryForWeaponType(weapon.Get_type());

                    if (!CustomAndroidUtils.isMysteryBoxActive)
                        ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
                        {
                            StoreScreen.SetupAsDefault(category.id);
                        }, s => { s.Select(weapon.id); });
                }
            }
        }
    }
}
