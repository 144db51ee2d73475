using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// The player's achievement progress: each step processed waits until Flush reports it.
	/// </summary>
	public class Achievements : Service
	{
		private readonly List<KeyValuePair<AchievementType, string>> _pending = new List<KeyValuePair<AchievementType, string>>();

		public void Process(AchievementType type, string value)
		{
			_pending.Add(new KeyValuePair<AchievementType, string>(type, value));
		}

		public void Flush()
		{
			foreach (var step in _pending)
				Debug.Log("Achievements: " + step.Key + " " + step.Value);
			_pending.Clear();
		}
	}
}
