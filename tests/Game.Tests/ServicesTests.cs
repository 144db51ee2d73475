/*
 * Checks the clock services in the simulated engine, where each frame adds 0.05 s of real time. It
 * covers play-time timers, play time that skips time spent in the background, the time-scale stack
 * gated by GameStarted, unscaled real time and the DoRarely throttle.
 */
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Game.Tests
{
	public class ServicesTests : EngineTest
	{
		[Fact]
		public void PlayTime_TicksItsTimersInWholeMilliseconds()
		{
			BootGame();
			int fired = 0;
			// 12 frames of 0.05 s make 600 ms, so a 120 ms timer fires 5 times, and after
			// DestroyTimer the count stays at 5.
			var timer = Env.playTime.CreateTimer(120f);
			timer.Elapsed += () => fired++;

			Engine.RunFrames(12);
			Assert.Equal(5, fired);

			Env.playTime.DestroyTimer(timer);
			Engine.RunFrames(12);
			Assert.Equal(5, fired);
		}

		[Fact]
		public void PlayTime_ATimeInTheBackgroundIsNoPlayTime()
		{
			BootGame();
			Engine.RunFrames(20);
			Engine.Background(100f);
			Engine.RunFrames(20);
			Assert.Equal(2, Env.playTime.GetTimeInGame());
		}

		[Fact]
		public void PlayTime_IgnoresTheTimeScaleStackBeforeTheGameStarts()
		{
			BootGame();
			// Pushes reach Time.timeScale only once GameStarted is set; the three pops below undo
			// all three pushes, the one made before the start included.
			Env.playTime.PushTimeScale(0.5f);
			Assert.Equal(1f, Time.timeScale);

			Env.flags.Set(EnvFlags.GameStarted);
			Env.playTime.PushTimeScale(0.5f);
			Env.playTime.PushTimeScale(0f);
			Assert.Equal(0f, Time.timeScale);
			Env.playTime.PopTimeScale();
			Assert.Equal(0.5f, Time.timeScale);
			Env.playTime.PopTimeScale();
			Env.playTime.PopTimeScale();
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RealTime_IsUnscaledAndSetTheShaderClock()
		{
			BootGame();
			Env.flags.Set(EnvFlags.GameStarted);
			Env.playTime.SetTimeScale(0.5f);
			Engine.RunFrames(4);

			Assert.Equal(0.05f, Env.realTime.Delta, 4);
			Assert.Equal(0.2f, Env.realTime.SinceStartup, 4);
			Assert.Equal(0.2f, Shader.GetGlobalFloat("_RealTime"), 4);
			// Scaled time is 4 frames × 0.05 s × 0.5 = 0.1 s, while real time and the _RealTime
			// shader global see the full 0.2 s.
			Assert.Equal(0.1f, Time.time, 4);
		}

		[Fact]
		public void DoRarely_IsTrueOnceEveryPeriodOfRealTime()
		{
			Env.realTime = null;
			Assert.False(new DoRarely().DoEvery(0f));
			BootGame();
			var rarely = new DoRarely();
			Assert.True(rarely.DoEvery(1f));

			int times = 0;
			// 45 frames are 2.25 s, which hold two more whole 1 s periods after the first true
			// call.
			for (int i = 0; i < 45; i++)
			{
				Engine.RunFrame();
				if (rarely.DoEvery(1f))
					times++;
			}
			Assert.Equal(2, times);
		}
	}
}
