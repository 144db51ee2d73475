namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Base of the records placed in a tree of the game's progress, such as missions.
	/// </summary>
	public class TreeNodeRef : EntityRef
	{
	}
}
