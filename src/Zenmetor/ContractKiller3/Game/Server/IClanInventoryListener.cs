namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Told of each item that the clan's inventory gains.
	/// </summary>
	public interface IClanInventoryListener
	{
		void OnClanItemAdded(string id, long amount, EventSource eventSource);
	}
}
