/*
 * Sentry minigun weapon. Init reads fire rate, sounds and stun from the gun's template and the
 * damage values from the initial data, and gives the gun unlimited ammo. Each shot goes through
 * the base shot handling and announces MessageEnemyShootToPlayer. If the multiplier is positive,
 * the template damage goes straight to the protagonist's destructible, whatever direction was
 * fired. Forward shots jitter the barrel direction slightly.
 */
using UnityEngine;
using System;
using Zenmetor.SoundManager;
using Zenmetor.Animations;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3.SentryGun
{
    public class SentryGunWeapon_Minigun : SentryGunWeapon_Base
    {
        private Zenmetor.Destructible.Destructible _playerDestructible;
        private Unit _owner;

        public override void Init(Model.SentryGunRef sentryGunRef, SentryGunInitialData initialData)
        {
            Model.SentryGunTemplateRef templateRef = PrototypeGame.Mission.GetTemplateRef(sentryGunRef) as Model.SentryGunTemplateRef;
            
            shotInterval = Utils.GetShotInterval((float)templateRef.fire_rate);
            reloadTime = 0;
            dispersion = 0;
            silenced = false;
            // Hit effects play with the probability set by the current quality level.
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            
            _damage = new DamageDescription(initialData.Damage, 1, 0, 1, initialData.DamageThroughCover, templateRef.is_stun, false, null);
            // Int32.MaxValue rounds means the gun does not run out of ammo.
            _ammoProvider = new AmmoDurableProvider(Int32.MaxValue, false);

            InitSound(templateRef.shoot_sound_id);
            InitReloadSound(templateRef.reload_sound_id);
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            base.MakeShot(dir, damageMultiplier);
            // The owner is cast on first use and cached. If the cast gives null, it is tried again
            // on the next shot.
            if (_owner == null)
            {
                _owner = owner as Unit;
            }

            GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);
            // Any multiplier above float.Epsilon deals the full template damage, so the
            // multiplier's size does not matter. A multiplier of 0 still plays the shot.
            if (damageMultiplier > float.Epsilon)
                DealDamage(false);
        }

        public override void MakeForwardShot(float damageMultiplier)
        {
            Vector3 dir = transform.forward;
            // insideUnitSphere has length at most 1, so the direction moves by at most 0.03 from
            // the unit forward vector, about 1.7 degrees.
            dir = dir + 0.03f * UnityEngine.Random.insideUnitSphere;
            MakeShot(dir, damageMultiplier);
        }

        public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
        {
            Vector3 dir = target - firingPosition;

            MakeShot(dir, damageMultiplier);
        }

        private void DealDamage(bool stationaryDamage)
        {
            // The protagonist's destructible is looked up on first damage and then cached.
            if (_playerDestructible == null)
                _playerDestructible = GameplayController.PlayerController.Protagonist.destructible;
            // With the flag set, damage is a fixed 50 in place of the template damage. MakeShot
            // passes false.
            var damage = (stationaryDamage) ? 50 : _damage.damage;
            // The damage direction is the weapon's forward vector and the hit point is the
            // player's position, so damage does not depend on where the shot went.
            var projectileDamage = new ProjectileDamageDescription(damage,
                                                                   _damage.human_multiplier, _damage.turrets_multiplier,
                                                                   _damage.explosives_multiplier, _damage.cover_damage,
                                                                   _damage.stun,
                                                                   _damage.critical, transform.forward, _playerDestructible.transform.position, 1f, null);
            _playerDestructible.ReceiveDamage(this, projectileDamage);
        }
    }
}
