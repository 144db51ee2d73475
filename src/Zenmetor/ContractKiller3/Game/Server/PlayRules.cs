using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The game's rules over the catalogue and the player's state.
	/// </summary>
	public class PlayRules
	{
		public IReference reference;
		public StoreRules storeRules;
		public GameState gameState;

		public PlayRules(IReference reference, StoreRules storeRules, GameState gameState)
		{
			this.reference = reference;
			this.storeRules = storeRules;
			this.gameState = gameState;
		}
	}
}
