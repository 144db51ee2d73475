/*
 * A modal dialog listing upgraded parameters, one row each, showing the name, the old value, ">"
 * and the new value, stacked and centred vertically. Create stores the list before calling Init,
 * because Init builds the rows from it. The template row serves as the first row and is cloned for
 * the rest.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UpgradeCompletedWideDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedWideDialog";
        public GameObject pairNameValue;
        private List<UpgradedParameter> _upgradedParameters;

        public static UpgradeCompletedWideDialog Create(List<UpgradedParameter> parameters)
        {
            UpgradeCompletedWideDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedWideDialog;
            dialog._upgradedParameters = parameters;
            dialog.Init();
            return dialog;
        }

        public override void Init()
        {
            base.Init();
            
            if (pairNameValue != null && _upgradedParameters != null && _upgradedParameters.Count > 0)
            {
                // Each row is 100 units tall with a 10-unit gap between rows: 3 rows give 320.
                float height = _upgradedParameters.Count*100 + (_upgradedParameters.Count - 1)*10;

                foreach (var p in _upgradedParameters)
                {
                    // IndexOf finds the first match by equality, so an entry that appears twice
                    // gets the same index and both write to the same row.
                    var index = _upgradedParameters.IndexOf(p);
                    var pairObj = index == 0 ? pairNameValue : Utils.Instantiate(pairNameValue);

                    var labels = pairObj.GetComponentsInChildren<LabelLocalization>();
                    foreach (var label in labels)
                    {
                        // Each label's role is picked from its name, case-insensitively. The
                        // checks run in order, so a label whose name contains "name" is always
                        // treated as the name label.
                        if (label.name.ToLower().Contains("name"))
                        {
                            label.nonLocalizedText = p.p_name;
                        }
                        else if (label.name.ToLower().Contains("valueleft"))
                        {
                            label.nonLocalizedText = p.p_val_last.ToShortString();
                        }
                        else if (label.name.ToLower().Contains("valueright"))
                        {
                            label.nonLocalizedText = p.p_val_curr.ToShortString();
                        }
                        else if (label.name.ToLower().Contains("sign"))
                        {
                            label.nonLocalizedText = ">";
                        }
                    }

                    Utils.PlaceUnder(pairObj, pairNameValue.transform.parent);
                    // y = height/2 - index*110 - 60. With 3 rows, the rows land at 100, -10 and
                    // -120.
                    pairObj.transform.localPosition = new Vector3(0, height/2-index*110-100/2-10, 0);
                }
            }
        }

        public class UpgradedParameter
        {
            public string p_name;
            public long p_val_last;
            public long p_val_curr;
        }

        public void OnContinueTapped()
        {
            Destroy();
        }
    }
}
