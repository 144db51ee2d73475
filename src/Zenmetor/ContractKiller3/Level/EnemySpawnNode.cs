namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A node where an enemy or a turret is spawned.
	/// </summary>
	public class EnemySpawnNode : UnitNode
	{
	}
}
