// A plain stand-in for the PlayHaven ad SDK's content requests: it shows nothing and only logs and keeps what it is told.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.PlayHavenInterface
{
	/// <summary>
	/// The game's PlayHaven placements (Env.playhaven): whether the next game-launch placement is
	/// to be skipped, and how many pending requests were cancelled.
	/// </summary>
	public class PlayHaven
	{
		const string Prefix = "PlayHaven: ";

		public bool skipNextGameLaunch { get; private set; }
		public int cancelledRequests { get; private set; }

		// The call to make at the next OnGUI, and the mission placements asked for, in order.
		public Action nextOnGUI { get; private set; }
		public readonly List<string> placements = new List<string>();

		public void SetNextPlayhavenOnGUI(Action call)
		{
			nextOnGUI = call;
		}

		public void MissionSuccess(string missionId, int count)
		{
			Debug.Log(Prefix + "MissionSuccess " + missionId + " " + count);
			placements.Add("MissionSuccess " + missionId + " " + count);
		}

		public void MissionFailure(string missionId, int count)
		{
			Debug.Log(Prefix + "MissionFailure " + missionId + " " + count);
			placements.Add("MissionFailure " + missionId + " " + count);
		}

		public int gameLaunches { get; private set; }

		public void GameLaunch()
		{
			Debug.Log(Prefix + "GameLaunch");
			gameLaunches++;
		}

		public void SkipNextGameLaunch()
		{
			Debug.Log(Prefix + "SkipNextGameLaunch");
			skipNextGameLaunch = true;
		}

		// The bank's opening and closing, counted.
		public int bankLaunches { get; private set; }
		public int bankCloses { get; private set; }

		public void BankLaunch()
		{
			Debug.Log(Prefix + "BankLaunch");
			bankLaunches++;
		}

		public void BankClose()
		{
			Debug.Log(Prefix + "BankClose");
			bankCloses++;
		}

		public void CancelRequest()
		{
			Debug.Log(Prefix + "CancelRequest");
			cancelledRequests++;
		}

		// The IAP events it is told of, in order ("IAPCanceled", "IapTracking <product> <result>").
		public readonly List<string> iapEvents = new List<string>();

		public void IAPCanceled()
		{
			Debug.Log(Prefix + "IAPCanceled");
			iapEvents.Add("IAPCanceled");
		}

		public void SendIapTrackingRequest(string productId, PurchaseResult result)
		{
			Debug.Log(Prefix + "SendIapTrackingRequest " + productId + " " + result);
			iapEvents.Add("IapTracking " + productId + " " + result);
		}
	}

	public enum PurchaseResult
	{
		Bought,
		Cancel,
		Error,
	}
}
