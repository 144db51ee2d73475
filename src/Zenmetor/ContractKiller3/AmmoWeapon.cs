using System.Collections;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the weapons that fire rounds from an ammo provider. A shot takes a round, plays the
	/// shot sound and the muzzle flash, then traces each of its pellets from the firing position,
	/// spread by the dispersion, and damages the first Hitable it meets.
	/// </summary>
	public class AmmoWeapon : MonoBehaviour
	{
		public MuzzleEffect muzzleEffect;
		public WeaponShotEffect ShotEffect;

		/// <summary>
		/// Seconds between shots.
		/// </summary>
		public float shotInterval;
		public float reloadTime;
		public float dispersion;
		public bool silenced;
		public int bulletsPerShot = 1;
		public int bulletsInBurst = 1;
		public float projectileSpeed;
		public float impactForceFactor = 1f;

		/// <summary>
		/// The unit that carries the weapon.
		/// </summary>
		public Component owner;

		protected DamageDescription _damage;
		protected AmmoDurableProvider _ammoProvider;
		[SerializeField]
		protected Transform _firingDummy;
		protected float _globalDamageMultiplier = 1f;
		protected ISoundEffect _shotSound;
		protected ISoundEffect _reloadSound;

		public int ammo
		{
			get { return _ammoProvider.ammo; }
		}

		public int ammoCapacity
		{
			get { return _ammoProvider.capacity; }
		}

		/// <summary>
		/// Whether the clip is being filled again.
		/// </summary>
		public bool reloading { get; private set; }

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual Vector3 firingPosition
		{
			get { return transform.position; }
		}

		protected virtual Vector3 visualPosition
		{
			get { return _firingDummy != null ? _firingDummy.position : transform.position; }
		}

		/// <summary>
		/// The dummy of that name below the transform; null when there is none.
		/// </summary>
		protected Transform FindDummyInTransform(Transform root, string dummyName)
		{
			return root.FindChildTransform(dummyName);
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
		/// Fills the clip again: the reload sound plays, and the rounds are back once reloadTime
		/// has passed.
		/// </summary>
		public IEnumerator Reload()
		{
			reloading = true;
			_reloadSound.Play();
			yield return new WaitForSeconds(reloadTime);
			_ammoProvider.Reload();
			reloading = false;
		}

		public virtual bool CheckShotAbility()
		{
			return _ammoProvider.AnyAmmoLeft();
		}

		protected virtual bool CanPlayMuzzleEffect()
		{
			return true;
		}

		/// <summary>
		/// A shot goes off: it takes a round and plays the shot sound.
		/// </summary>
		protected virtual void OccureShot()
		{
			_ammoProvider.Consume();
			_shotSound.Play();
		}

		/// <summary>
		/// Fires along dir; the multiplier scales the damage of each pellet that hits.
		/// </summary>
		public virtual void MakeShot(Vector3 dir, float damageMultiplier)
		{
			_globalDamageMultiplier = damageMultiplier;
			OccureShot();

			if (CanPlayMuzzleEffect() && muzzleEffect != null)
			{
				muzzleEffect.Play(visualPosition, dir.normalized, 1f);
			}
			if (ShotEffect != null)
			{
				ShotEffect.Play(visualPosition, dir.normalized);
			}

			for (int i = 0; i < bulletsPerShot; i++)
			{
				RaycastHit hit;
				Vector3 pelletDir = dir.normalized + UnityEngine.Random.insideUnitSphere * dispersion;
				if (!Physics.Raycast(firingPosition, pelletDir, out hit, Mathf.Infinity))
					continue;
				Hitable hitable = hit.collider.GetComponent<Hitable>();
				if (hitable != null && hitable.destructible != null)
					Damage(hitable, hit.distance, hit.point);
			}
		}

		protected virtual DamageDescription ModifyDamage(DamageDescription damageDescription, float distance)
		{
			return damageDescription;
		}

		protected virtual DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
		{
			return hitable.destructible.ReceiveDamage(this, ModifyDamage(_damage, distance), hitable);
		}
	}
}
