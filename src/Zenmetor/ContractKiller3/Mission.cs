using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A mission as it is played: its record and, in PvP, the opponent's data.
	/// </summary>
	public class Mission
	{
		public MissionRef Ref;
		public PVPBossData pvpBossData;
	}
}
