using UnityEngine;

namespace Services
{
	/// <summary>
	/// Flags of the device kept across runs, in PlayerPrefs.
	/// </summary>
	public class StaticData
	{
		public bool RateMeShowed
		{
			get { return PlayerPrefs.GetInt("RATE_ME_SHOWED", 0) != 0; }
			set { PlayerPrefs.SetInt("RATE_ME_SHOWED", value ? 1 : 0); }
		}

		/// <summary>
		/// Whether the last mission played was completed.
		/// </summary>
		public bool LastMissionCompleted
		{
			get { return PlayerPrefs.GetInt("LAST_MISSION_COMPLETED", 0) != 0; }
			set { PlayerPrefs.SetInt("LAST_MISSION_COMPLETED", value ? 1 : 0); }
		}
	}
}
