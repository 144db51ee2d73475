using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A turret's weapon: set up from the turret's record, then fired by the turret's states.
	/// </summary>
	public class SentryGunWeapon_Base : MonoBehaviour
	{
		/// <summary>
		/// Seconds between shots.
		/// </summary>
		public float shotInterval;
		public float reloadTime;
		public float dispersion;
		public bool silenced;
		public float playHitEffectProbability;

		/// <summary>
		/// The unit that carries the weapon.
		/// </summary>
		public Component owner;

		protected DamageDescription _damage;
		protected AmmoDurableProvider _ammoProvider;
		protected ISoundEffect _shotSound;
		protected ISoundEffect _reloadSound;

		public virtual void Init(Model.SentryGunRef sentryGunRef, SentryGun.SentryGunInitialData initialData)
		{
		}

		protected virtual Vector3 firingPosition
		{
			get { return transform.position; }
		}

		protected void InitSound(string id)
		{
			_shotSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(id);
		}

		protected void InitReloadSound(string id)
		{
			_reloadSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(id);
		}

		/// <summary>
		/// A shot goes off: it takes a round and plays the shot sound.
		/// </summary>
		protected virtual void OccureShot()
		{
			_ammoProvider.Consume();
			_shotSound.Play();
		}

		public virtual void MakeShot(Vector3 dir, float damageMultiplier)
		{
			OccureShot();
		}

		public virtual void MakeForwardShot(float damageMultiplier)
		{
			MakeShot(transform.forward, damageMultiplier);
		}

		public virtual void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			MakeShot(target - firingPosition, damageMultiplier);
		}
	}
}
