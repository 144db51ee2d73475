using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The time left on a watchdog item, counting down to its expiration on the server's clock
	/// (no time below zero).
	/// </summary>
	public class WatchdogTimerPlate : MonoBehaviour
	{
		public LabelLocalization Label;

		private WatchdogItem _item;

		public void Init(WatchdogItem item)
		{
			_item = item;
			UpdateTimer();
		}

		private void Update()
		{
			if (_item != null)
				UpdateTimer();
		}

		private void UpdateTimer()
		{
			TimeSpan left = _item.ExpirationTime - Env.serverTime.UtcNow;
			Label.nonLocalizedText = left.ToStringStyle1();
		}
	}
}
