using System;
using Services;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Buying an IAP from the app store: paid goes on to OnSucceed, not paid to OnCanceled.
	/// </summary>
	public class IAPPurchase : NetFlow.Operation
	{
		private readonly IAPRef _iap;

		public Action OnSucceed;
		public Action<Cmd> OnValidationQueued;
		public Action OnCanceled;
		public Action OnDeniedByParentalControl;
		public Action<int> OnTransactionFailed;

		public IAPPurchase(IAPRef iap)
		{
			_iap = iap;
		}

		public override void Execute()
		{
			Billing.Purchase(_iap.Get_product_id(), paid =>
			{
				if (paid)
					LangUtils.InvokeEvent(OnSucceed);
				else
					LangUtils.InvokeEvent(OnCanceled);
			});
		}
	}
}
