namespace Services
{
	/// <summary>
	/// The names the game goes by on outside services.
	/// </summary>
	public class Ids
	{
		/// <summary>
		/// The PvP leaderboard on the social service.
		/// </summary>
		public string leaderboardReferenceName = "pvp_win_points";
	}
}
