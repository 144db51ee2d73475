namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// An opaque handle to a state, obtained from the machine's CreateHandle.
	/// </summary>
	public interface IStateHandle
	{
	}
}
