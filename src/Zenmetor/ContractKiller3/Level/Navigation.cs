using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The nav mesh the level's units walk on: one is loaded at a time, and each room has its
	/// pivot on it.
	/// </summary>
	public static class Navigation
	{
		private static readonly Dictionary<string, NavigationPivot> _pivots = new Dictionary<string, NavigationPivot>();

		/// <summary>
		/// Null when none is loaded.
		/// </summary>
		public static string LoadedNavMesh { get; private set; }

		public static void Load(string navMesh)
		{
			LoadedNavMesh = navMesh;
			_pivots.Clear();
		}

		public static void Release()
		{
			LoadedNavMesh = null;
			_pivots.Clear();
		}

		/// <summary>
		/// The room's pivot on the loaded nav mesh, the same one each time; null with no nav mesh.
		/// </summary>
		public static NavigationPivot GetPivotForRoom(string room)
		{
			if (LoadedNavMesh == null)
				return null;
			NavigationPivot pivot;
			if (!_pivots.TryGetValue(room, out pivot))
			{
				pivot = new NavigationPivot(LoadedNavMesh);
				_pivots.Add(room, pivot);
			}
			return pivot;
		}
	}

	/// <summary>
	/// Where a room sits on a nav mesh.
	/// </summary>
	public class NavigationPivot
	{
		public NavigationPivot(string navMesh)
		{
			NavMesh = navMesh;
		}

		public string NavMesh { get; private set; }
	}
}
