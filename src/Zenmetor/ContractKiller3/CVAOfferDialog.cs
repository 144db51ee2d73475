using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The dialog of a video offer: WAIT while the reward of a watched video is on its way,
	/// REWARD for the item the offer gave (Play's CVA offer reward data). Its button runs the
	/// callback and closes it.
	/// </summary>
	public class CVAOfferDialog : ModalDialogContent
	{
		public enum DialogType
		{
			WAIT,
			REWARD,
		}

		const string RESOURCE_PATH = "GUI/Common/Prefabs/CVAOfferDialog";

		public LabelLocalization Reward;

		[HideInInspector]
		public DialogType type;

		private Action _onClose;

		public static CVAOfferDialog Create(CVAOfferRef offer, DialogType type, Action onClose = null)
		{
			CVAOfferDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CVAOfferDialog;
			dialog.type = type;
			dialog._onClose = onClose;

			StoreItemRef item = type == DialogType.REWARD ? Env.play.cvaOfferReward : null;
			dialog.Reward.gameObject.SetActive(item != null);
			if (item != null)
				dialog.Reward.nonLocalizedText = Env.play.GetLocalizedName(item);

			dialog.Init();
			return dialog;
		}

		public void OnOKTapped()
		{
			LangUtils.InvokeEvent(_onClose);
			Destroy();
		}
	}
}
