/*
 * Extends the Play service with server-backed reward claims and subscription checks. Facebook gift
 * messages and subscriber currency grants go to the server behind a modal wait dialog, and the
 * rules are updated in the callback. Currency and experience changes reported by the rules are
 * relayed through the game messenger. A subscription counts as active when the game state holds an
 * entry with a matching product id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins.ASocial;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		public IClientRuntimeReference reference;
		public PlayRules rules;

		public class PVPEventRewardPrefsSave{
			public string rewardId;
			public long rank;
			public string eventId;
			public bool isClanEvent;
		}

		/// <summary>
		/// Sends every message id in one request. Only an "OK" result clears the cached social
		/// messages and grants each message's gift item. onComplete receives the response whatever
		/// the result.
		/// </summary>
		public void ClaimFBRewards(IEnumerable<FacebookEDSMessage> msgs, Action<Cmd_fbReceive.Response> onComplete)
		{
			List<string> messageIdsLst = new List<string>();
			foreach (var msg in msgs) {
				messageIdsLst.Add (msg.messageId);
			}
			var request = new Cmd_fbReceive.Request.Parameters
			{
				facebookId = Facebook.GetID(),
				messageIDs = messageIdsLst
			};
			DialogWait.ShowModal();
			Env.cgs.SendCmd_fbReceive(request, resp =>
			{
				DialogWait.HideModal();

				if (resp.result == "OK")
				{
					ASocial_Wrapper.Instance.AndroidGameServices._cachedMessages.Clear ();

					// msgs is enumerated a second time here, so it must yield the same messages as
					// when the ids were collected.
					foreach (var msg in msgs) {
						// Give Reward
						var itemRef = this.rules.reference.Find<StoreItemRef>(msg.giftId);
						PlayRulesFacebook.GiveFacebookReward (Env.store, itemRef, EventSource.FbInvite);
						Env.gameAnalytics.SOC_FB_INVITE_ACCEPT(msg.from.fbId);
					}
				}

				LangUtils.InvokeEvent(onComplete, resp);
			});
		}

		/// <summary>
		/// The rules changed a currency's balance: its subscribers hear the new amount.
		/// </summary>
		public void OnCurrencyAmountChanged(string currencyId, long amount)
		{
			GameMessenger.Get<CurrencyAmountChangedMessage>().Send(currencyId, amount);
		}

		/// <summary>
		/// The rules changed the player's experience: its subscribers hear the new amount.
		/// </summary>
		public void OnExperienceChanged(int exp)
		{
			GameMessenger.Get<MessageExperienceChanged>().Send(exp);
		}

		public bool IsSubscriptionActive(SubscriptionRef subRef)
		{
			return IsSubscriptionActive(subRef.iap_ref);
		}

		public bool IsSubscriptionActive(IAPRef iapRef)
		{
			if(iapRef == null)
			{
				return false;
			}

			SubscriptionState subscriptionState = rules.gameState.subscriptions.Find(s => s.productId == iapRef.product_id);
			return subscriptionState != null;
		}

		public bool IsSubscriptionGroupActive(SubscriptionRef subRef)
		{
			// An entry with no IAP reference stays in the group but never counts as active,
			// because the IAP overload returns false for null.
			return GetSubscriptionsGroup(subRef.group_index).Any(s => IsSubscriptionActive(s));
		}

		public List<SubscriptionRef> GetSubscriptionsGroup(int group_index)
		{
			// Amazon builds filter by Amazon availability and all other builds by Android; the
			// result is sorted with SubscriptionRef.OrderAccending.
			PlatformType platformType = AJavaTools.Properties.IsBuildAmazon() ? PlatformType.Amazon : PlatformType.Android;

			return reference.GetAll<SubscriptionRef>().Where(s => s.group_index == group_index &&
			                                                      (s.iap_ref == null || RefUtils.IsIAPAvailableForPlatform(s.iap_ref, platformType))).OrderBy(s => SubscriptionRef.OrderAccending(s)).ToList();
		}

		public void OnClanItemAdded(string id, long amount, EventSource eventSource)
		{
		}

		public class ClanWarSeasonPrefsSave{
			public string rewardId;
			public long rank;
			public string eventId;
		}

		public void AddSubscribersHC(int amount){
			DialogWait.ShowModal();
			// The grant is applied as soon as the response arrives, without inspecting it, and is
			// stamped with the server clock's current UTC time.
			Env.cgs.SendCmd_SubsValidate(new Cmd_SubsValidate.Request.Parameters(){HCAmount=amount},
				(Cmd_SubsValidate.Response resp) => {
					DialogWait.HideModal();
					rules.AddHCBySubs(amount, Env.serverTime.UtcNow);
				});
		}
	}
}
