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

		/// <summary>
		/// The server environment the build runs against; its lower-case name marks the ad zones
		/// meant for it.
		/// </summary>
		public EnvName envName = EnvName.Production;

		/// <summary>
		/// The signed-in player's Telbeto id, hashed (SHA-1, lower-case hex), as the store knows
		/// the player.
		/// </summary>
		public string telbetoIDHash
		{
			get
			{
				using (var sha = System.Security.Cryptography.SHA1.Create())
				{
					var bytes = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId ?? string.Empty));
					return System.BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
				}
			}
		}
	}
}
