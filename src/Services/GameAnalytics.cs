using System.Collections.Generic;
using Analytics;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ZenmetorAnalytic;

namespace Services
{
	/// <summary>
	/// The game's own analytics events: each is logged and kept in order as its name and values,
	/// so that it can be read back.
	/// </summary>
	public class GameAnalytics : Service
	{
		/// <summary>
		/// The tutorial's held-back events: nothing in this build holds one back, so
		/// TryProcessQueue has none to send.
		/// </summary>
		public class Tutorial
		{
			public void TryProcessQueue()
			{
			}
		}

		/// <summary>
		/// The link URLs acted on.
		/// </summary>
		public class DeepLinking
		{
			private readonly GameAnalytics _owner;

			public DeepLinking(GameAnalytics owner)
			{
				_owner = owner;
			}

			public void Process(string screen, string select)
			{
				_owner.Record("DEEP_LINK " + screen + " " + select);
			}
		}

		/// <summary>
		/// The clan officers' actions.
		/// </summary>
		public class ClanAnalytics
		{
			private readonly GameAnalytics _owner;

			public ClanAnalytics(GameAnalytics owner)
			{
				_owner = owner;
			}

			public void MemberKickedOut()
			{
				_owner.Record("CLAN__MemberKickedOut");
			}

			public void InvitationToClanSent()
			{
				_owner.Record("CLAN__InvitationToClanSent");
			}

			public void ApplicationDeclined()
			{
				_owner.Record("CLAN__ApplicationDeclined");
			}

			public void Promoted(ClanMemberState.Rank rank)
			{
				_owner.Record("CLAN__Promoted " + rank);
			}

			public void Demoted(ClanMemberState.Rank rank)
			{
				_owner.Record("CLAN__Demoted " + rank);
			}
		}

		public readonly List<string> events = new List<string>();
		public readonly Tutorial tutorial;
		public readonly DeepLinking deepLinking;
		public readonly ClanAnalytics clanAnalytics;

		public GameAnalytics()
		{
			tutorial = new Tutorial();
			deepLinking = new DeepLinking(this);
			clanAnalytics = new ClanAnalytics(this);
		}

		private void Record(string e)
		{
			Debug.Log("GameAnalytics: " + e);
			events.Add(e);
		}

		/// <summary>
		/// The video-ad offer shown was left unwatched.
		/// </summary>
		public void Clear_CVA_AD()
		{
			Record("Clear_CVA_AD");
		}

		public void ECO__ITEM_SOURCE(StoreItemRef item, EventSource source, string detail = null, WeaponUpgradeRef upgrade = null, PlayerWeaponRef weapon = null)
		{
			Record("ECO__ITEM_SOURCE " + item.id + " " + source + (upgrade != null ? " " + upgrade.id + " " + weapon.id : ""));
		}

		public void PROG__MISSION_ENDED(bool win, bool pvp)
		{
			Record("PROG__MISSION_ENDED " + win + " " + pvp);
		}

		public void ECO__EvolutionTrapItem_Step_Consume(EvolveRef evolve, StoreItemRef item, string currency, long price)
		{
			Record("ECO__EvolutionTrapItem_Step_Consume " + evolve.id + " " + item.id + " " + currency + " " + price);
		}

		public void ECO__EvolutionTrapItem_Step_Fuse(StoreItemRef item)
		{
			Record("ECO__EvolutionTrapItem_Step_Fuse " + item.id);
		}

		public void ECO__RobotEvolve(string robotId, RobotEvolveRef previousStep)
		{
			Record("ECO__RobotEvolve " + robotId + " " + (previousStep == null ? string.Empty : (string)previousStep.id));
		}

		public void ECO__FuseItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			Record("ECO__FuseItem " + item.id + " " + inventoryIndex + " " + fuseItems.Count + " " + currency);
		}

		public void SOC_FB_BRAG(Facebook.BragType type)
		{
			Record("SOC_FB_BRAG " + type);
		}

		public void SOC_FB_INVITE_ACCEPT(string fbId)
		{
			Record("SOC_FB_INVITE_ACCEPT " + fbId);
		}

		public void IAPS__PURCHASE_CLICKED(IAPContext context)
		{
			Record("IAPS__PURCHASE_CLICKED " + context.iap.id);
		}

		public void IAPS__PURCHASE_CANCELED(IAPContext context)
		{
			Record("IAPS__PURCHASE_CANCELED " + context.iap.id);
		}

		/// <summary>
		/// The player opens a bank; the context names no IAP yet.
		/// </summary>
		public void IAPS__ADD_CURRENCY_BTN_CLICKED(IAPContext context)
		{
			Record("IAPS__ADD_CURRENCY_BTN_CLICKED");
		}

		public void IAP_ADD_SUBSCRIPTION(IAPContext context)
		{
			Record("IAP_ADD_SUBSCRIPTION");
		}

		public void NAV__NAVIGATION(string name)
		{
			Calculator.Navigate(name);
			Record("NAV__NAVIGATION " + name);
		}

		/// <summary>
		/// An IAP event of the given name with its value; the four detail strings may be null.
		/// </summary>
		public void IAPADD__CUSTOM(string eventName, string detail1, string detail2, string detail3, string detail4, int value)
		{
			Record(eventName + " " + value);
		}

		/// <summary>
		/// The id the device is known by to analytics.
		/// </summary>
		public string GetDeviceAnalyticId()
		{
			return UnityEngine.SystemInfo.deviceUniqueIdentifier;
		}

		public void TrackRevenue(IAPContext context)
		{
			Record("TrackRevenue " + (context.iap == null ? string.Empty : (string)context.iap.id));
		}

		/// <summary>
		/// A video watched for its hard currency bonus.
		/// </summary>
		public void AD__AD_CONVERSION(int amount)
		{
			Record("AD__AD_CONVERSION " + amount);
		}

		/// <summary>
		/// A video offer rewarded through the ad network.
		/// </summary>
		public void AD__AD_CONVERSION(CVAOfferRef offer, string network)
		{
			Record("AD__AD_CONVERSION " + offer.id + " " + network);
		}

		/// <summary>
		/// A video ad shown by the partner, for the placement named.
		/// </summary>
		public void AD__AD_DISPLAY(AD_Partners partner, string placement)
		{
			Record("AD__AD_DISPLAY " + partner + " " + placement);
		}

		/// <summary>
		/// A rewarded video watched to its end.
		/// </summary>
		public void RegisterEndWatchingVideo()
		{
			Record("AD__END_WATCHING_VIDEO");
		}
	}
}
