using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon part that dropped; onClose goes on when the player closes it. The button reads
	/// "Claim" on the last part and "Next" before it.
	/// </summary>
	public class CraftPartRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/CraftPartRewardDialog";

		public LabelLocalization Name;
		public LabelLocalization ButtonLabel;

		private Action _onClose;

		public static CraftPartRewardDialog Create(StoreItemRef part, bool isLast, Action onClose)
		{
			CraftPartRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;
			dialog._onClose = onClose;
			dialog.Name.nonLocalizedText = Strings.GetString(part.Get_lid());
			dialog.ButtonLabel.nonLocalizedText = Strings.GetString(isLast ? "LID_CLAIM" : "LID_NEXT");
			dialog.Init();
			return dialog;
		}

		public void OnClaimTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onClose);
		}
	}
}
