using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Two buy buttons, one for each price of the item (the second only when it has one); a tap
	/// raises onBuy with that button's currency and price.
	/// </summary>
	public class TwoPricePlate : MonoBehaviour
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/TwoPricePlate";

		public GameObject MainButton;
		public LabelLocalization MainPrice;
		public GameObject SecondaryButton;
		public LabelLocalization SecondaryPrice;

		public event Action<string, long> onBuy;

		private IStoreItemPriceInfoProvider _price;

		public static TwoPricePlate Create(Transform root)
		{
			GameObject go = Utils.LoadAndInstantiate(RESOURCE_PATH);
			go.PlaceUnderAndApplyLayer(root);
			return go.GetComponent<TwoPricePlate>();
		}

		public void Init(IStoreItemPriceInfoProvider price)
		{
			_price = price;
			MainPrice.nonLocalizedText = UIUtil.ToShortString(price.GetMainPrice());
			bool secondary = !string.IsNullOrEmpty(price.GetSecondaryPriceCurrency());
			SecondaryButton.SetActive(secondary);
			if (secondary)
				SecondaryPrice.nonLocalizedText = UIUtil.ToShortString(price.GetSecondaryPrice());
		}

		public void OnMainPressed()
		{
			onBuy.InvokeEvent(_price.GetMainPriceCurrency(), _price.GetMainPrice());
		}

		public void OnSecondaryPressed()
		{
			onBuy.InvokeEvent(_price.GetSecondaryPriceCurrency(), _price.GetSecondaryPrice());
		}
	}
}
