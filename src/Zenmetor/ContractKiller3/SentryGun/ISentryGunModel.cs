using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// What the turret's states drive: its turning, firing and look.
	/// </summary>
	public interface ISentryGunModel
	{
		/// <summary>
		/// Turns to face target over the given seconds; onStart and onEnd may be null. A new
		/// Rotate replaces one that is running, whose onEnd is then not called.
		/// </summary>
		void Rotate(Vector3 target, float seconds, Action onStart, Action onEnd);

		/// <summary>
		/// Calls onTick every interval seconds until StartIdle or another StartShoot.
		/// </summary>
		void StartShoot(float interval, Action onTick);

		/// <summary>
		/// Stops the firing that StartShoot began.
		/// </summary>
		void StartIdle();

		void StartSleep();

		/// <summary>
		/// Plays the death; a dead turret no longer fires.
		/// </summary>
		void StartDeath();
	}
}
