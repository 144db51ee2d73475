using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where a room's door stands: the door prefab is placed here when the level is built.
	/// </summary>
	public class DoorSpawnPoint : MonoBehaviour
	{
		public string doorPrefabPath;

		public void Spawn()
		{
			GameObject door = Utils.LoadAndInstantiate(doorPrefabPath);
			if (door != null)
				door.PlaceUnder(transform);
		}
	}
}
