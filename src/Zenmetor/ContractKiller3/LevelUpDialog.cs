using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's new level and its reward; onNext goes on when the player leaves it.
	/// </summary>
	public class LevelUpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/LevelUpDialog";

		public int level { get; private set; }
		public RewardRef reward { get; private set; }
		public Action onNext { get; private set; }

		public static LevelUpDialog Create(int level, RewardRef reward, Action onNext)
		{
			LevelUpDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as LevelUpDialog;
			dialog.level = level;
			dialog.reward = reward;
			dialog.onNext = onNext;
			dialog.Init();
			return dialog;
		}

		public void OnNextTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(onNext);
		}
	}
}
