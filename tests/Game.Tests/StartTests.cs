/*
 * Boots the game in the simulated engine and checks what the Boot object starts and stops: the
 * running flag and service states, and play time saved to PlayerPrefs and carried into the next
 * run. It also checks the crash-report client set up from the server's environment, and that an
 * in-app purchase made after Env.Restart is validated with the server exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.IAP;

namespace Game.Tests
{
	public class StartTests : EngineTest
	{
		[Fact]
		public void Boot_StartsTheServicesAndKeepsPlayTimeAcrossRuns()
		{
			BootGame();
			Assert.True(Env.flags.Has(EnvFlags.EnvRunning));
			Assert.Equal(SrvState.Running, Env.playTime.srvState);

			// 240 frames at 0.05 s are 12 s of real time and of play time.
			Engine.RunFrames(240);
			Assert.Equal(12f, Env.realTime.SinceStartup, 2);
			Assert.Equal(0.05f, Env.realTime.Delta, 3);
			Assert.Equal(12, Env.playTime.GetTimeInGame());
			// The saved total is only bounded: it must be over 10 and at most the 12 s played.
			float saved = PlayerPrefs.GetFloat("timeInGame");
			Assert.True(saved > 10f && saved <= 12f, "saved " + saved);

			// A new run starts from the saved total; this session's time starts again at zero.
			Engine.Reset();
			// Points the second boot at this test's data directory again before booting.
			Application.persistentDataPath = persistentDir;
			BootGame();
			Engine.RunFrames(20);
			// 20 frames add 1 s, so the total is the saved value plus 1, compared as a whole
			// number.
			Assert.Equal(Mathf.RoundToInt(saved + 1f), Env.playTime.GetTotalTimeInGame(false));
			Assert.Equal(1, Env.playTime.GetTimeInGame());
		}

		[Fact]
		public void Boot_StartsCrashReportsWithTheServersEnvironmentUnderThePlayersId()
		{
			// Clears the client's static state so the app id, user name and breadcrumbs checked
			// below come from this boot only.
			Zenmetor.Crittercism.Crittercism.Reset();
			BootGame();
			Engine.RunFrames(2);
			Assert.Equal(Env.cgs.environment.environmentState.crittercismAppId, Env.crittercism.GetAppId());
			Assert.Equal(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, Zenmetor.Crittercism.Crittercism.username);
			Assert.Contains("crittercism_inited", Zenmetor.Crittercism.Crittercism.breadcrumbs);
		}

		[Fact]
		public void Boot_ShutsTheServicesDownWhenDestroyed()
		{
			BootGame();
			Engine.RunFrames(10);
			var playTime = Env.playTime;

			// Destroy takes effect at the end of the frame, so one frame runs before the states
			// are read through the reference held above.
			Object.Destroy(Object.FindObjectOfType<Boot>().gameObject);
			Engine.RunFrame();
			Assert.Equal(SrvState.Stoped, playTime.srvState);
			Assert.False(Env.flags.Has(EnvFlags.EnvRunning));
		}

		[Fact]
		public void Restart_APackPaidForInTheNextRunIsValidatedOnceAndNotResent()
		{
			BootGameWithAllScenes();
			RunUntil(() => ScreensManager.Instance != null);
			// A buy, not paid for, opens the store to this run's services.
			DialogTests.Tap(Object.FindObjectOfType<TopBoard>(), "BankButton");
			// The third pack in the bank grid is bought in both runs; Billing.paid is set only in
			// the second, so only that buy completes.
			DialogTests.Tap(Object.FindObjectOfType<BankDialog>().Grid.GetChildList()[2], "BuyButton");
			Engine.RunFrames(40);
			Env.Restart();
			RunUntil(() => ScreensManager.Instance != null);
			// Subscribed after the restart, so the list holds only commands queued by the second
			// run.
			var sent = new List<Cmd>();
			Env.netflow.CmdQueued += sent.Add;
			Billing.paid = true;
			long hc = Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc");
			DialogTests.Tap(Object.FindObjectOfType<TopBoard>(), "BankButton");
			DialogTests.Tap(Object.FindObjectOfType<BankDialog>().Grid.GetChildList()[2], "BuyButton");
			Engine.RunFrames(700);
			Assert.Single(sent.OfType<Cmd_IAPValidateGVS>());
			// The pack adds 100 hard currency, seen both in the local rules and in the server's
			// state.
			Assert.Equal(hc + 100, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			Assert.Equal(hc + 100, Env.cgs.state.currencies["hc"]);
		}
	}
}
