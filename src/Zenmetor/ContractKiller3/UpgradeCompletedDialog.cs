/*
 * A modal dialog showing a plain message with an upgrade choice and a continue choice. Create
 * loads the prefab, stores the text and the two callbacks, and calls Init. Each tap runs its
 * callback and then destroys the dialog.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class UpgradeCompletedDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedDialog";

        public LabelLocalization Message;

        [HideInInspector] public Action OnUpgrade;
        [HideInInspector] public Action OnContinue;

        public static UpgradeCompletedDialog Create(string message, Action onUpgrade, Action onContinue)
        {
            UpgradeCompletedDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedDialog;
            // Set as non-localized text, so the message is shown exactly as passed.
            dialog.Message.nonLocalizedText = message;
            dialog.OnUpgrade = onUpgrade;
            dialog.OnContinue = onContinue;
            dialog.Init();
            return dialog;
        }

        public void OnUpgradeTapped()
        {
            // The callback runs before Destroy, while the dialog still exists.
            OnUpgrade.InvokeEvent();
            Destroy();
        }

        public void OnContinueTapped()
        {
            OnContinue.InvokeEvent();
            Destroy();
        }
    }
}
