// Stand-in for the HelpShift support SDK: it sends nothing and only logs the revenue it is told of.
using UnityEngine;

namespace Zenmetor.HelpShift
{
	public class HelpShift
	{
		/// <summary>
		/// The support messages not yet read: none, as nothing is received.
		/// </summary>
		public int NotificationsCount { get; private set; }

		public event System.Action<int> onNotificationsChangeCount;

		public void TrackRevenueInUSD(float price)
		{
			Debug.Log("HelpShift: TrackRevenueInUSD " + price);
		}
	}
}
