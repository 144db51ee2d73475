using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One period of a subscription group: its period, its price and whether the player has it. A
	/// tap selects it: the select action runs, then the plate shows as selected.
	/// </summary>
	public class SubscriptionPeriodPlate : MonoBehaviour
	{
		public enum State
		{
			AVAILABLE,
			SELECTED
		}

		public LabelLocalization periodLabel;
		public LabelLocalization priceLabel;
		public GameObject activeBadge;

		private IAPRef _iap;
		private Action<IAPRef> _onSelect;

		public State state { get; private set; }

		public void Init(SubscriptionRef subscription, IAPRef iap, Action<IAPRef> onSelect)
		{
			_iap = iap;
			_onSelect = onSelect;
			periodLabel.nonLocalizedText = Strings.GetString(subscription.lid_period_short);
			priceLabel.nonLocalizedText = Env.iaps.GetPriceOfIAP(iap);
			activeBadge.SetActive(Env.play.IsSubscriptionActive(subscription));
			SetState(State.AVAILABLE);
		}

		public void SetState(State newState)
		{
			state = newState;
		}

		public void Select()
		{
			_onSelect(_iap);
			SetState(State.SELECTED);
		}

		private void OnClick()
		{
			Select();
		}
	}
}
