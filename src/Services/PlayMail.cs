using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Services
{
	/// <summary>
	/// Play's mail part: the videos watched with partners, for a currency or a video offer, that
	/// the back end sends as mail, given as the rules give a watched video's reward.
	/// </summary>
	public partial class Play
	{
		/// <summary>
		/// Asks the back end for the mail the partners have sent since the last check.
		/// </summary>
		public void CheckPartnerCurrency()
		{
			Env.cgs.SendCmd_getMail(new Zenmetor.ContractKiller3.Game.Server.Cmd_getMail.Request.Parameters(), response =>
			{
				if (response.mail.Count > 0)
					GameMessenger.Get<Zenmetor.ContractKiller3.MessageMailReceived>().Send(response.mail);
			});
		}

		public void AddPartnerCurrencyFrom(IEnumerable<MailMessage> messages)
		{
			GiveVideoRewardsFrom(messages);
		}

		/// <summary>
		/// A double-reward offer's video doubles the reward of the mission it was watched for;
		/// any other offer's video gives the offer's reward.
		/// </summary>
		public void AddRewardFrom(IEnumerable<MailMessage> messages)
		{
			foreach (MailMessage message in messages)
			{
				if (reference.Find<Zenmetor.ContractKiller3.Model.CVAMissionDoubleRewardRef>(message.product) != null && !string.IsNullOrEmpty(doubleRewardCVAMissionId))
				{
					rules.GiveCVADoubleMissionReward(doubleRewardCVAMissionId);
					doubleRewardCVAMissionId = null;
				}
				else
					GiveVideoRewardsFrom(new[] { message });
			}
		}

		private void GiveVideoRewardsFrom(IEnumerable<MailMessage> messages)
		{
			foreach (MailMessage message in messages)
				rules.GiveUpsightReward(message.product, message.quantity, Env.serverTime.UtcNow);
		}
	}
}
