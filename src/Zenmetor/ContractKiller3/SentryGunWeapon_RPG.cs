/*
 * Sentry rocket weapon. Every shot spawns a projectile at the firing dummy and sends flight start
 * and finish messages. When the projectile reaches its destination, the explosion sound plays and
 * the protagonist takes damage by distance. Within the full damage radius the protagonist takes
 * the full damage, within the reduced radius the reduced damage, and beyond that nothing. Init
 * replaces the default radii with template values and preloads the projectile prefab. Aimed shots
 * pick a speed that makes the flight last _flightTime, and other shots fly at a fixed speed.
 */
using System;
using Zenmetor.Destructible;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SentryGunWeapon_RPG : SentryGunWeapon_Base
    {
        private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
        private const string _explosionSoundId = "exx_1";

        private Zenmetor.Destructible.Destructible _targetDestructible;
        /// <summary>
        /// Both radii are overwritten with template values in Init.
        /// </summary>
        private float _fullDamageRadius = 2;
        private float _reducedDamageRadius = 4;
        private DamageDescription _reducedDamage;
        private ISoundEffect _explosionEffect;
        private ISoundEffectInstance _explosionSoundInstance;
        /// <summary>
        /// Passed to Throw as the projectile's time to live.
        /// </summary>
        private float _timeToLive = 10;
        private float _flightTime = 1f;
        private float _projectileVelocity = 20f;

        public override void Init(Model.SentryGunRef sentryGunRef, SentryGun.SentryGunInitialData initialData)
        {
            Model.SentryGunTemplateRef templateRef = PrototypeGame.Mission.GetTemplateRef(sentryGunRef) as Model.SentryGunTemplateRef;

            shotInterval = Utils.GetShotInterval((float)templateRef.fire_rate);
            reloadTime = 0;
            dispersion = 0;
            silenced = false;
            playHitEffectProbability = 1;

            _fullDamageRadius = templateRef.full_dmg_radius;
            _reducedDamageRadius = templateRef.reduced_dmg_radius;

            _damage = new DamageDescription(initialData.Damage, 1, 0, 1, initialData.DamageThroughCover, templateRef.is_stun, false, null);
            // The reduced hit uses DamageReduced for both the damage and the cover argument, and
            // never stuns.
            _reducedDamage = new DamageDescription(initialData.DamageReduced, 1, 0, 1, initialData.DamageReduced, false, false, null);

            _ammoProvider = new AmmoDurableProvider(Int32.MaxValue, true);

            _explosionEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(_explosionSoundId);

            InitSound(templateRef.shoot_sound_id);
            InitReloadSound(templateRef.reload_sound_id);
            // prepare projectile prefab preloading
            Utils.Load(_projectilePrefab);
        }

        public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
        {
            Vector3 dir = target - firingPosition;
            // The speed is distance divided by flight time, so a target 15 units away gets speed
            // 15 and the flight lasts 1 second.
            MakeShotWithVelocity(dir, dir.magnitude / _flightTime);
        }

        public override void MakeForwardShot(float damageMultiplier)
        {
            // Rockets ignore damageMultiplier: no shot path passes it on, and damage is decided
            // only in ProjectileCollided.
            MakeShot(transform.forward, damageMultiplier);
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            MakeShotWithVelocity(dir, _projectileVelocity);
        }

        private void MakeShotWithVelocity(Vector3 dir, float velocity)
        {
            // The protagonist's destructible is read again on every shot and stored for
            // ProjectileCollided, which measures the blast distance to it.
            _targetDestructible = GameplayController.PlayerController.Protagonist.destructible;
            OccureShot();

            if (CanPlayMuzzleEffect() && muzzleEffect != null)
            {
                muzzleEffect.Play(visualPosition, dir.normalized, 1f);
            }
            ThrowableObject throwable = ThrowableObject.Create(_projectilePrefab);
            // The handler is attached to each new projectile, and it receives that projectile when
            // it reaches its destination.
            throwable.ReachedDestinationEvent += ProjectileCollided;
            // Attaching with zero offset and identity rotation places the projectile at the firing
            // dummy. It is then detached before Throw launches it along dir.
            throwable.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
            throwable.Detach();
            throwable.Throw(dir, null, velocity, _timeToLive);
            GameMessenger.Get<MessageMissileStartedFlight>().Send(throwable, new Ray(_firingDummy.position, dir), false);
        }

        private void ProjectileCollided(ThrowableObject throwable)
        {
            _explosionEffect.Play(throwable.transform.position);

            // Squared distances are compared with squared radii. With radii 2 and 4, a blast 3
            // units away gives 9, which is not under 4 but is under 16, so the reduced damage
            // applies; at 5 units, 25 means no damage.
            float dist2 = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;
            if (dist2 < _fullDamageRadius * _fullDamageRadius)
            {
                ExplosiveDamageDescription explosiveDamage = new ExplosiveDamageDescription(_damage.damage, _damage.human_multiplier, _damage.turrets_multiplier,
                                                                                             _damage.explosives_multiplier, _damage.cover_damage, false, throwable.transform.position, _damage.robot_shield_desc);
                _targetDestructible.ReceiveDamage(this, explosiveDamage, _targetDestructible);
            }
            else if (dist2 < _reducedDamageRadius * _reducedDamageRadius)
            {
                ExplosiveDamageDescription explosiveDamage = new ExplosiveDamageDescription(_reducedDamage.damage, _reducedDamage.human_multiplier, _reducedDamage.turrets_multiplier,
                                                                                             _reducedDamage.explosives_multiplier, _reducedDamage.cover_damage, false, throwable.transform.position, _reducedDamage.robot_shield_desc);
                _targetDestructible.ReceiveDamage(this, explosiveDamage, _targetDestructible);
            }
            // The finished message is sent whether or not the blast did damage.
            GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable, false);
        }
    }
}
