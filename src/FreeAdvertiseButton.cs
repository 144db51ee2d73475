/*
 * Shows or hides an advertise object and writes a parameter into its label, prefixed with "x" when
 * the cross flag is set. Activate caches the last parameter and flag so the label is rebuilt only
 * when one of them changes, and Start writes the label once from the initial cached values.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Components;

public class FreeAdvertiseButton : MonoBehaviour
{
    public GameObject advertiseObject;
    public LabelLocalization label;

    private string _parameter = string.Empty;
    private bool _cachedUseCross = true;
    

    public void Start()
    {
        SetDataImpl();
    }


    public void Deactivate()
    {
        if (advertiseObject.activeSelf)
            advertiseObject.SetActive(false);
    }

    /// <summary>
    /// parameter must not be null, since Equals is called on it. Example: Activate(true, "3", true)
    /// sets the label to "x3", and repeating the same call leaves the label as it is.
    /// </summary>
    public void Activate(bool active, string parameter, bool useCross)
    {
        if (!active)
        {
            Deactivate();
        }
        else
        {
            if (!advertiseObject.activeSelf)
                advertiseObject.SetActive(true);

            // The label is redrawn only when the parameter or the cross setting changes.
            if (!parameter.Equals(_parameter) || useCross != _cachedUseCross)
            {
                _parameter = parameter;
                _cachedUseCross = useCross;
                SetDataImpl();
            }
        }
    }

    private void SetDataImpl()
    {
        if (_cachedUseCross)
        {
            label.nonLocalizedText = "x" + _parameter;
        }
        else
        {
            label.nonLocalizedText = _parameter;
        }
    }
}
