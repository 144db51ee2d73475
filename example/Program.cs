using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Unity's part of the start: points the data path at the shipped Data folder, fills the scene
/// table (the menu with its top bar), loads scene 0 and runs the frame loop for the number of
/// frames given.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

		Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		FillSceneTable();

		Application.LoadLevel(0);
		Engine.RunFrames(frames);

		Debug.Log(string.Format("Ran {0} frames ({1:0.0} s) to the scene {3}; saved play time: {2:0.0} s",
			Time.frameCount, Time.realtimeSinceStartup, PlayerPrefs.GetFloat("timeInGame"), Application.loadedLevelName));
		return 0;
	}

	/// <summary>
	/// The scene table: scene 0 the boot, then the menu, the loader and the shipped missions' rooms.
	/// </summary>
	public static void FillSceneTable()
	{
		Engine.AddScene("Boot", typeof(Boot));
		AddMenu("Menu");
		Engine.AddScene("Loader", typeof(Zenmetor.ContractKiller3.LevelLoader));
		AddRoom("room_harbor_dock", "dock_nodes_a", "dock_nodes_b");
		AddRoom("room_harbor_warehouse", "warehouse_nodes_a", "warehouse_nodes_boss");
		AddRoom("room_harbor_vault", "vault_nodes_a");
		AddRoom("room_refinery_tower", "tower_nodes_a", "tower_nodes_b");
	}

	/// <summary>
	/// The menu scene: the screens' root, with the top bar.
	/// </summary>
	public static void AddMenu(string name)
	{
		Engine.AddScene(name, typeof(Zenmetor.ContractKiller3.ScreensManager),
			root => Utils.LoadAndInstantiate("GUI/Menu/Prefabs/TopBoard").PlaceUnderAndApplyLayer(root.transform));
	}

	/// <summary>
	/// A room scene of the shipped missions, blank: its root, the player's start and finish
	/// nodes, and each node set with its specialists' variant, each set with its turrets.
	/// </summary>
	private static void AddRoom(string room, params string[] nodeSets)
	{
		Engine.AddScene(room, typeof(Zenmetor.ContractKiller3.Room), root =>
		{
			foreach (var type in new[] { Zenmetor.ContractKiller3.PlayerNode.NodeType.Start, Zenmetor.ContractKiller3.PlayerNode.NodeType.Finish })
			{
				var node = new GameObject(type.ToString()).AddComponent<Zenmetor.ContractKiller3.PlayerNode>();
				node.type = type;
				node.transform.SetParent(root.transform, false);
			}
			foreach (string nodeSet in nodeSets)
			{
				AddNodeSet(root, nodeSet);
				AddNodeSet(root, nodeSet + "_robot");
			}
		});
	}

	/// <summary>
	/// A node set whose spawn action puts a minigun turret and a rocket turret on spawn nodes
	/// ahead of the Start node, in the player's view.
	/// </summary>
	private static void AddNodeSet(GameObject root, string name)
	{
		var set = new GameObject(name, typeof(Zenmetor.ContractKiller3.UnitNodesSet));
		set.transform.SetParent(root.transform, false);
		var spawn = new GameObject("spawn_sentry_guns").AddComponent<Zenmetor.ContractKiller3.SS.Action_Spawn>();
		spawn.transform.SetParent(set.transform, false);
		foreach (var gun in new[] { new { id = "sentry_minigun", x = -4f }, new { id = "sentry_rocket", x = 4f } })
		{
			var node = new GameObject(gun.id, typeof(Zenmetor.ContractKiller3.SentryGunSpawnParameters)).GetComponent<Zenmetor.ContractKiller3.EnemySpawnNode>();
			node.transform.SetParent(spawn.transform, false);
			node.transform.localPosition = new Vector3(gun.x, 0f, 12f);
			spawn.spawnNodes.Add(node);
			spawn.enemyTypes.Add(gun.id);
		}
	}
}
