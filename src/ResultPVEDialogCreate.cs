using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

/// <summary>
/// The result of a mission, as Play opens it. ResultPVEDialog.cs (held out) declares the whole
/// dialog; this file goes once that one joins the build.
/// </summary>
public class ResultPVEDialog : ModalDialogContent
{
	private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVEDialog";

	public bool win { get; private set; }
	public RewardRef reward { get; private set; }
	public List<string> droppedItems { get; private set; }
	public Action onNextTapped { get; private set; }

	public static ResultPVEDialog Create(bool win, RewardRef reward, List<string> droppedItems, Action onNextTapped)
	{
		ResultPVEDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultPVEDialog;
		dialog.win = win;
		dialog.reward = reward;
		dialog.droppedItems = droppedItems;
		dialog.onNextTapped = onNextTapped;
		dialog.Init();
		return dialog;
	}
}
