using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SS
{
	/// <summary>
	/// A room's action that spawns enemies of its classes and types on its spawn nodes.
	/// </summary>
	public class Action_Spawn : MonoBehaviour
	{
		public List<EnemySpawnNode> spawnNodes = new List<EnemySpawnNode>();
		public List<string> enemyClasses = new List<string>();
		public List<string> enemyTypes = new List<string>();

		public List<EnemySpawnNode> GetSpawnNodes()
		{
			return spawnNodes;
		}

		public List<string> GetEnemyClasses()
		{
			return enemyClasses;
		}

		public List<string> GetEnemyTypes()
		{
			return enemyTypes;
		}

		/// <summary>
		/// The enemy at the index is replaced by the given type.
		/// </summary>
		public void OverrideEnemy(string enemyType, int index)
		{
			enemyTypes[index] = enemyType;
		}
	}

	/// <summary>
	/// Spawns the mission's specialists of its classes on its own spawn nodes.
	/// </summary>
	public class Action_SpawnSpecialistsByTypeOnNodes : Action_Spawn
	{
		public void AddEnemy(string enemyType)
		{
			enemyTypes.Add(enemyType);
		}
	}

	/// <summary>
	/// Spawns the mission's specialists of its classes on the nodes of its node set.
	/// </summary>
	public class Action_SpawnSpecialistsByTypeOnSet : Action_Spawn
	{
		public void AddEnemy(string enemyType)
		{
			enemyTypes.Add(enemyType);
		}
	}
}
