namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Where something the player gets comes from, as the rules and the analytics tell it.
	/// </summary>
	public enum EventSource
	{
		Store,
		Game,
		Tutorial,
		VIP,
		Bracket,
		PVP,
		PVPBracket,
		ClanWarSeason,
		FbInvite,
	}
}
