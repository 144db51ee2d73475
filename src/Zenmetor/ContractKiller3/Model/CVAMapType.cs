using System;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Where a mission-reward video offer applies: the game mode and the range of its map. An
	/// offer names any combination, and matches a map that shares one of its flags.
	/// </summary>
	[Flags]
	public enum CVAMapType
	{
		PVEMission = 1,
		PVPDuel = 2,
		ShortRangePVERoomSet = 4,
		LongRangePVERoomSet = 8,
		ShortRangePVEDuel = 16,
		LongRangePVEDuel = 32
	}
}
