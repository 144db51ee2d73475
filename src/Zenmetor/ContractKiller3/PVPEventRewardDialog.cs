/*
 * The dialog is created from its prefab and given the reward, event type and finish callback, then
 * Init runs and only after that is onOpen invoked; OnOKTapped destroys the dialog and then invokes
 * onFinish.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A PvP event's reward reached; onFinish goes on when the player has seen it.
	/// </summary>
	public class PVPEventRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRewardDialog";

		public PVPEventRewardRef reward { get; private set; }
		public EventType eventType { get; private set; }
		public Action onFinish { get; private set; }

		public static void CreatePopupsForReward(PVPEventRewardRef reward, Action onOpen, Action onFinish, EventType eventType)
		{
			PVPEventRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRewardDialog;
			dialog.reward = reward;
			dialog.eventType = eventType;
			dialog.onFinish = onFinish;
			dialog.Init();
			LangUtils.InvokeEvent(onOpen);
		}

		public void OnOKTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(onFinish);
		}
	}
}
