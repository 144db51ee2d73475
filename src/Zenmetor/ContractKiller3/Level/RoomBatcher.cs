using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Combines a room's still meshes into static batches.
	/// </summary>
	public static class RoomBatcher
	{
		public static void Batch(Room room)
		{
			StaticBatchingUtility.Combine(room.gameObject);
		}
	}
}
