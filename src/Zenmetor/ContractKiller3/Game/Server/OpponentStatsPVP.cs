namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The power of a PvP opponent's weapons.
	/// </summary>
	public class OpponentStatsPVP
	{
		public long sniperPower;
		public long assaultPower;
	}
}
