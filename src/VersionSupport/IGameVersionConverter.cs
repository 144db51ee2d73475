using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace VersionSupport
{
	/// <summary>
	/// Upgrades a saved player's state to the next version of its format.
	/// </summary>
	public interface IGameVersionConverter
	{
		GameState Convert(GameState gameState, IReference reference);
	}
}
