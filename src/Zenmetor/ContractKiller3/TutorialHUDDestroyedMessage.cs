/*
 * Defines the message on which Tutorial and ContextualTutorial drop their cached tutorial HUD.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialHUDDestroyedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDDestroyed();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnTutorialHUDDestroyed());
		}
	}
}
