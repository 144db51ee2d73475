using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A buy button showing a price (in the currency it is given). A tap hands the currency and price to the
	/// buy action and disables the button until SetEnabledForBuying; a tap that bought nothing (it opened the bank or
	/// the network error) leaves it enabled.
	/// </summary>
	public class StoreBuyButton : MonoBehaviour
	{
		public UIWidget Widget;
		public LabelLocalization PriceLabel;

		private CurrencyRef _currency;
		private long _price;
		private Action<CurrencyRef, long> _onBuy;
		private bool _enabledForBuying;

		public void InitRegular(CurrencyRef currency, long price, Action<CurrencyRef, long> onBuy)
		{
			_currency = currency;
			_price = price;
			_onBuy = onBuy;
			PriceLabel.nonLocalizedText = UIUtil.ToShortString(price);
			SetEnabledForBuying();
		}

		public void SetEnabledForBuying()
		{
			_enabledForBuying = true;
		}

		public void SetEnabled(bool enabled)
		{
			_enabledForBuying = enabled;
		}

		private void OnClick()
		{
			if (!_enabledForBuying)
			{
				return;
			}

			_enabledForBuying = false;
			_onBuy(_currency, _price);
			// A tap with too little currency opens the bank instead of buying, or offline the network
			// error: the button works again for when the player has the money.
			if (FindObjectOfType<BankDialog>() != null || Env.networkWatchdog.dialog != null)
				SetEnabledForBuying();
		}
	}
}
