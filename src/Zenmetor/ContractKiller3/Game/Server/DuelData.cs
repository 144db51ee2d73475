namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The duel being fought: the opponent's player id.
	/// </summary>
	public class DuelData
	{
		public string opponentId;
	}
}
