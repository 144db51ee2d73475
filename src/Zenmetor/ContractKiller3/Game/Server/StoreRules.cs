namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The store's rules, which PlayRules applies.
	/// </summary>
	public class StoreRules
	{
	}
}
