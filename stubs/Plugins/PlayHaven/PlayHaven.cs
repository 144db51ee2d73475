// A plain stand-in for the PlayHaven ad SDK's content requests: it shows nothing and only logs and keeps what it is told.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.PlayHavenInterface
{
	/// <summary>
	/// The game's PlayHaven placements (Env.playhaven).
	/// </summary>
	public class PlayHaven
	{
		const string Prefix = "PlayHaven: ";

		public void SetNextPlayhavenOnGUI(Action call)
		{
			Debug.Log(Prefix + "SetNextPlayhavenOnGUI");
		}

		public void MissionSuccess(string missionId, int count)
		{
			Debug.Log(Prefix + "MissionSuccess " + missionId + " " + count);
		}

		public void MissionFailure(string missionId, int count)
		{
			Debug.Log(Prefix + "MissionFailure " + missionId + " " + count);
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
