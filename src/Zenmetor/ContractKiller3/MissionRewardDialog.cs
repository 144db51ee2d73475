using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The store items a mission's reward gave, in the reward's own dialog prefab when it names
	/// one; onClose goes on when the player claims them.
	/// </summary>
	public class MissionRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "Dialogs/MissionRewardDialog";

		public EventRewards Rewards;

		private Action _onClose;

		public static MissionRewardDialog Create(RewardRef reward, Action onClose)
		{
			MissionRewardDialog dialog = ModalDialog.CreateFrom(string.IsNullOrEmpty(reward.reward_dialog_prefab_path) ? RESOURCE_PATH : reward.reward_dialog_prefab_path) as MissionRewardDialog;
			dialog._onClose = onClose;
			dialog.Rewards.Init(reward.store_items, false, null);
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
