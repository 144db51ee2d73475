namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A member of the player's clan: the player and their rank. Ranks rise with seniority.
	/// </summary>
	public class ClanMemberState
	{
		public enum Rank
		{
			Member,
			Officer,
			ClanLeader,
		}

		public string playerId;
		public Rank rank;
		public zenmetor.Telbeto.PlayerInfo player_info;
		public int level;
		public long vp;
	}
}
