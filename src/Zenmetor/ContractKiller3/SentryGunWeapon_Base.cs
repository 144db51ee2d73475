using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A turret's weapon: set up from the turret's record, then fired by the turret's states. A
	/// shot only takes a round and plays its sound; each turret weapon deals its own damage.
	/// </summary>
	public class SentryGunWeapon_Base : AmmoWeapon
	{
		public float playHitEffectProbability;

		public virtual void Init(Model.SentryGunRef sentryGunRef, SentryGun.SentryGunInitialData initialData)
		{
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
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
