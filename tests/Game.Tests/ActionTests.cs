/*
 * Drives the action combinators by hand. Each test builds a small tree of actions and starts it,
 * then fires signals, terminates, pauses or runs engine frames. It then checks the order of side
 * effects in a log, or the actionState each node reports. The constructor boots the game first, so
 * the frame-driven actions (ActionCallUpdate, ActionTrigger, ActionDelayRealtimeSec, ActionLoop)
 * advance under Engine.RunFrames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ActionTests : EngineTest
	{
		public ActionTests()
		{
			BootGame();
		}

		[Fact]
		public void Sequence_RunsInOrderAndOnlyTheActionsAddedSinceWhenStartedAgain()
		{
			var log = new List<string>();
			var signal = new ActionSignal();
			// The sequence starts its children one at a time. The first ActionCall runs during
			// Start, and the sequence then waits on the signal, so "b" and OnFinish come only when
			// the signal fires.
			var sequence = new ActionSequence(new ActionCall(() => log.Add("a")), signal, new ActionCall(() => log.Add("b")));
			sequence.OnFinish += a => log.Add("done");

			sequence.Start();
			Assert.Equal(new[] { "a" }, log);
			signal.FireSignal();
			Assert.Equal(new[] { "a", "b", "done" }, log);

			// Started again after finishing, the sequence runs only the action added since, not a
			// and b again, and raises OnFinish a second time.
			sequence.Add(new ActionCall(() => log.Add("c")));
			sequence.Start();
			Assert.Equal(new[] { "a", "b", "done", "c", "done" }, log);
		}

		[Fact]
		public void Accord_WaitsForAllAndAny_ForTheFirst()
		{
			var first = new ActionSignal();
			var second = new ActionSignal();
			var accord = new ActionAccord(first, second);
			accord.Start();
			first.FireSignal();
			// An accord stays Started while any child is still running.
			Assert.Equal(ActionState.Started, accord.actionState);
			second.FireSignal();
			Assert.Equal(ActionState.Finished, accord.actionState);

			var winner = new ActionSignal();
			var loser = new ActionSignal();
			var any = new ActionAny(winner, loser);
			any.Start();
			winner.FireSignal();
			Assert.Equal(ActionState.Finished, any.actionState);
			// Once one child of an ActionAny finishes, the others are terminated.
			Assert.Equal(ActionState.Terminated, loser.actionState);

			var late = new ActionSignal();
			// The null ActionCall finishes during Start, so the ActionAny ends at once. The assert
			// accepts late being either never started or terminated, as long as it is not left
			// running.
			new ActionAny(new ActionCall(null), late).Start();
			Assert.NotEqual(ActionState.Started, late.actionState);

			var running = new ActionSignal();
			var terminated = new ActionAccord(running);
			terminated.Start();
			// Terminating an accord terminates its children that are still running.
			terminated.Terminate();
			Assert.Equal(ActionState.Terminated, running.actionState);

			// With no children, an accord finishes as soon as it is started.
			var empty = new ActionAccord();
			empty.Start();
			Assert.Equal(ActionState.Finished, empty.actionState);
		}

		[Fact]
		public void Conditional_RunsTheBranchThePredicateChooses()
		{
			string ran = null;
			var yes = new ActionConditional(() => true, new ActionCall(() => ran = "true"), new ActionCall(() => ran = "false"));
			yes.Start();
			Assert.Equal("true", ran);
			Assert.Equal(ActionState.Finished, yes.actionState);

			// With a false predicate and no second branch nothing runs, so ran keeps the "true"
			// from the first case, and the conditional still counts as finished.
			var none = new ActionConditional(() => false, new ActionCall(() => ran = "other"));
			none.Start();
			Assert.Equal("true", ran);
			Assert.Equal(ActionState.Finished, none.actionState);
		}

		[Fact]
		public void CallUpdate_CallsEveryFrameUntilTerminated()
		{
			int calls = 0;
			var update = new ActionCallUpdate(() => calls++);
			update.Start();
			Engine.RunFrames(3);
			// Three frames give four calls, one more than the frames run. After Terminate, three
			// more frames add none.
			Assert.Equal(4, calls);
			update.Terminate();
			Engine.RunFrames(3);
			Assert.Equal(4, calls);
		}

		[Fact]
		public void Trigger_FinishesWhenItsConditionHolds_AlsoAfterAPause()
		{
			bool ready = false;
			var trigger = new ActionTrigger(() => ready);
			trigger.Start();
			// The condition is still false, so two frames leave the trigger running.
			Engine.RunFrames(2);
			Assert.Equal(ActionState.Started, trigger.actionState);

			// A paused trigger does not finish even though its condition now holds. It finishes
			// only after Resume and further frames.
			trigger.Pause();
			ready = true;
			Engine.RunFrames(2);
			Assert.Equal(ActionState.Started, trigger.actionState);

			trigger.Resume();
			Engine.RunFrames(2);
			Assert.Equal(ActionState.Finished, trigger.actionState);
		}

		[Fact]
		public void DelayRealtimeSec_CountsUnscaledTime()
		{
			// With the time scale at 0, scaled time stands still, so only unscaled time can end
			// the 0.3 s delay. Five frames are not enough; two more are.
			Env.flags.Set(EnvFlags.GameStarted);
			Env.playTime.SetTimeScale(0f);
			var delay = new ActionDelayRealtimeSec(0.3f);
			delay.Start();
			Engine.RunFrames(5);
			Assert.Equal(ActionState.Started, delay.actionState);
			Engine.RunFrames(2);
			Assert.Equal(ActionState.Finished, delay.actionState);
		}

		[Fact]
		public void Loop_StartsANewRoundAFrameAfterEachFinishAndEndsWhenOneIsTerminated()
		{
			var rounds = new List<ActionSignal>();
			var loop = new ActionLoop(new ActionCreator(() =>
			{
				var round = new ActionSignal();
				rounds.Add(round);
				return round;
			}));
			// Start calls the creator once for the first round.
			loop.Start();
			Assert.Single(rounds);

			// Finishing a round does not start the next one within the same call; the new round
			// appears only after frames have run.
			rounds[0].FireSignal();
			Assert.Single(rounds);
			Engine.RunFrames(2);
			Assert.Equal(2, rounds.Count);

			// Terminating the current round ends the loop as Finished, not Terminated, and no
			// further round is created.
			rounds[1].Terminate();
			Assert.Equal(ActionState.Finished, loop.actionState);
			Engine.RunFrames(2);
			Assert.Equal(2, rounds.Count);

			// Ended during the wait after a round, it starts no other.
			loop.Start();
			// rounds[2] is the first round made by the second Start.
			rounds[2].FireSignal();
			loop.Terminate();
			Engine.RunFrames(2);
			Assert.Equal(3, rounds.Count);
		}
	}
}
