namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A duel's result that the player may brag about: its mail, the opponent, and whether it was
	/// shared.
	/// </summary>
	public class BragData
	{
		public string mailId;
		public string opponentId;
		public bool shared;
	}
}
