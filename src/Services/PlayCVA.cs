using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's video offer part: what the last rewarded offer gave, and its dialog.
	/// </summary>
	public partial class Play
	{
		/// <summary>
		/// The store item that the last rewarded video offer gives; null when it gives none.
		/// </summary>
		public StoreItemRef cvaOfferReward;

		public void UpdateCVAOfferRewardData(CVAOfferRef offer)
		{
			cvaOfferReward = string.IsNullOrEmpty(offer.rewardItemId) ? null : rules.reference.Find<StoreItemRef>(offer.rewardItemId);
		}

		/// <summary>
		/// Shows the free items that the offer gave; the callback runs when the dialog closes.
		/// </summary>
		public void ShowFreeItemsCVARewardDialog(CVAOfferRef offer, Action onClose)
		{
			CVAOfferDialog.Create(offer, CVAOfferDialog.DialogType.REWARD, onClose);
		}
	}
}
