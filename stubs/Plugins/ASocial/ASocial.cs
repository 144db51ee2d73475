// Stand-in for the ASocial plugin (Android game services: leaderboards and Facebook invite messages): it posts nothing and keeps what it is given.
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

public class ASocial_Wrapper
{
	public static readonly ASocial_Wrapper Instance = new ASocial_Wrapper();

	public readonly AndroidGameServices AndroidGameServices = new AndroidGameServices();
}

namespace Zenmetor.Plugins.ASocial
{
	public class AndroidGameServices
	{
		// The invite messages received from Facebook and not yet claimed.
		public readonly List<FacebookEDSMessage> _cachedMessages = new List<FacebookEDSMessage>();

		// The last value posted to each leaderboard.
		public readonly Dictionary<string, long> leaderboards = new Dictionary<string, long>();

		public void UpdateLeaderboardProgress(string leaderboard, long value)
		{
			Debug.Log("ASocial: UpdateLeaderboardProgress " + leaderboard + " " + value);
			leaderboards[leaderboard] = value;
		}
	}

	/// <summary>
	/// A Facebook invite message with the gift it carries.
	/// </summary>
	public class FacebookEDSMessage
	{
		public class Sender
		{
			public string fbId;
		}

		public string messageId;
		public string giftId;
		public Sender from = new Sender();
	}

	public static class Facebook
	{
		// Nobody is signed in to Facebook.
		public static string GetID()
		{
			return string.Empty;
		}

		// A purchase for Facebook's app events; nothing is sent, the purchases are kept (price, currency).
		public static readonly System.Collections.Generic.List<string> purchases = new System.Collections.Generic.List<string>();

		public static void LogPurchase(double price, string currency)
		{
			UnityEngine.Debug.Log("ASocial.Facebook: LogPurchase " + price + " " + currency);
			purchases.Add(price + " " + currency);
		}
	}
}
