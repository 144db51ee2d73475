using System;
using Services;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Buying an IAP from the app store through Env.iaps (opening its store session first when it
	/// is not open): paid goes on to OnSucceed, with the receipt's validation request passed to
	/// OnValidationQueued as it is queued (NetFlow.CmdQueued); cancelled to OnCanceled; a failed
	/// purchase, or a store session that does not open (-1), to OnTransactionFailed.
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
			Action<Cmd> queued = null;
			queued = cmd =>
			{
				if (cmd is Cmd_validateIAP || cmd is Cmd_IAPValidateGVS || cmd is Cmd_IAPValidateGSS)
				{
					Env.netflow.CmdQueued -= queued;
					LangUtils.InvokeEvent(OnValidationQueued, cmd);
				}
			};
			Env.netflow.CmdQueued += queued;

			Action buy = () => Env.iaps.BuyIAP(_iap,
				() => LangUtils.InvokeEvent(OnSucceed),
				() =>
				{
					Env.netflow.CmdQueued -= queued;
					LangUtils.InvokeEvent(OnCanceled);
				},
				(errorCode, errorMessage) =>
				{
					Env.netflow.CmdQueued -= queued;
					LangUtils.InvokeEvent(OnTransactionFailed, errorCode);
				});

			if (Env.iaps.iapsState == IAPs.IAPsState.OPENED)
			{
				buy();
			}
			else
			{
				Env.iaps.BeginIAPs(buy, () =>
				{
					Env.netflow.CmdQueued -= queued;
					LangUtils.InvokeEvent(OnTransactionFailed, -1);
				});
			}
		}
	}
}
