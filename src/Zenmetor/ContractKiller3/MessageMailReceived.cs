using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the mail that has arrived for the player to subscribers.
	/// </summary>
	public class MessageMailReceived : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceived(IEnumerable<MailMessage> messages);
		}

		public void Send(IEnumerable<MailMessage> messages)
		{
			SendAll((m) => (m as ISubscriber).OnMailReceived(messages));
		}
	}
}
