/*
 * Shows a purchase amount on a button and reports presses to a receiver. Init must run first: it
 * stores the currency, amount and receiver that OnPressed passes back through IReceiver, and that
 * SetLocked(false) uses to restore the amount text.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
using Model;


public class ButtonBuy : MonoBehaviour
{
    public  interface IReceiver
    {
        void OnBuyButtonPressed(CurrencyRef currency, long number);
    }

#region Subobjects

    public LabelLocalization Number;
    public GameObject        SCIcon;
    public GameObject        HCIcon;
    public GameObject        TCIcon;
    public GameObject        FCIcon;
	public GameObject        SCBackground;
    public GameObject        HCBackground;
    public GameObject        TCBackground;
    public GameObject        FCBackground;
#endregion

#region Fields

    private CurrencyRef      _currency;
    private long             _number;
    public IReceiver         _receiver;

#endregion

#region Work methods

    public void  Init(CurrencyRef currency, long number, IReceiver receiver)
    {
        _currency = currency;
        _number = number;
        _receiver = receiver;
        SetCurrency(_currency);
        SetNumber(_number);
    }

#endregion

#region Event handlers

    public void OnPressed()
    {
        _receiver.OnBuyButtonPressed(_currency, _number);
    }

#endregion

#region Public methods

    /// <summary>
    /// Locking replaces the amount text with the LID_LOCKED string. Unlocking rewrites the text
    /// from the stored _number, so Init must have run first for the right value to show.
    /// </summary>
    public  void  SetLocked(bool locked)
    {
        if (locked)
        {
            Number.nonLocalizedText = Localization.Strings.GetString("LID_LOCKED");
        }
        else
        {
            SetNumber(_number);
        }
    }

#endregion

#region Private workers

    private  void  SetCurrency(CurrencyRef currency)
    {
    }

    private  void  SetNumber(long number)
    {
        Number.nonLocalizedText = UIUtil.ToShortString(number);
    }

#endregion

}

}
