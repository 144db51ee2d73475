/*
 * A state machine that can be started and stopped.
 */
namespace Zenmetor.ContractKiller3.StateMachine
{
	public interface IStateMachine
	{
		void Start();
		void Stop();
	}
}
