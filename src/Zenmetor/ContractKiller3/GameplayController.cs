using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission being played: the root of the gameplay, made when a level has been built. Its
	/// parts are reached statically while it runs; the in-mission hints start once the level has
	/// loaded and its HUD is up; once the level is finished the game goes back to the menu.
	/// </summary>
	public class GameplayController : MonoBehaviour, LevelLoadedMessage.ISubscriber, MessageGame.ISubscriber
	{
		public PlayerController playerController;

		/// <summary>
		/// Whether a mission is being played.
		/// </summary>
		public static bool Present
		{
			get { return ObjectiveController != null; }
		}

		/// <summary>
		/// Whether a mission is being played and its objective has no result yet.
		/// </summary>
		public static bool isGameplayActive
		{
			get { return Present && ObjectiveController.Objective.Result == ObjectiveResult.None; }
		}

		/// <summary>
		/// The mission's objective; null outside a mission.
		/// </summary>
		public static ObjectiveController ObjectiveController { get; set; }

		/// <summary>
		/// The player's side of the mission; null outside a mission.
		/// </summary>
		public static PlayerController PlayerController { get; set; }

		private void Awake()
		{
			PlayerController = playerController;
			ObjectiveController = new ObjectiveController { Objective = CreateObjective(PrototypeGame.Mission.Ref.objective) };
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageGame>().Subscribe(this);
		}

		/// <summary>
		/// The objective of the mission's kind, which its result dialog reads back.
		/// </summary>
		private static Objective CreateObjective(ObjectiveType type)
		{
			switch (type)
			{
				case ObjectiveType.KillAll:
					return new ObjectiveKillAll();
				case ObjectiveType.PlantBomb:
					return new ObjectivePlantBomb();
				case ObjectiveType.DestroyObject:
					return new ObjectiveDestroyObject();
				default:
					return new Objective();
			}
		}

		public void OnLevelLoaded()
		{
			StartCoroutine(StartHints());
		}

		/// <summary>
		/// The hints start a frame later, once the HUD made with the level has started.
		/// </summary>
		private System.Collections.IEnumerator StartHints()
		{
			yield return null;
			Env.contextualTutorial.StartMission();
		}

		/// <summary>
		/// The level is finished (its result and the dialogs after it are done, under the loading
		/// screen): the menu is loaded and the loading screen goes.
		/// </summary>
		public void OnMessageGame(MessageGame.Type type)
		{
			if (type != MessageGame.Type.LevelFinished)
				return;
			LevelLoader.LoadMenu();
			LoadingScreen.Hide();
		}

		private void Start()
		{
			Env.flags.Set(EnvFlags.GameplayRunning);
			GameMessenger.Get<GameplayLoadedMessage>().Send();
		}

		private void OnDestroy()
		{
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
			if (PlayerController == playerController)
			{
				PlayerController = null;
				ObjectiveController = null;
			}
		}
	}
}
