using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's own progress: the missions completed and when the leaderboards were synced.
	/// </summary>
	public class PlayerData
	{
		public int Level = 1;

		/// <summary>
		/// The progress through the level toward the next, from 0 to 1.
		/// </summary>
		public float LevelPercent;

		/// <summary>
		/// The energy the player has to play.
		/// </summary>
		public int EnergyBars;

		/// <summary>
		/// Whether the player has the bonus that raises the most energy they can hold.
		/// </summary>
		public bool MaxEnergyBonus;

		/// <summary>
		/// The challenge day (its date) and the challenges started on it.
		/// </summary>
		public DateTime ChallengesDay;
		public int ChallengesTodayCount;

		/// <summary>
		/// How many real-money packs the player has bought.
		/// </summary>
		public int IAPsPurchased;

		public HashSet<string> CompletedMissions = new HashSet<string>();

		/// <summary>
		/// A repeatable mission's id and when it was last completed.
		/// </summary>
		public Dictionary<string, DateTime> CompletedRepeatableMissions = new Dictionary<string, DateTime>();

		/// <summary>
		/// The completed missions as saves before 6.0.0 hold them, in the order completed.
		/// </summary>
		public List<CompletedMissionData> CompletedMissions_02;

		public string LastMissionCompleted;
		public DateTime LastLeaderboardSync;
	}
}
