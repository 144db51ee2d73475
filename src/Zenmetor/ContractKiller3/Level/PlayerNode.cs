namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A node of the player's way through a room: where the player comes in, or leaves.
	/// </summary>
	public class PlayerNode : UnitNode
	{
		public enum NodeType
		{
			Start,
			Finish
		}

		public NodeType type;
	}
}
