/*
 * Exercises GenericStateMachine without the engine, using handles that wrap logging states. Init
 * takes the initial handle and the transitions, Start and Stop activate and deactivate, and
 * TriggerEvent delivers every event to the active state before a matching transition runs. The
 * second test checks which misuses throw which exceptions.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3.StateMachine;

namespace Game.Tests
{
	public class StateMachineTests
	{
		private class Go { }
		private class Stay { }
		private class Ignored { }

		/// <summary>
		/// Records +name on activation, -name on deactivation and name:EventType for each delivered
		/// event, so the shared log shows the exact order of calls.
		/// </summary>
		private class State : IStateImplementation
		{
			private readonly string _name;
			private readonly List<string> _log;
			public State(string name, List<string> log) { _name = name; _log = log; }
			public void Activate() { _log.Add("+" + _name); }
			public void Deactivate() { _log.Add("-" + _name); }
			public void OnEvent(object message) { _log.Add(_name + ":" + message.GetType().Name); }
		}

		[Fact]
		public void Machine_ActivatesTheInitialStateAndTakesTransitionsOnEvents()
		{
			var log = new List<string>();
			var machine = new GenericStateMachine();
			var idle = machine.CreateHandle(new State("idle", log));
			var busy = machine.CreateHandle(new State("busy", log));
			// Go moves idle to busy directly; Stay from idle picks a null target, which keeps idle
			// active; Go from busy picks idle through a function.
			machine.Init(idle, new ITransition[]
			{
				new Transition<Go>(idle, busy),
				new Transition<Stay>(idle, (Stay s) => null),
				new Transition<Go>(busy, (Go g) => idle),
			});

			machine.Start();
			machine.TriggerEvent(new Stay());
			machine.TriggerEvent(new Ignored());
			machine.TriggerEvent(new Go());
			Assert.Equal("t:State", machine.DebugInfo);
			machine.TriggerEvent(new Go());
			machine.Stop();

			// The event reaches the old state before it is deactivated, and Ignored, with no
			// transition, still reaches idle.
			Assert.Equal(new[] { "+idle", "idle:Stay", "idle:Ignored", "idle:Go", "-idle", "+busy", "busy:Go", "-busy", "+idle", "-idle" }, log);
			Assert.Equal("<null>", machine.DebugInfo);
		}

		[Fact]
		public void Machine_RejectsMisuse()
		{
			var machine = new GenericStateMachine();
			var state = machine.CreateHandle(new State("s", new List<string>()));
			// Before Init, TriggerEvent and Stop throw InvalidOperationException and Start throws
			// ArgumentNullException.
			Assert.Throws<InvalidOperationException>(() => machine.TriggerEvent(new Go()));
			Assert.Throws<InvalidOperationException>(() => machine.Stop());
			Assert.Throws<ArgumentNullException>(() => machine.Start());

			Assert.Throws<ArgumentException>(() => machine.Init(state, new ITransition[] { new Transition<Go>(null, state) }));
			// A fresh machine follows each rejected Init so the next check starts from an
			// uninitialised one.
			machine = new GenericStateMachine();
			Assert.Throws<ArgumentException>(() => machine.Init(state, new ITransition[] { new Transition<Go>(state, state), new Transition<Go>(state, state) }));

			machine = new GenericStateMachine();
			machine.Init(state, new ITransition[0]);
			Assert.Throws<InvalidOperationException>(() => machine.Init(state, new ITransition[0]));
			machine.Start();
			Assert.Throws<InvalidOperationException>(() => machine.Start());
		}
	}
}
