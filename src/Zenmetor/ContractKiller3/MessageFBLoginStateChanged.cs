using Zenmetor.Facebook;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Passes the new Facebook login state to subscribers.
	/// </summary>
	public class MessageFBLoginStateChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFBLoginStateChanged(LoginState state);
		}

		public void Send(LoginState state)
		{
			SendAll((m) => (m as ISubscriber).OnFBLoginStateChanged(state));
		}
	}
}
