namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers which currency set is shown: the regular currencies or the elite ones.
	/// </summary>
	public class MessageCurrencyMode : Message
	{
		public enum Mode
		{
			Regular,
			Elite,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnMessageCurrencyMode(Mode mode);
		}

		public void Send(Mode mode)
		{
			SendAll((m) => (m as ISubscriber).OnMessageCurrencyMode(mode));
		}
	}
}
