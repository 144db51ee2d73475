using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// A transition out of FromState, taken on a message of MessageType; the handler returns the
	/// new state, or null to stay.
	/// </summary>
	public interface ITransition
	{
		IStateHandle FromState { get; }
		Type MessageType { get; }
		Func<object, IStateHandle> MessageHandler { get; }
	}
}
