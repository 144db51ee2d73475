namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's state, kept by the client and the server alike.
	/// </summary>
	public class GameState
	{
		public TutorialData TutorialData;
	}
}
