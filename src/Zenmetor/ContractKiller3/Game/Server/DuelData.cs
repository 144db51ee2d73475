namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The duel being fought: the opponent's player id and the room set of the opponent's base.
	/// </summary>
	public class DuelData
	{
		public string opponentId;
		public string opponentRoomSetId;
	}
}
