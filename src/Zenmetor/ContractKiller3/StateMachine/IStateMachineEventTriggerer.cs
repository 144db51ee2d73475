/*
 * Takes an event message of any object type to trigger.
 */
namespace Zenmetor.ContractKiller3.StateMachine
{
	public interface IStateMachineEventTriggerer
	{
		void TriggerEvent(object message);
	}
}
