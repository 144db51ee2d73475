/*
 * Defines the message that hands a newly started TutorialHUD to subscribers such as both tutorial
 * services.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialHUDStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDStarted(TutorialHUD thud);
		}

		public void Send(TutorialHUD thud)
		{
			SendAll((m) => (m as ISubscriber).OnTutorialHUDStarted(thud));
		}
	}
}
