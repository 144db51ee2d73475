using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Kill every enemy: how many were killed.
	/// </summary>
	public class ObjectiveKillAll : Objective
	{
		public int EnemiesKilled { get; set; }

		/// <summary>
		/// Follows the play: while the objective runs, each enemy destroyed counts as killed and
		/// the last one makes it a Success.
		/// </summary>
		public void Follow(ICollection<Zenmetor.Destructible.Destructible> enemies)
		{
			foreach (var enemy in enemies)
			{
				enemy.Destroyed += destroyed =>
				{
					if (Result != ObjectiveResult.None)
						return;
					EnemiesKilled++;
					if (EnemiesKilled == enemies.Count)
						Result = ObjectiveResult.Success;
				};
			}
		}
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
