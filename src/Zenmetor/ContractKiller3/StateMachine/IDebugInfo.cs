namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// A short text describing the object's current state, for debug output.
	/// </summary>
	public interface IDebugInfo
	{
		string DebugInfo { get; }
	}
}
