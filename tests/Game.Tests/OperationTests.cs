/*
 * Boots the game, then checks the AOps operations. It covers AssertOperation's immediate outcomes,
 * Chain's lazy ordering and early stop on failure, and waits driven by engine frames. It also
 * covers Future's worker-thread run with completion on the main thread, the main-thread callback
 * pump, delayed calls and GameMessenger's subscriptions by type. The timings imply 0.05 s per
 * frame: a 0.2 s wait reads 0.5 progress after 2 frames.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.AOps.StubOperation;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;

namespace Game.Tests
{
	public class OperationTests : EngineTest
	{
		public OperationTests()
		{
			BootGame();
		}


		[Fact]
		public void AssertOperation_FinishesAtOnceAndFixesOnlyWhatFailed()
		{
			var passed = AssertOperation.Check(true, "unused");
			bool told = false;
			// An operation that has already finished calls a handler at the moment it is added.
			passed.finished += () => told = true;
			Assert.True(told);
			Assert.Null(passed.exception);

			var failed = AssertOperation.CheckEqual(1, 2);
			Assert.IsType<InvalidOperationException>(failed.exception);
			Assert.Equal("Expected value 1, but got 2", failed.exception.Message);

			var fix = AssertOperation.Check(false, "fixed badly");
			// With a false condition, CheckAndFix returns the fix's operation itself. With equal
			// values the fix is not used and there is no exception.
			Assert.Same(fix, AssertOperation.CheckAndFix(false, () => fix));
			Assert.Null(AssertOperation.CheckEqualAndFix("a", "a", () => fix).exception);
			// Cancelling an operation that already failed keeps its original exception.
			failed.Cancel();
			Assert.IsType<InvalidOperationException>(failed.exception);
		}

		[Fact]
		public void Chain_StartsEachOperationWhenTheOneBeforeFinishes()
		{
			var first = new WaitForSecondsOperation(0.1f, null);
			WaitForSecondsOperation second = null;
			// Chain is lazy: the second wait is built only once the first finishes. The outer
			// operation finishes only after the final Check.
			var op = Chaining.Chain(Chaining.Chain(first, _ => second = new WaitForSecondsOperation(0.1f, null)), _ => AssertOperation.Check(true));
			Assert.Null(second);

			RunUntil(() => second != null);
			Assert.True(first.isFinished);
			Assert.False(op.isFinished);
			RunUntil(() => op.isFinished);
			Assert.Null(op.exception);

			bool secondMade = false;
			// When the first operation fails, the chain takes its exception at once and never
			// calls the factory for the next one.
			var failing = Chaining.Chain(AssertOperation.Check(false, "broken"), _ => { secondMade = true; return AssertOperation.Check(true); });
			Assert.Equal("broken", failing.exception.Message);
			Assert.False(secondMade);
		}

		[Fact]
		public void WaitForSeconds_FinishesAfterItsTimeOrIsCancelledWithItsOwner()
		{
			var wait = new WaitForSecondsOperation(0.2f, null);
			Engine.RunFrames(2);
			Assert.Equal(0.5f, wait.progress, 2);
			Engine.RunFrames(3);
			Assert.True(wait.isFinished);
			Assert.Null(wait.exception);

			var owner = new GameObject("owner");
			// An owned wait ends with OperationCanceledException one frame after its owner is
			// destroyed, far short of its 5 s.
			var owned = new WaitForSecondsOperation(5f, owner);
			UnityEngine.Object.Destroy(owner);
			Engine.RunFrame();
			Assert.IsType<OperationCanceledException>(owned.exception);

			bool close = false;
			// The wait ends early, without an exception, within two frames of its condition
			// turning true.
			var conditional = new WaitForSecondsWithConditionOperation(5f, null, () => close);
			Engine.RunFrames(2);
			close = true;
			Engine.RunFrames(2);
			Assert.True(conditional.isFinished);
			Assert.Null(conditional.exception);
		}

		[Fact]
		public void Future_RunsOnAWorkerAndFinishesOnTheMainThread()
		{
			int mainThread = Thread.CurrentThread.ManagedThreadId;
			int workerThread = 0;
			int finishedThread = 0;
			var future = new Future<int>(() => { workerThread = Thread.CurrentThread.ManagedThreadId; return 42; });
			future.finished += () => finishedThread = Thread.CurrentThread.ManagedThreadId;

			// Value is read once the future is done: read while the worker is just finishing, it
			// can wait for a signal that was already given.
			RunUntil(() => future.IsDone);
			Assert.Equal(42, future.Value);
			Assert.NotEqual(mainThread, workerThread);
			Assert.Equal(mainThread, finishedThread);

			var failing = new Future<int>(() => { throw new ArgumentException("bad"); });
			RunUntil(() => failing.IsDone);
			// A worker that throws delivers its exception when Value is read.
			Assert.Throws<ArgumentException>(() => failing.Value);

			// Read once the worker has ended, before the main thread hears of it, Value does not wait.
			var ended = new ManualResetEventSlim();
			var quick = new Future<int>(() => { ended.Set(); return 7; });
			// The 100 ms sleep lets the worker return while no frame runs, so IsDone stays false.
			// Value, read on another thread, must still return within 2 s.
			ended.Wait();
			Thread.Sleep(100);
			Assert.False(quick.IsDone);
			Assert.True(System.Threading.Tasks.Task.Run(() => quick.Value).Wait(2000));
		}

		[Fact]
		public void CallbackPumpAndDelayedCall_RunOnLaterFrames()
		{
			bool pumped = false;
			// A call posted from another thread runs only when the next frame pumps it on the main
			// thread.
			var worker = new Thread(() => Env.callbackPump.CallOnMainThread(() => pumped = true));
			worker.Start();
			worker.Join();
			Assert.False(pumped);
			Engine.RunFrame();
			Assert.True(pumped);

			int frames = 0;
			// With a count of 2, the action runs on the second frame after the call, not the
			// first.
			DelayedCall.ExecuteAfterFrames(() => frames++, 2);
			Engine.RunFrame();
			Assert.Equal(0, frames);
			Engine.RunFrame();
			Assert.Equal(1, frames);

			bool late = false;
			// At 0.05 s per frame, 3 frames (0.15 s) fall short of 0.2 s and 5 frames (0.25 s)
			// pass it.
			DelayedCall.ExecuteAfterSeconds(() => late = true, 0.2f);
			Engine.RunFrames(3);
			Assert.False(late);
			Engine.RunFrames(2);
			Assert.True(late);
		}

		[Fact]
		public void Messages_ReachEverySubscriberOfTheirType()
		{
			var subscriber = new Listener();
			var briefing = GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>();
			// Get returns one shared message object per type. Subscribing the same listener twice
			// still gives a single delivery, as pressed stays 1.
			Assert.Same(briefing, GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>());
			briefing.Subscribe(subscriber);
			briefing.Subscribe(subscriber);
			GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Subscribe(subscriber);

			briefing.Send();
			GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Send(true);
			Assert.Equal(1, subscriber.pressed);
			Assert.True(subscriber.arrowVisible);

			// UnsubscribeFromAll removes the listener from every message type, so later sends
			// change neither field.
			GameMessenger.UnsubscribeFromAll(subscriber);
			briefing.Send();
			GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Send(false);
			Assert.Equal(1, subscriber.pressed);
			Assert.True(subscriber.arrowVisible);
		}

		private class Listener : TutorialPlayPressedOnBriefingMessage.ISubscriber, TutorialBarrelArrowVisibilityMessage.ISubscriber
		{
			public int pressed;
			public bool arrowVisible;
			public void TutorialPlayPressedOnBriefing() { pressed++; }
			public void TutorialBarrelArrowVisibilityChanged(bool visible) { arrowVisible = visible; }
		}
	}
}
