namespace Zenmetor.ContractKiller3.StateMachine
{
	/// <summary>
	/// What a state does when it is entered, left, and sent an event while current.
	/// </summary>
	public interface IStateImplementation
	{
		void Activate();
		void Deactivate();
		void OnEvent(object message);
	}
}
