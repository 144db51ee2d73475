/*
 * Defines a message whose Send forwards a visibility flag to subscribers through their
 * TutorialBarrelArrowVisibilityChanged callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialBarrelArrowVisibilityMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void TutorialBarrelArrowVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((m) => (m as ISubscriber).TutorialBarrelArrowVisibilityChanged(visible));
		}
	}
}
