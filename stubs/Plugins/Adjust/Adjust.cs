// Stand-in for the Adjust attribution SDK (Zenmetor.Plugins.AStats.Adjust): sends nothing; it logs the revenue it is told of.
using UnityEngine;

namespace Zenmetor.Plugins.AStats
{
	public static class Adjust
	{
		public static void TrackRevenueInUsd(decimal amount)
		{
			Debug.Log("Adjust: TrackRevenueInUsd " + amount);
		}
	}
}
