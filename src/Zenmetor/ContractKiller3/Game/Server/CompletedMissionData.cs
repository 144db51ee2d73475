using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A completed mission, as saves before 6.0.0 list them.
	/// </summary>
	public class CompletedMissionData
	{
		public string Id;
	}

	/// <summary>
	/// A completed mission that can be played again, with when it was completed.
	/// </summary>
	public class CompletedRepeatableMissionData : CompletedMissionData
	{
		public DateTime CompletionTime;
	}
}
