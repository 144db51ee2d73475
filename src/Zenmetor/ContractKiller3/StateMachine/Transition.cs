using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// Represents a possible transition for a given state, triggered by a message (event).
	/// </summary>
	public class Transition<TConcreteEvent> : ITransition
		where TConcreteEvent : class
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Zenmetor.ContractKiller3.StateMachine.Transition"/> class.
		/// </summary>
		/// <param name='stateHandle'>The state the transition applies to.</param>
		/// <param name='handler'>A method returning the new state.</param>
		public Transition(IStateHandle stateHandle, Func<TConcreteEvent, IStateHandle> handler)
		{
			_stateHandle = stateHandle;
			_messageType = typeof(TConcreteEvent);
			// The stored handler receives the message as object and casts it with as; the machine
			// only calls it when the runtime type equals TConcreteEvent.
			_handler = (msg) => handler(msg as TConcreteEvent);
		}
	
		public Transition(IStateHandle stateHandle, IStateHandle toState)
		{
			_stateHandle = stateHandle;
			_messageType = typeof(TConcreteEvent);
			// Fixed-target transition: whatever the message holds, this always goes to toState.
			_handler = (msg) => { return toState; };
		}
		
		#region ITransition implementation
		public IStateHandle FromState
		{
			get { return _stateHandle; }
		}
		
		public Type MessageType
		{
			get { return _messageType; }
		}
		
		public Func<object, IStateHandle> MessageHandler
		{
			get { return _handler; }
		}
		#endregion
		private IStateHandle _stateHandle;
		private Type _messageType;
		private Func<object, IStateHandle> _handler;		

}
}
