using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A player's request to join the clan, with their level and victory points.
	/// </summary>
	public class ClanJoinRequest
	{
		public PlayerInfo playerInfo;
		public int level;
		public long vp;
	}
}
