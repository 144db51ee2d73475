/*
 * Checks how Env.crittercism drives the crash-report class, aliased CrashReports, which records
 * appId, values, username and breadcrumbs. The constructor clears CrashReports before booting, so
 * no state carries over from an earlier test. Environment() builds the server environment result
 * that switches reporting on or off. The tests cover set-up, breadcrumbs on pause and resume,
 * throttling from the reference, and ThreadFunc and ThreadOperation finishing on the main thread.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.AOps;
using CrashReports = Zenmetor.Crittercism.Crittercism;

namespace Game.Tests
{
	public class CrittercismTests : EngineTest
	{
		public CrittercismTests()
		{
			// The reset must come before BootGame, because booting may already touch CrashReports.
			CrashReports.Reset();
			BootGame();
		}

		private static DCPGetEnvironment.Result Environment(bool enabled)
		{
			var result = new DCPGetEnvironment.Result();
			result.environmentState.crittercismEnabled = enabled;
			// "app-42" and "staging" are the values the asserts later expect to see copied into
			// CrashReports.
			result.environmentState.crittercismAppId = "app-42";
			result.environmentState.envId = "staging";
			return result;
		}


		[Fact]
		public void UpdateState_InitialisesOnceFromAnEnabledEnvironment()
		{
			// Both calls come before any environment. The breadcrumb is lost (only
			// crittercism_inited remains), so the user id is set again after set-up.
			Env.crittercism.LeaveBreadcrumb("too_early");
			Env.crittercism.SetTelbeToUserId("player-1");
			// A disabled environment leaves the app id as "disabled" and initialises nothing.
			Env.crittercism.UpdateState(Environment(false));
			Assert.Equal("disabled", Env.crittercism.GetAppId());
			Assert.False(CrashReports.isInited);

			Env.crittercism.UpdateState(Environment(true));
			var other = Environment(true);
			other.environmentState.crittercismAppId = "other";
			// A second enabled environment with another app id is ignored; the first one that
			// turns reporting on sets the app id for good.
			Env.crittercism.UpdateState(other);
			Env.crittercism.SetTelbeToUserId("player-1");

			Assert.Equal("app-42", Env.crittercism.GetAppId());
			Assert.Equal("app-42", CrashReports.appId);
			// BuildType is not in the environment result; only Environment comes from its envId.
			Assert.Equal("development", CrashReports.values["BuildType"]);
			Assert.Equal("staging", CrashReports.values["Environment"]);
			Assert.Equal("player-1", CrashReports.username);
			Assert.Equal(new[] { "crittercism_inited" }, CrashReports.breadcrumbs);
		}

		[Fact]
		public void Breadcrumbs_FollowPausesAndStopWhileTheReferenceThrottlesThem()
		{
			Env.crittercism.UpdateState(Environment(true));
			// Pausing and resuming the engine leave "suspend" and "resume" after the set-up
			// breadcrumb.
			Engine.Pause(true);
			Engine.Pause(false);
			Assert.Equal(new[] { "crittercism_inited", "suspend", "resume" }, CrashReports.breadcrumbs);

			// Once the reference sets crittercism_breadcrumbs_throttle, new breadcrumbs are
			// dropped and the count stays at 3.
			Env.play.AssignReference(new MemoryStream(Encoding.UTF8.GetBytes(@"{ ""values"": { ""crittercism_breadcrumbs_throttle"": true } }")));
			Env.crittercism.LeaveBreadcrumb("throttled");
			Assert.Equal(3, CrashReports.breadcrumbs.Count);
		}

		[Fact]
		public void ThreadWork_FinishesOnTheMainThreadWithItsResultOrException()
		{
			Env.crittercism.UpdateState(Environment(true));
			int mainThread = Thread.CurrentThread.ManagedThreadId;
			int workerThread = 0;
			// The delegate runs on a worker thread (checked at 214), while the finished handlers
			// are called on the main thread. RunUntil keeps running frames until both operations
			// report finished.
			var func = new ThreadFunc<int>(() => { workerThread = Thread.CurrentThread.ManagedThreadId; return 7; });
			var failing = new ThreadOperation(() => { throw new ArgumentException("bad"); });
			var finishedOn = new System.Collections.Generic.List<int>();
			func.finished += () => finishedOn.Add(Thread.CurrentThread.ManagedThreadId);
			failing.finished += () => finishedOn.Add(Thread.CurrentThread.ManagedThreadId);
			RunUntil(() => func.isFinished && failing.isFinished);

			Assert.Equal(new[] { mainThread, mainThread }, finishedOn);
			Assert.Null(func.exception);
			Assert.Equal(7, func.result);
			Assert.NotEqual(mainThread, workerThread);
			Assert.IsType<ArgumentException>(failing.exception);
			// The breadcrumbs are read only after one more frame.
			Engine.RunFrame();
			Assert.Contains("thread_func_started", CrashReports.breadcrumbs);
			Assert.Contains("thread_func_finished_with_result", CrashReports.breadcrumbs);
			Assert.Contains("thread_operation_finished_with_exception", CrashReports.breadcrumbs);

			// Cancelled while its worker runs, it ends at once as cancelled, and once.
			var gate = new ManualResetEventSlim();
			// The gate holds the worker for up to 2000 ms, so Cancel is sure to happen while the
			// delegate is still running.
			var cancelled = new ThreadFunc<int>(() => { gate.Wait(2000); return 7; });
			cancelled.Cancel();
			Engine.RunFrames(2);
			Assert.IsType<OperationCanceledException>(cancelled.exception);
			// Releasing the gate lets the worker return 7 after the cancel. Only the first
			// ThreadFunc's result breadcrumb may exist, so a late result must not finish the
			// cancelled one a second time.
			gate.Set();
			Thread.Sleep(100);
			Engine.RunFrames(2);
			Assert.Single(CrashReports.breadcrumbs, b => b == "thread_func_finished_with_result");
		}
	}
}
