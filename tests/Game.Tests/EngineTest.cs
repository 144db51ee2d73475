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
			Zenmetor.IAP.Billing.Reset();
			Engine.frameDuration = 0.05f;
			persistentDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistentDir);
			Application.persistentDataPath = persistentDir;
			Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
			// A new player: the server, which outlives the game's restarts, starts afresh.
			Env.cgs = null;
		}

		protected void BootGame()
		{
			Engine.AddScene("Boot", typeof(Boot));
			Application.LoadLevel(0);
		}

		/// <summary>
		/// Boots with the start's whole scene table (Program.FillSceneTable): once the game has
		/// started it goes on to the menu, and levels can be loaded. BootGame leaves out all but
		/// scene 0, so the game stays where the boot left it.
		/// </summary>
		protected void BootGameWithAllScenes()
		{
			Program.FillSceneTable();
			Application.LoadLevel(0);
		}

		/// <summary>
		/// A new player, booted as the start does, starts the mission from the menu; it runs once
		/// the loader has built it.
		/// </summary>
		protected void StartMissionFromTheMenu(string missionId)
		{
			BootGameWithAllScenes();
			RunUntil(() => Zenmetor.ContractKiller3.ScreensManager.Instance != null);
			Env.play.StartMission(missionId);
			RunUntil(() => Zenmetor.ContractKiller3.GameplayController.Present && !Zenmetor.ContractKiller3.LoadingScreen.IsShown);
		}

		/// <summary>
		/// Runs frames until the condition holds, for work that a worker thread finishes; the test
		/// fails when it does not hold within ten seconds.
		/// </summary>
		protected static void RunUntil(Func<bool> done)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < 10)
			{
				Engine.RunFrame();
				System.Threading.Thread.Sleep(1);
			}
			Assert.True(done(), "The condition did not hold within ten seconds.");
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(persistentDir, true);
		}
	}
}
