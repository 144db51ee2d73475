using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission being played: the root of the gameplay, made when a level has been built. Its
	/// parts are reached statically while it runs; the in-mission hints start once the level has
	/// loaded and its HUD is up.
	/// </summary>
	public class GameplayController : MonoBehaviour, LevelLoadedMessage.ISubscriber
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
			Model.MissionRef mission = PrototypeGame.Mission == null ? null : PrototypeGame.Mission.Ref;
			ObjectiveController = new ObjectiveController { Objective = mission != null && mission.objective == Model.ObjectiveType.KillAll ? new ObjectiveKillAll() : new Objective() };
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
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

		private void Start()
		{
			Env.flags.Set(EnvFlags.GameplayRunning);
			GameMessenger.Get<GameplayLoadedMessage>().Send();
		}

		private void OnDestroy()
		{
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
			if (PlayerController == playerController)
			{
				PlayerController = null;
				ObjectiveController = null;
			}
		}
	}
}
