using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial's overlay on a screen, with the message box the tutorial steps write to. It
	/// tells the tutorials when it has started and when it is destroyed.
	/// </summary>
	public class TutorialHUD : MonoBehaviour
	{
		public TutorialMessage Message;

		void Start()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Send(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Send();
		}
	}
}
