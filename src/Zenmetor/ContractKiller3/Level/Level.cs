using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.SentryGun;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level being built or played: its rooms, in the order they were loaded, and the pool of
	/// its units. It is made with the first room and goes with the level's scene. Once loaded it is
	/// played room by room: the player stands at the room's Start node and its turrets wake; when
	/// they are all destroyed the player goes on to the room linked after it.
	/// </summary>
	public class Level : MonoBehaviour, LevelLoadedMessage.ISubscriber
	{
		private static Level _instance;

		public readonly List<Room> Rooms = new List<Room>();
		public readonly UnitsPool UnitsPool = new UnitsPool();

		/// <summary>
		/// The room the player is in; null until the level has loaded.
		/// </summary>
		public Room CurrentRoom { get; private set; }

		public static Level Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("Level").AddComponent<Level>();
				return _instance;
			}
		}

		private void Awake()
		{
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
		}

		/// <summary>
		/// A kill-all objective follows the level's turrets; the player destroyed while the
		/// objective runs makes it a Failure, whatever its kind. The play starts in the first room.
		/// </summary>
		public void OnLevelLoaded()
		{
			var objective = GameplayController.ObjectiveController.Objective;
			var killAll = objective as ObjectiveKillAll;
			if (killAll != null)
				killAll.Follow(Rooms.SelectMany(r => r.SentryGuns).Select(g => g.destructible).ToList());
			GameplayController.PlayerController.Protagonist.destructible.Destroyed += destroyed =>
			{
				if (objective.Result == ObjectiveResult.None)
					objective.Result = ObjectiveResult.Failure;
			};
			foreach (Room room in Rooms)
			{
				foreach (SentryGunUnit gun in room.SentryGuns)
					gun.destructible.Destroyed += destroyed => OnSentryGunDestroyed(room);
			}
			Enter(Rooms[0]);
		}

		/// <summary>
		/// The player goes on from a cleared room while the mission runs.
		/// </summary>
		private void OnSentryGunDestroyed(Room room)
		{
			Room next = Rooms.FirstOrDefault(r => r.PreviousRoom == room);
			if (room == CurrentRoom && next != null && GameplayController.isGameplayActive && room.SentryGuns.All(g => g.destructible.IsDestroyed))
				Enter(next);
		}

		/// <summary>
		/// The room left goes and the room entered shows; the player stands at its Start node and its
		/// turrets wake.
		/// </summary>
		private void Enter(Room room)
		{
			if (CurrentRoom != null)
				CurrentRoom.gameObject.SetActive(false);
			CurrentRoom = room;
			room.gameObject.SetActive(true);
			Transform start = room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)).transform;
			GameplayController.PlayerController.transform.position = start.position;
			GameplayController.PlayerController.transform.rotation = start.rotation;
			foreach (SentryGunUnit gun in room.SentryGuns)
				gun.Alert();
		}
	}
}
