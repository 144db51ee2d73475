/*
 * The PvP result dialog is created from its prefab and given the duel data and the callback; the
 * title is set to the localized victory or defeat text according to reward.Win, the points label
 * to reward.VictoryPoints, and then Init runs. OnNextTapped destroys the dialog first and then
 * invokes the callback.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The result of a PvP fight: won or lost, and what it gave; onNextTapped goes on when the
	/// player leaves it.
	/// </summary>
	public class ResultPVPDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVPDialog";

		public class ResultDialogData
		{
			public RewardData reward;
			public List<string> droppedItems;
			public bool isRealPvp;
			public OpponentStatsPVP opponentStats;
		}

		public LabelLocalization Title;
		public LabelLocalization VictoryPoints;

		public ResultDialogData data { get; private set; }
		public Action onNextTapped { get; private set; }

		/// <summary>
		/// data and data.reward must not be null, since both are read before Init runs.
		/// </summary>
		public static ResultPVPDialog CreateFromDuel(ResultDialogData data, Action onNextTapped)
		{
			ResultPVPDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultPVPDialog;
			dialog.data = data;
			dialog.onNextTapped = onNextTapped;
			dialog.Title.nonLocalizedText = Strings.GetString(data.reward.Win ? "LID_VICTORY" : "LID_DEFEAT");
			dialog.VictoryPoints.nonLocalizedText = data.reward.VictoryPoints.ToString();
			dialog.Init();
			return dialog;
		}

		public void OnNextTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(onNextTapped);
		}
	}
}
