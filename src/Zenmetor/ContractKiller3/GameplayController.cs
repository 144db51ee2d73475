using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission being played: the root of the gameplay, made when a level has been built. Its
	/// parts are reached statically while it runs.
	/// </summary>
	public class GameplayController : MonoBehaviour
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
			ObjectiveController = new ObjectiveController { Objective = new Objective() };
		}

		private void Start()
		{
			Env.flags.Set(EnvFlags.GameplayRunning);
			GameMessenger.Get<GameplayLoadedMessage>().Send();
		}

		private void OnDestroy()
		{
			if (PlayerController == playerController)
			{
				PlayerController = null;
				ObjectiveController = null;
			}
		}
	}
}
