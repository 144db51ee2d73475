// The device's internet connection status, read from the engine's reachability, with an event on each change.
using System;
using UnityEngine;

namespace Zenmetor.Platform
{
	public static class Networking
	{
		public enum InternetConnectionStatus
		{
			Unknown,
			Offline,
			Online
		}

		static InternetConnectionStatus lastStatus = InternetConnectionStatus.Unknown;

		/// <summary>Raised when a read or a poll sees a status other than the last one seen.</summary>
		public static event Action<InternetConnectionStatus> onConnectionStatusChanged;

		/// <summary>Offline when the engine reports the internet not reachable, else Online.</summary>
		public static InternetConnectionStatus connectionStatus
		{
			get { return Read(); }
		}

		/// <summary>Reads the status, so that a change is reported even when nobody reads it; called each frame.</summary>
		public static void Poll()
		{
			Read();
		}

		static InternetConnectionStatus Read()
		{
			InternetConnectionStatus status = Application.internetReachability == NetworkReachability.NotReachable
				? InternetConnectionStatus.Offline
				: InternetConnectionStatus.Online;
			// The first read (from Unknown) only records the status. The last status is updated before
			// the event, so a handler that reads the status again does not raise it a second time.
			bool changed = lastStatus != InternetConnectionStatus.Unknown && status != lastStatus;
			lastStatus = status;
			if (changed)
			{
				Action<InternetConnectionStatus> handler = onConnectionStatusChanged;
				if (handler != null)
				{
					handler(status);
				}
			}
			return status;
		}
	}
}
