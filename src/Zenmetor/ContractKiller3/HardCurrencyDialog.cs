using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the hard currency a watched video earned; claiming it runs the callback, which gives
	/// it, and closes the dialog.
	/// </summary>
	public class HardCurrencyDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/HardCurrencyDialog";

		public LabelLocalization Amount;

		private Action _onClaim;

		public static HardCurrencyDialog Create(int amount, Action onClaim)
		{
			HardCurrencyDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as HardCurrencyDialog;
			dialog.Amount.nonLocalizedText = amount.ToString();
			dialog._onClaim = onClaim;
			dialog.Init();
			return dialog;
		}

		public void OnClaimTapped()
		{
			LangUtils.InvokeEvent(_onClaim);
			Destroy();
		}
	}
}
