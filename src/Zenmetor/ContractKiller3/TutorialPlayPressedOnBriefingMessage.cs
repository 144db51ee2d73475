/*
 * Defines a message with no payload whose Send calls TutorialPlayPressedOnBriefing on subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialPlayPressedOnBriefingMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialPlayPressedOnBriefing();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).TutorialPlayPressedOnBriefing());
		}
	}
}
