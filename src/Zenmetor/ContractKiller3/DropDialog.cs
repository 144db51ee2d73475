using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The items that dropped, under a title; onClose goes on when the player claims them.
	/// </summary>
	public class DropDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/DropDialog";

		public LabelLocalization Title;
		public EventRewards Rewards;

		private Action _onClose;

		public static DropDialog Create(List<StoreItemRef> items, bool showAmounts, string title, Action onClose)
		{
			DropDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as DropDialog;
			dialog._onClose = onClose;
			dialog.Title.nonLocalizedText = title;
			dialog.Rewards.Init(items, showAmounts, null);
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
