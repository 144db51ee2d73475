namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A gameplay control has been pressed or released.
	/// </summary>
	public class MessageInput : Message
	{
		public enum Type
		{
			Fire
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnInput(Type inputType, bool pressed);
		}

		public void Send(Type inputType, bool pressed)
		{
			SendAll((m) => (m as ISubscriber).OnInput(inputType, pressed));
		}
	}
}
