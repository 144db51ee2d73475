using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// The player's clan, through its rules.
	/// </summary>
	public class Clan : Service
	{
		public readonly ClanRules rules = new ClanRules();
	}
}
