// Stand-in for the AJavaTools Android plugin (native UI strings): there are no Android resources, so a string is its fallback.
namespace AJavaTools
{
	public static class UI
	{
		// The native string resource of that name; the stand-in has none and gives the first fallback (the name without one).
		public static string GetString(string name, string[] fallback)
		{
			return fallback != null && fallback.Length > 0 ? fallback[0] : name;
		}

		// The native progress spinner: there is none to stop.
		public static void StopIndeterminateProgress()
		{
		}
	}
}

namespace AJavaTools
{
	public static class Properties
	{
		// The build is never the Amazon store's.
		public static bool IsBuildAmazon()
		{
			return false;
		}

		// The build is Google Play's.
		public static bool IsBuildGoogle()
		{
			return true;
		}
	}
}

namespace AJavaTools
{
	public static class Internet
	{
		// The engine's reachability (Application.internetReachability).
		public static UnityEngine.NetworkReachability GetNetworkReachability()
		{
			return UnityEngine.Application.internetReachability;
		}
	}
}
