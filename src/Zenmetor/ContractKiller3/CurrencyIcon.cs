using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The icon of a currency: its sprite is "icon_currency_" and the currency's id.
	/// </summary>
	public class CurrencyIcon : MonoBehaviour
	{
		public UISprite sprite;

		public string currencyId { get; private set; }

		public void Init(string currencyId, Action<GameObject> onIconAvailable)
		{
			this.currencyId = currencyId;
			sprite.spriteName = "icon_currency_" + currencyId;
			LangUtils.InvokeEvent(onIconAvailable, gameObject);
		}
	}
}
