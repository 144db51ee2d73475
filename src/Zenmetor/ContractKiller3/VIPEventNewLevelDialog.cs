/*
 * A modal dialog for reaching a VIP event level. Init starts the event countdown if a timer entry
 * exists and shows the level title and the level's top reward. A weapon reward shows its type,
 * stars, name and power. Any other item shows only an amount above 1 and hides the weapon block.
 * The view button closes the dialog and opens the VIP event screen.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;


namespace Zenmetor.ContractKiller3 {
public class VIPEventNewLevelDialog : ModalDialogContent
{
    private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventNewLevelDialog";

    public LabelLocalization Title;
    public WatchdogTimerPlate Timer;
    public LabelLocalization Congrats;
    public StoreItemIcon Icon;
    public GameObject WeaponBlock;
    public BaseWeaponPlate IconSelector;
    public ItemStarsPlate StarsPlate;
    public LabelLocalization Name;
    public LabelLocalization Power;
    public LabelLocalization Amount;
    public GameObject Exclusive;
    
    public static VIPEventNewLevelDialog Create(VIPEventRef eventRef, int level) {
        VIPEventNewLevelDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventNewLevelDialog;
        dialog.Init(eventRef, level);
        return dialog;
    }
    
    public void OnViewEventTapped()
    {
        Destroy();
        // The dialog is destroyed before the screen switch.
        ScreensManager.Instance.SwitchTo<VIPEventScreen>();
    }

    protected void Init(VIPEventRef eventRef, int level)
    {
        // With a null event or no watchdog entry, the timer is left as it was.
        WatchdogItem item = eventRef == null ? null : Env.watchdog.GetItem(eventRef.id);

        if (item != null)
            Timer.Init(item);

        VIPEventRewardRef reward = Env.play.GetTopVIPRewardForLevel(level);

        Title.nonLocalizedText = Strings.GetString(reward.lid_level);
        // Congrats may be unassigned in the prefab; the other fields are used without a null
        // check.
        if (Congrats != null)
        {
            Congrats.nonLocalizedText = Strings.GetStringFormat("LID_NEW_VIP_LEVEL", Strings.GetString(reward.lid_level));
        }

        // Only the first store item of the reward is shown, so the reward needs at least one.
        StoreItemRef store = reward.store_items[0];
        PlayerWeaponRef weapon = store.item as PlayerWeaponRef;
        
        UIUtil.InitItemIconWithStoreItem(Icon, store);

        if (weapon != null)
        {
            Amount.gameObject.SetActive(false);
            IconSelector.Init(weapon.Get_type());
            StarsPlate.SetCount(weapon);
            Name.nonLocalizedText = Strings.GetString(weapon.lid);
            Power.nonLocalizedText = weapon.power.ToShortString();
        }
        else
        {
            // The amount is shown only above 1, for example "X3".
            Amount.gameObject.SetActive(store.Get_amount() > 1);
            if (store.Get_amount() > 1)
            {
                Amount.nonLocalizedText = string.Format("X{0}", store.Get_amount());
            }

            WeaponBlock.SetActive(false);
        }

        Exclusive.SetActive(reward.exclusive);

        // The base Init runs after all fields are filled.
        base.Init();
    }
}
}
