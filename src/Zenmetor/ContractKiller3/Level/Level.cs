using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level being built or played: its rooms, in the order they were loaded, and the pool of
	/// its units. It is made with the first room and goes with the level's scene.
	/// </summary>
	public class Level : MonoBehaviour
	{
		private static Level _instance;

		public readonly List<Room> Rooms = new List<Room>();
		public readonly UnitsPool UnitsPool = new UnitsPool();

		public static Level Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("Level").AddComponent<Level>();
				return _instance;
			}
		}
	}
}
