namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells subscribers that the level loader has started building a level.
	/// </summary>
	public class GameplayLoadStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayLoadStarted();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnGameplayLoadStarted());
		}
	}

	/// <summary>
	/// Tells subscribers that the gameplay (its controller and objective) is in place.
	/// </summary>
	public class GameplayLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayLoaded();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnGameplayLoaded());
		}
	}

	/// <summary>
	/// Tells subscribers that the player's unit is in place.
	/// </summary>
	public class PlayerLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerLoaded();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnPlayerLoaded());
		}
	}

	/// <summary>
	/// Tells subscribers that the level is loaded and its loading screen gone.
	/// </summary>
	public class LevelLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLevelLoaded();
		}

		public void Send()
		{
			SendAll((m) => (m as ISubscriber).OnLevelLoaded());
		}
	}
}
