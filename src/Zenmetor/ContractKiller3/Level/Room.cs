using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The root of a room scene, named after the room's id. A level loads its rooms additively;
	/// each joins the level as it wakes and is set up with its wave set.
	/// </summary>
	public class Room : MonoBehaviour
	{
		public SS.Action_Spawn[] allSpawnActions = new SS.Action_Spawn[0];
		public readonly List<SentryGunUnit> SentryGuns = new List<SentryGunUnit>();

		public UnitNodes Nodes { get; private set; }
		public RoomWaveSetRef WaveSet { get; private set; }
		public bool IsUnique { get; private set; }
		public Room PreviousRoom { get; private set; }
		public NavigationPivot NavigationPivot { get; private set; }

		public static void LoadAdditive(InternedString roomId)
		{
			Application.LoadLevelAdditive(roomId);
		}

		private void Awake()
		{
			Level.Instance.Rooms.Add(this);
		}

		/// <summary>
		/// Takes the room's nodes and the spawn actions of the wave set's node set, and makes a
		/// turret at each of their spawn nodes with sentry-gun parameters: the sentry gun that the
		/// action names for the node.
		/// </summary>
		public void Setup(RoomWaveSetRef waveSet)
		{
			WaveSet = waveSet;
			Nodes = new UnitNodes(GetComponentsInChildren<UnitNode>());
			UnitNodesSet nodeSet = GetComponentsInChildren<UnitNodesSet>().FirstOrDefault(s => s.name == waveSet.NodeSet);
			allSpawnActions = nodeSet == null ? new SS.Action_Spawn[0] : nodeSet.GetComponentsInChildren<SS.Action_Spawn>();
			string navMesh = Env.play.reference.Get<RoomRef>(name).nav_mesh;
			foreach (SS.Action_Spawn action in allSpawnActions)
			{
				for (int i = 0; i < action.spawnNodes.Count; i++)
				{
					if (action.spawnNodes[i].GetComponent<SentryGunSpawnParameters>() != null)
						SentryGuns.Add(SentryGunUnit.Create(Env.play.reference.Get<SentryGunRef>(action.enemyTypes[i]), action.spawnNodes[i], navMesh));
				}
			}
		}

		public void Init(bool isUnique)
		{
			IsUnique = isUnique;
		}

		/// <summary>
		/// This room follows the previous one.
		/// </summary>
		public void ConnectTo(Room previous)
		{
			PreviousRoom = previous;
		}

		public void SpawnDoors()
		{
			foreach (DoorSpawnPoint point in GetComponentsInChildren<DoorSpawnPoint>())
				point.Spawn();
		}

		public void SetNavigationPivot(NavigationPivot pivot)
		{
			NavigationPivot = pivot;
		}
	}
}
