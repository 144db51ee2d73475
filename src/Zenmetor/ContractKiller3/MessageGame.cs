namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The game's progress after a fight: the result and level-up dialogs closing, the level done.
	/// </summary>
	public class MessageGame : Message
	{
		public enum Type
		{
			ResultDialogClosed,
			LevelUpDialogOpened,
			LevelUpDialogClosed,
			LevelFinished,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnMessageGame(Type type);
		}

		public void Send(Type type)
		{
			SendAll((m) => (m as ISubscriber).OnMessageGame(type));
		}
	}
}
