using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where a room's door stands: the door prefab is placed here when the level is built.
	/// </summary>
	public class DoorSpawnPoint : MonoBehaviour
	{
		public string doorPrefabPath;

		public GameObject Door { get; private set; }

		public void Spawn()
		{
			Door = Utils.LoadAndInstantiate(doorPrefabPath);
			if (Door != null)
				Door.PlaceUnder(transform);
		}
	}
}
