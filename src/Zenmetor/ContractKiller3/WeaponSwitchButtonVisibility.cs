/*
 * Mirrors the weapon switch button visibility message onto this object's active state and exposes
 * the last value through Visible. It subscribes in Awake and unsubscribes in OnDestroy, so it
 * keeps listening while the object is inactive.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponSwitchButtonVisibility : MonoBehaviour, MessageWeaponSwitchButtonVisibility.ISubscriber
	{
		private bool _visible;

		public bool Visible
		{
			get { return _visible; }
		}

		private void Awake()
		{
			_visible = false;
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Unsubscribe(this);
		}

		public void OnWeaponSwitchButtonVisibility(bool visible)
		{
			_visible = visible;
			gameObject.SetActive(visible);
		}
	}
}
