/*
 * The event-start version of the VIP level dialog: it loads its own prefab and fills it through
 * the base Init with level 0.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventStartedDialog : VIPEventNewLevelDialog
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventStartedDialog";

        public static VIPEventStartedDialog Create(VIPEventRef eventRef)
        {
            VIPEventStartedDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventStartedDialog;
            dialog.Init(eventRef);
            return dialog;
        }

        protected void Init(VIPEventRef eventRef)
        {
            // Level 0 means the dialog shows the reward for level 0.
            base.Init(eventRef, 0);
        }
    }
}
