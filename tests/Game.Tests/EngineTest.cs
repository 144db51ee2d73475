using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of the tests that run on the engine stand-in: each starts from a clean engine, with
	/// its own persistent data folder, and the game booted from scene 0 as the start does.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string persistentDir;

		protected EngineTest()
		{
			Engine.Reset();
			AAds_Wrapper.Reset();
			Engine.frameDuration = 0.05f;
			persistentDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistentDir);
			Application.persistentDataPath = persistentDir;
			Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		}

		protected void BootGame()
		{
			Engine.AddScene("Boot", typeof(Boot));
			Application.LoadLevel(0);
		}

		/// <summary>
		/// Boots with the start's whole scene table, as example/Program.cs fills it: once the game
		/// has started it goes on to the menu, and levels can be loaded. BootGame leaves out all
		/// but scene 0, so the game stays where the boot left it.
		/// </summary>
		protected void BootGameWithAllScenes()
		{
			Engine.AddScene("Boot", typeof(Boot));
			AddMenu("Menu");
			Engine.AddScene("Loader", typeof(Zenmetor.ContractKiller3.LevelLoader));
			AddRoom("room_harbor_dock", "dock_nodes_a", "dock_nodes_b");
			AddRoom("room_harbor_warehouse", "warehouse_nodes_a", "warehouse_nodes_boss");
			AddRoom("room_harbor_vault", "vault_nodes_a");
			AddRoom("room_refinery_tower", "tower_nodes_a", "tower_nodes_b");
			Application.LoadLevel(0);
		}

		/// <summary>
		/// The menu scene as the start gives it: the screens' root, with the top bar.
		/// </summary>
		internal static void AddMenu(string name)
		{
			Engine.AddScene(name, typeof(Zenmetor.ContractKiller3.ScreensManager),
				root => Utils.LoadAndInstantiate("GUI/Menu/Prefabs/TopBoard").PlaceUnderAndApplyLayer(root.transform));
		}

		/// <summary>
		/// A room scene of the shipped missions, blank as the start gives it: its root, the
		/// player's start and finish nodes, and each node set with its specialists' variant.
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
					new GameObject(nodeSet, typeof(Zenmetor.ContractKiller3.UnitNodesSet)).transform.SetParent(root.transform, false);
					new GameObject(nodeSet + "_robot", typeof(Zenmetor.ContractKiller3.UnitNodesSet)).transform.SetParent(root.transform, false);
				}
			});
		}

		/// <summary>
		/// Runs frames until the condition holds, for work that a worker thread finishes; gives up
		/// after ten seconds.
		/// </summary>
		protected static void RunUntil(Func<bool> done)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 10)
			{
				Engine.RunFrame();
				System.Threading.Thread.Sleep(1);
			}
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(persistentDir, true);
		}
	}
}
