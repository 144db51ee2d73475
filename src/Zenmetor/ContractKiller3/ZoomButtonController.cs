/*
 * Shows the zoom button only when the newly equipped weapon has a scope, and hides it for a null
 * weapon. While a tutorial is in progress, the TutorialElement on the same object must also report
 * Visible. The Awake subscription keeps it listening while hidden.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ZoomButtonController : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber
	{
		public void Awake()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
		}

		public void OnDestroy()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
		}

		public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
		{
			bool visible = newWeapon != null && newWeapon.have_scope;
			if (TutorialProps.InProgress)
			{
				visible = visible && GetComponent<TutorialElement>().Visible;
			}
			gameObject.SetActive(visible);
		}
	}
}
