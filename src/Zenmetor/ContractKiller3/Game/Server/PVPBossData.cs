namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The opponent of a PvP mission, as the server gives it: its support drone, null for none.
	/// </summary>
	public class PVPBossData
	{
		public SupportDroneData64 drone_data;
	}
}
