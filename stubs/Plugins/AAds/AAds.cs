// Stand-in for the AAds ad plugin (global AAds_Wrapper: video ads and the offer wall; Zenmetor.Plugins.AAds.SponsorPay and
// AAds.Tapjoy: offer walls): plain, it shows nothing; it logs and keeps what it is asked (requests); no video is ever preloaded
// but for the zones that a test's own call puts in readyZones.
using System.Collections.Generic;
using UnityEngine;

public class AAds_Wrapper
{
	public static readonly AAds_Wrapper Instance = new AAds_Wrapper();
	public static bool buttonCVAPressed;
	public static readonly List<string> requests = new List<string>();
	public static readonly HashSet<string> readyZones = new HashSet<string>();

	public static void Reset()
	{
		requests.Clear();
		readyZones.Clear();
		buttonCVAPressed = false;
	}

	public static void Log(string request)
	{
		Debug.Log("AAds: " + request);
		requests.Add(request);
	}

	public bool IsVideoAdPreloaded(string zoneId)
	{
		return zoneId != null && readyZones.Contains(zoneId);
	}

	public void PreloadVideoAd(string zoneId)
	{
		Log("PreloadVideoAd " + zoneId);
	}

	public void ShowCVAVideoAd(string offerId, string zoneId)
	{
		Log("ShowCVAVideoAd " + offerId + " " + zoneId);
	}

	public void showDirectFreeVideos()
	{
		Log("showDirectFreeVideos");
	}

	public void LaunchFreeCredits()
	{
		Log("LaunchFreeCredits");
	}
}

namespace Zenmetor.Plugins.AAds
{
	public static class SponsorPay
	{
		public static void LaunchOfferWall()
		{
			AAds_Wrapper.Log("SponsorPay.LaunchOfferWall");
		}
	}
}

namespace AAds
{
	public static class Tapjoy
	{
		public static void Launch(bool showOffers)
		{
			AAds_Wrapper.Log("Tapjoy.Launch " + showOffers);
		}
	}
}
