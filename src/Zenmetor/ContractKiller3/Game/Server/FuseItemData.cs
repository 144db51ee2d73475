namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// An item used up to level another up by fusing.
	/// </summary>
	public class FuseItemData
	{
		public string itemId;
		public int inventoryIndex;
		public int count;
	}
}
