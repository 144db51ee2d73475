namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Kill every enemy: how many were killed.
	/// </summary>
	public class ObjectiveKillAll : Objective
	{
		public int EnemiesKilled { get; set; }
	}

	/// <summary>
	/// Plant the bombs: how many were planted.
	/// </summary>
	public class ObjectivePlantBomb : Objective
	{
		public int BombsPlanted { get; set; }
	}

	/// <summary>
	/// Destroy objects: the summed price of what was destroyed.
	/// </summary>
	public class ObjectiveDestroyObject : Objective
	{
		public float ObjectsDestroyedPrice { get; set; }
	}
}
