// Part of the game's server stand-in: Telbeto, the back end's connection and the signed-in player.

using System;
using UnityEngine;

namespace zenmetor.Telbeto
{
	public class PlayerInfo
	{
		public string playerId;
		public string nickName;
	}

	/// <summary>
	/// The connection to the back end. Connected from the start, with the device's player signed
	/// in; a test takes it down with SetConnected(false).
	/// </summary>
	public class Telbeto
	{
		private static Telbeto _instance;
		private bool _connected = true;

		public static Telbeto Instance
		{
			get { return _instance ?? (_instance = new Telbeto()); }
		}

		/// <summary>
		/// The signed-in player: a stable id for the device.
		/// </summary>
		public PlayerInfo playerInfo = new PlayerInfo { playerId = "player-" + SystemInfo.deviceUniqueIdentifier, nickName = "Agent" };

		/// <summary>
		/// When the back end was last heard from; null before it ever was.
		/// </summary>
		public DateTime? lastHeartBeatTime;

		public event Action OnTelbeToDisconnect;

		public bool IsConnectionEstablished()
		{
			return _connected;
		}

		/// <summary>
		/// Going down raises OnTelbeToDisconnect; coming back up counts as a heartbeat.
		/// </summary>
		public void SetConnected(bool connected)
		{
			bool wasConnected = _connected;
			_connected = connected;
			if (connected)
				HeartBeat();
			else if (wasConnected && OnTelbeToDisconnect != null)
				OnTelbeToDisconnect();
		}

		public void HeartBeat()
		{
			lastHeartBeatTime = DateTime.UtcNow;
		}
	}
}
