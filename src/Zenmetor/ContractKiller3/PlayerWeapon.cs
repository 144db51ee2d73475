/*
 * Sets up and runs the player's first-person weapon from a PlayerWeaponDescriptor. SetDescriptor
 * builds the HUD icon and scope objects, wires the scope's handlers into ShotOccured and
 * SetShooting, and applies evolved-weapon colours and shaders; the other members read the values
 * it fills in. Each frame, Update counts down the critical-hit cooldown and moves the heat value.
 * A shot goes through MakeShot, OccureShot and Damage, and Damage calls ModifyDamage to roll the
 * spread and the critical hit. The messenger's view-change messages switch zoomMode and swap the
 * hip and zoom accuracy sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The view-change subscriber interfaces let the messenger call OnViewChangeStarted and
    /// OnViewChangeFinished once Awake has subscribed.
    /// </summary>
    public class PlayerWeapon : AmmoWeapon, Message.ISubscriber, MessageViewChangeFinished.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
        public GameObject bulletCameraProjectileEffect;
        public GameObject bulletCameraTrailEffect;
        public Animation weaponAnimatedObject;
        public AnimationCurve recoilCurve;
        /// <summary>
        /// Raised by OccureShot after every shot; when the scope has a ShootingScopeBehaviour,
        /// SetDescriptor adds that scope's handler here.
        /// </summary>
        public Action ShotOccured;
        /// <summary>
        /// Raised by SetShootingState before _isShootingStarted is updated, so handlers run while
        /// the old flag is still set.
        /// </summary>
        public Action<bool> SetShooting;

        // The scope's handlers, removed when a later descriptor replaces the scope.
        private Action _scopeShotOccured;
        private Action<bool> _scopeSetShooting;

        /// <summary>
        /// Time.timeSinceLevelLoad at the last heat step; UpdateHeat uses the gap since then, and
        /// SetDescriptor resets it so a new descriptor does not start with a large heat jump.
        /// </summary>
        protected float _lastUpdateTime;

        /// <summary>
        /// Total damage of one shot, split across bulletsPerShot in ModifyDamage.
        /// </summary>
        protected float _damageValue;
        /// <summary>
        /// Spread as a fraction: 0.1 gives a damage factor between 0.9 and 1.1.
        /// </summary>
        protected float _damageDelta;

        private ISoundEffect _shellCaseEffect;

        /// <summary>
        /// Seconds between a shot and its shell-case sound.
        /// </summary>
        private float _shellCaseDelay = 0.5f;

        private float _criticalHitChance;				        // Chance of critical hit (from 0 to 100%)
        private float _criticalHitDamageMultiplier;		        // Damage multiplier in critical hit case
        private float _criticalHitCooldown;				        // Cooldown time before there is chance for critical hit again in secs and
        /// <summary>
        /// Counts down by Time.deltaTime in Update; a critical hit is rolled only while it is at or
        /// below zero.
        /// </summary>
        private float _criticalHitCooldownTimer;		        // Timer of critical hit chance

        private string FIRST_PERSON_FIRING_DUMMY_NAME = "fire"; //имя дамми от которого идут выстрелы для первого лица
        private string SILENCER_DUMMY_NAME = "silencer";		//имя дамми  для размещения ствола

        private WeaponAnimationPlayer _weaponAnimationPlayer;

        /// <summary>
        /// The two sets that OnViewChangeFinished and OnViewChangeStarted swap into Accuracy.
        /// </summary>
        private AccuracyDataSet _accuracyHip;
        private AccuracyDataSet _accuracyZoom;

        /// <summary>
        /// These five fill a new RobotShieldDesc on every hit in Damage; the chance is checked
        /// against a 0–100 roll, and on success the critical value multiplies the shield damage
        /// instead of replacing it.
        /// </summary>
        private float _robotShieldDamage;				// 3436 Damage to Robot Shield
        private float _robotShieldCriticalChance;		// 3437 Chance of critical damage value
        private float _robotShieldCriticalDamage;		// 3438 Damage amount on critical damage
        private float _robotShieldDistortion;			// 3439 Initial value of the distortion
        private float _robotShieldBleedThrough;			// 3440 Probability of additional damage

        /// <summary>
        /// Stays between 0 and overheat_time; it grows while shooting and falls while idle or
        /// overheated.
        /// </summary>
        protected float _currentHeatTime;
        /// <summary>
        /// Set when heat passes overheat_time and cleared only when heat is back to zero, so an
        /// overheated weapon must cool down fully before it can fire again.
        /// </summary>
        protected bool _isOverheated;
        /// <summary>
        /// Set only through SetShootingState.
        /// </summary>
        protected bool _isShootingStarted;

        #region public properties

        //lerarence to csv record
        public string lid { get; private set; }

        public WeaponType type { get; private set; }

        public GameObject Model { get; private set; }

        public GameObject HudIcon { get; private set; }

        public GameObject HudScope { get; private set; }

        public float timeBeforeReloadOnScope { get; private set; }

        public FireType fireType { get; private set; }

        public float zoomingFov { get; private set; }

        public float headshot_damage_multiplier { get; private set; }

        public float crosshairWander { get; private set; }

        public AccuracyDataSet Accuracy { get; private set; }

        public float overheat_time { get; private set; }                        // время до перегрева

        public float cooling_time { get; private set; }                         // время до полного остывания

        public float currentHeatTime
        {
            get { return _currentHeatTime; }
        }

        /// <summary>
        /// Descriptor fire rate divided by the reference fire rate, e.g. 12 / 10 = 1.2.
        /// </summary>
        public float fireRateUpgradeCoeff { get; private set; }

        /// <summary>
        /// True only after a change to FirstPersonZooming has finished, and false as soon as a
        /// change to any other view starts.
        /// </summary>
        public bool zoomMode { get; private set; }

        /// <summary>
        /// The "fire" dummy that SetDescriptor finds in the model.
        /// </summary>
        public Transform bulletDummyTransform 
        { 
            get
            {
                return _firingDummy;
            }
        }

        /// <summary>
        /// Copied from the descriptor; it does not depend on whether HudScope has a
        /// ShootingScopeBehaviour.
        /// </summary>
        public bool have_scope { get; private set; }              //имеется ли прицел

        #endregion
        #region galobal callbacks

        /// <summary>
        /// Subscribes to both view-change messages; OnDestroy removes the same two subscriptions.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
        }

        protected override void Start()
        {
            base.Start();

            // Puts the muzzle effect on the "Ally" layer, the same layer SetDescriptor gives the
            // model.
            if (muzzleEffect != null)
            {
                muzzleEffect.SetLayer(LayerMask.NameToLayer("Ally"));
            }
        }

        protected override void OnDestroy()
        {
            // Unsubscribes before base teardown so the messenger keeps no reference to a destroyed
            // weapon.
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);

            base.OnDestroy();
        }

        #endregion
        #region public methods

        /// <summary>
        /// Can be called again with a new descriptor: the earlier HUD icon, scope and scope
        /// handlers are destroyed or removed before new ones are built. Accuracy is set at the top
        /// because dispersion is later read from it.
        /// </summary>
        public virtual void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            _accuracyHip = descriptor.accuracy_data_set_hip;
            _accuracyZoom = descriptor.accuracy_data_set_zoom;
            Accuracy = _accuracyHip;

            _robotShieldDamage = descriptor.robot_shield_damage;
            _robotShieldCriticalChance = descriptor.robot_shield_critical_chance;
            _robotShieldCriticalDamage = descriptor.robot_shield_critical_damage;
            _robotShieldDistortion = descriptor.robot_shield_distortion;
            _robotShieldBleedThrough = descriptor.robot_shield_bleed_through;

            lid = descriptor.lid;
            float fireRate = descriptor.fire_rate;
            float defaultFireRate = descriptor.Ref.Get_fire_rate();
            // The ratio of the upgraded rate to the reference rate.
            fireRateUpgradeCoeff = fireRate/defaultFireRate;
            
            if (HudIcon != null)
            {
                // DestroyImmediate removes the old icon at once, before its replacement is
                // created.
                DestroyImmediate(HudIcon);
            }

            // With no icon path, an empty named GameObject stands in, so the evolved effects and
            // SetActive below always have a target.
            HudIcon = string.IsNullOrEmpty(descriptor.icon_hud) ? new GameObject(descriptor.id + "_hud") : Utils.LoadAndInstantiate(descriptor.icon_hud);
            
            #region evolved weapons
            
            var isEvolved = Env.play.rules.IsWeaponEvolved(descriptor.WeaponRef.id);
            var effectRef = Env.play.GetEvolvedWeaponEffect();
            // Evolved effects need both an evolved weapon and an effect record; the shader block
            // further down checks the same condition.
            if (isEvolved && effectRef != null)
            {
                var color = NGUIText.ParseColor(effectRef.effectColor);

                UIUtil.ApplyStoreIconShaderEffect(effectRef, color, HudIcon);

                if (!string.IsNullOrEmpty(effectRef.hiBGColoredPrefab))
                {
                    var effectColoredGO = Utils.LoadAndInstantiate(effectRef.hiBGColoredPrefab);
                    Utils.PlaceUnder(effectColoredGO, HudIcon.transform);
                    var widgets = effectColoredGO.GetComponentsInChildren<UIWidget>(true);
                    foreach (var widget in widgets)
                    {
                        // Takes the effect colour's RGB but keeps each widget's own alpha.
                        widget.color = new Color(color.r, color.g, color.b, widget.color.a);
                    }
                }
                
                if (!string.IsNullOrEmpty(effectRef.hiBGPrefab))
                {
                    var effectGO = Utils.LoadAndInstantiate(effectRef.hiBGPrefab);
                    Utils.PlaceUnder(effectGO, HudIcon.transform);
                }
            }
            #endregion

            // The icon starts hidden.
            HudIcon.SetActive(false);

            if (HudScope != null)
            {
                DestroyImmediate(HudScope);
            }

            HudScope = Utils.LoadAndInstantiate(descriptor.hud_scope);

            // A zoom slider is added only when the zoom range has two different ends and a slider
            // prefab is given.
            if (descriptor.zooming_fov != descriptor.zooming_fov_max && !string.IsNullOrEmpty(descriptor.prefab_slider))
            {
                var slider = Utils.LoadAndInstantiate(descriptor.prefab_slider);
                Utils.PlaceUnder(slider, HudScope.transform);
                slider.transform.localPosition = Vector3.zero;
                slider.transform.localRotation = Quaternion.identity;
                slider.transform.localScale = Vector3.one;
            
                // Searches the children of HudScope, so the component found may sit on the slider
                // prefab just placed there.
                var sliderComponent = HudScope.GetComponentInChildren<HUDTelescopicSlider>();
                if (sliderComponent != null)
                {
                    sliderComponent.Init(descriptor.zooming_fov, descriptor.zooming_fov_max, descriptor.fake_zooming_fov_min_multiplier, descriptor.fake_zooming_fov_max_multiplier);
                }
            }

            HudScope.SetActive(false);

            var scopeShooting = HudScope.GetComponent<ShootingScopeBehaviour>();
            // The old handlers are removed before the component check, so a new scope without
            // ShootingScopeBehaviour leaves no handlers that point at the destroyed scope.
            ShotOccured -= _scopeShotOccured;
            SetShooting -= _scopeSetShooting;
            if (scopeShooting != null)
            {
                // The third argument is the larger of the start delay and the time needed to fill
                // all charges; e.g. 6 charges at 2 per second gives 3 s, which beats a 1 s delay.
                // With no charge rate the charge time counts as 0, which avoids dividing by zero.
                scopeShooting.Init(descriptor.fire_type, fireRate, Mathf.Max(descriptor.delay_before_start_shooting, descriptor.charges_per_second > 0f ? descriptor.max_charges/descriptor.charges_per_second : 0f));
                // These handlers are kept so that a later SetDescriptor, which destroys this scope,
                // removes them above.
                _scopeShotOccured = () =>
                {
                    // zoomMode is read when the handler runs, not when it is created.
                    scopeShooting.ShotOccured(zoomMode);
                };
                _scopeSetShooting = isShooting =>
                {
                    scopeShooting.SetShooting(isShooting, zoomMode);
                };
                ShotOccured += _scopeShotOccured;
                SetShooting += _scopeSetShooting;
            }
            have_scope = descriptor.have_scope;
                
            
            // The model is this weapon's own GameObject, placed at the player controller's origin.
            Model = gameObject;
            Model.layer = LayerMask.NameToLayer("Ally");
            Model.transform.parent = GameplayController.PlayerController.transform;
            Model.transform.localPosition = Vector3.zero;
            Model.transform.localRotation = Quaternion.identity;

            shotInterval = Utils.GetShotInterval(fireRate);
            reloadTime = descriptor.reload_time;
            dispersion = Accuracy.dispersion;

            // The second argument is true exactly when the clip size is 0.
            _ammoProvider = new AmmoDurableProvider(descriptor.clip_size, descriptor.clip_size == 0);
            bulletsPerShot = descriptor.bullets_per_shot;
            bulletsInBurst = descriptor.bullets_in_burst;
            fireType = descriptor.fire_type;
            silenced = descriptor.silenced;
            type = descriptor.type;
            crosshairWander = descriptor.crosshair_wander;

            // Only burst weapons keep a burst size; every other fire type fires one bullet per
            // burst.
            if (fireType != FireType.burst)
                bulletsInBurst = 1;

            _damageDelta = descriptor.damage_delta;
            _damageValue = descriptor.damage_value;

            // The starting damage record; ModifyDamage rewrites its damage and critical fields on
            // every hit.
            _damage = new DamageDescription(
                descriptor.damage_value,
                descriptor.human_multiplier,
                descriptor.turrets_multiplier,
                descriptor.explosives_multiplier,
                descriptor.damage_value,
                descriptor.is_stun,
                false,
                null);

            zoomingFov = descriptor.zooming_fov;

            projectileSpeed = descriptor.bullet_speed;
            timeBeforeReloadOnScope = descriptor.timeBeforeReloadOnScope;

            overheat_time = descriptor.overheat_time;
            cooling_time = descriptor.cooling_time;
            // Heat starts fresh for each descriptor.
            _currentHeatTime = 0.0f;
            _isOverheated = false;
            _lastUpdateTime = Time.timeSinceLevelLoad;
            
            _criticalHitChance = descriptor.crit_chance;
            _criticalHitDamageMultiplier = descriptor.crit_damage_multiplier;
            _criticalHitCooldown = descriptor.crit_cooldown;
            // A zero timer lets the first hit roll for a critical.
            _criticalHitCooldownTimer = 0;

            headshot_damage_multiplier = descriptor.headshot_damage_multiplier;
            
            _firingDummy = FindDummyInTransform(Model.transform, FIRST_PERSON_FIRING_DUMMY_NAME); // ищем дамми в котором должен быть ствол 

            // The silencer model needs both the silenced flag and a prefab path; the sound choice
            // below checks only the flag.
            if (silenced && !string.IsNullOrEmpty(descriptor.prefab_silencer))
            {
                AssingSilencer(descriptor.prefab_silencer);
            }
                                
            if (descriptor.silenced)
            {
                InitSound(descriptor.silenced_shoot_sound_id);
            }
            else
            {
                InitSound(descriptor.shoot_sound_id);
            }
            InitReloadSound(descriptor.reload_sound_id);

            // Stays null without an animated object; OccureShot checks for that.
            if (weaponAnimatedObject != null)
                _weaponAnimationPlayer = new WeaponAnimationPlayer(weaponAnimatedObject);

            if (!string.IsNullOrEmpty(descriptor.WeaponRef.shot_effect_prefab))
                ShotEffect = Utils.LoadAndInstantiate(descriptor.WeaponRef.shot_effect_prefab).GetComponent<WeaponShotEffect>();

            // MakeShot plays this sound only when it is set.
            if (!string.IsNullOrEmpty(descriptor.WeaponRef.Get_shell_case_sound_id()))
                _shellCaseEffect = SoundManager.SoundManager.Instance.GetEffect(descriptor.WeaponRef.Get_shell_case_sound_id());

            #region shader & color effects
            if (isEvolved && effectRef != null)
            {
                var color = NGUIText.ParseColor(effectRef.effectColor);
                // Includes inactive children.
                var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
                var weaponTransparentRenderers = new List<Renderer>();
                var weaponRenderers = new List<Renderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Renderers whose first material is in a Transparent queue are skipped. Of the
                    // rest, those with "scope" in their name go to the scope list and all others
                    // go to the model list.
                    if (!renderers[i].materials[0].GetTag("Queue",false).Contains("Transparent"))
                    {
                        if (renderers[i].name.ToLower().Contains("scope"))
                        {
                            weaponTransparentRenderers.Add(renderers[i]);
                        }
                        else
                        {
                            weaponRenderers.Add(renderers[i]);
                        }
                    }
                }
                
                if (!string.IsNullOrEmpty(effectRef.scopeModelShader))
                {
                    for (int i = 0; i < weaponTransparentRenderers.Count; i++)
                    {
                        // Works on a copy of the shared material, so the shader change affects
                        // only this renderer.
                        var mat = new Material(weaponTransparentRenderers[i].sharedMaterial);
                        mat.shader = Shader.Find(effectRef.scopeModelShader);
                        mat.SetColor("_EffectColor", color);
                        foreach (var kvp in effectRef.smShaderFloatParametersAndValues)
                        {
                            mat.SetFloat(kvp.Key, kvp.Value);
                        }
                        weaponTransparentRenderers[i].material = mat;
                    }
                }

                if (!string.IsNullOrEmpty(effectRef.modelShader))
                {
                    for (int i = 0; i < weaponRenderers.Count; i++)
                    {
                        var mat = new Material(weaponRenderers[i].sharedMaterial);
                        mat.shader = Shader.Find(effectRef.modelShader);
                        mat.SetColor("_EffectColor", color);
                        foreach (var kvp in effectRef.mShaderFloatParametersAndValues)
                        {
                            mat.SetFloat(kvp.Key, kvp.Value);
                        }
                        weaponRenderers[i].material = mat;
                    }
                }
            }
            #endregion
            // Adds the transparency controller only if missing, and initialises it on every call.
            var comp = gameObject.GetComponent<PlayerWeaponTransparencyController>();
            if (comp == null)
                comp = gameObject.AddComponent<PlayerWeaponTransparencyController>();
            comp.Init();
        }
        /// <summary>
        /// Loads the prefab and attaches it at the local origin of the "silencer" dummy.
        /// </summary>
        private void AssingSilencer(string prefabPath)
        {
            UnityEngine.Object prefab = Utils.Load(prefabPath);
            
            var silencer = Utils.Instantiate(prefab);
            var node = FindDummyInTransform(Model.transform, SILENCER_DUMMY_NAME);
            silencer.transform.parent = node;
            silencer.transform.localPosition = Vector3.zero;
            silencer.transform.localRotation = Quaternion.identity;
        }
        protected override void Update()
        {
            base.Update();
            UpdateCriticalHitTimer();
            UpdateHeat();
        }
        protected void UpdateCriticalHitTimer()
        {
            // Can end slightly below zero; any value at or below zero allows a roll.
            if (_criticalHitCooldownTimer > 0)
                _criticalHitCooldownTimer -= Time.deltaTime;
        }
        /// <summary>
        /// Heat rises one unit per second of shooting and falls at overheat_time / cooling_time per
        /// second, so a full bar cools in cooling_time. With overheat_time 5 and cooling_time 2,
        /// heat falls 2.5 per second. If overheat_time is zero or less, heat is off and
        /// _lastUpdateTime is not advanced.
        /// </summary>
        protected virtual void UpdateHeat()
        {
            if (overheat_time <= 0)
                return;

            var delta = (Time.timeSinceLevelLoad - _lastUpdateTime);

            // Falls to the else branch while overheated, even if the trigger is still held, so the
            // weapon cools down.
            if (!_isOverheated && _isShootingStarted)
            {
                _currentHeatTime += delta;
                if (_currentHeatTime > overheat_time)
                {
                    _currentHeatTime = overheat_time;
                    _isOverheated = true;
                }
            }
            else
            {
                _currentHeatTime -= delta * (overheat_time / cooling_time);
                if ( _currentHeatTime < 0)
                {
                    _currentHeatTime = 0;
                    _isOverheated = false;
                }
            }

            _lastUpdateTime = Time.timeSinceLevelLoad;
        }

        public virtual void StopFiring()
        {}

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public void CorrectDispersion(float newDispersion)
        {
            // Adds the change and keeps the result between the set's base and maximum; e.g. 0.5 +
            // 0.3 with range 0.5–0.7 gives 0.7, and a negative change lowers it no further than
            // the base.
            dispersion = Mathf.Clamp(dispersion + newDispersion, Accuracy.dispersion, Accuracy.maxDispersion);
        }

        public bool IsOverheated() // перегрев
        {
            return _isOverheated;
        }

        public virtual void SetShootingState(bool shooting) // изменение статуса стрельбы
        {
            if (SetShooting != null)
            {
                SetShooting(shooting);
            }
            _isShootingStarted = shooting;
        }

        public virtual bool CheckPossibilityForStartShot()
        {
            // Same test as CheckShotAbility: ammo left and not overheated.
            return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
        }

        #endregion

        #region positions
        protected override Vector3 firingPosition
        {
            get
            {
                // Shots start at the main camera; Damage uses hitPoint minus this as the hit
                // direction.
                return Camera.main.transform.position;
            }
        }

        /// <summary>
        /// Returns position of the dummy inside 3d gun model
        /// </summary>
        protected override Vector3 visualPosition
        {
            get
            {
                // Otherwise the base position is used, which the summary describes as the gun
                // model's dummy.
                if (zoomMode)
                {
                    // In zoom mode the visual origin is the point at the screen centre on the near
                    // plane instead of the gun model.
                    Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, Camera.main.nearClipPlane);
                    return Camera.main.ScreenToWorldPoint(screenCenter);
                }


                return base.visualPosition;
            }
        }
        #endregion

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
           base.MakeShot(dir,damageMultiplier);
            // The coroutine starts only while the object is active, because Unity cannot start a
            // coroutine on an inactive GameObject.
            if(_shellCaseEffect!=null && gameObject.activeSelf)
                StartCoroutine(PlayShellCaseEffect(dir));
        }

        private IEnumerator PlayShellCaseEffect(Vector3 direction)
        {
            yield return new WaitForSeconds(_shellCaseDelay);
            // visualPosition is read after the delay, then shifted by 0–1 units sideways from the
            // shot direction (up × direction) and 0–1 units down.
            _shellCaseEffect.Play(visualPosition + Vector3.Cross(Vector3.up, direction) * UnityEngine.Random.Range(0,1f) + Vector3.down*UnityEngine.Random.Range(0,1f));
        }


        #region damage

        /// <summary>
        /// Modify damage mechanics base on some weapon-specific ability, like critical hit or long distance damage pernalty
        /// </summary>
        /// <param name="damageDescription"> Base damage before modification </param>
        /// <param name="distance"> Distance to target </param>
        /// <returns> Modified damage </returns>
        protected override DamageDescription ModifyDamage(DamageDescription damageDescription, float distance)
        {
            // Works on the _damage field rather than the argument. E.g. 60 damage over 3 bullets
            // gives 20 each, and a spread of 0.1 makes that 18–22. Beyond 1000 units the damage
            // becomes 0. If the cooldown is over and a 0–100 roll is below the chance, the damage
            // is multiplied and the cooldown restarts. A hit past 1000 can still roll a critical
            // at zero damage.
            _damage.critical = false;
            _damage.damage = _damageValue / bulletsPerShot;
            var damageDelta = 1 + UnityEngine.Random.Range(-_damageDelta, _damageDelta);
            _damage.damage *= damageDelta;

            if (distance > 1000)
                _damage.damage = 0;

            if (_criticalHitCooldownTimer <= 0)
            {
                var criticalVal = UnityEngine.Random.Range(0f, 100f);
                if (criticalVal < _criticalHitChance)
                {
                    _damage.critical = true;
                    _damage.damage *= _criticalHitDamageMultiplier;
                    _criticalHitCooldownTimer = _criticalHitCooldown;
                }
            }

            return _damage;
        }

        protected override DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
        {
            // The result is assigned back to _damage, which the projectile description below
            // reads.
            _damage = ModifyDamage(_damage, distance);

            DamageDescription.RobotShieldDesc robotShieldDamage = new DamageDescription.RobotShieldDesc();
            robotShieldDamage.damage = _robotShieldDamage;
            robotShieldDamage.bleedThrough = _robotShieldBleedThrough;
            robotShieldDamage.isCritical = false;
            robotShieldDamage.distortion = _robotShieldDistortion;

            // The shield critical is rolled on every hit, separately from the normal critical and
            // with no cooldown.
            var robotShieldCriticalVal = UnityEngine.Random.Range(0f, 100f);
            if (robotShieldCriticalVal < _robotShieldCriticalChance)
            {
                robotShieldDamage.damage *= _robotShieldCriticalDamage;
                robotShieldDamage.isCritical = true;
            }
            ProjectileDamageDescription damageDescription = new ProjectileDamageDescription(
                _damage.damage * _globalDamageMultiplier,
                _damage.human_multiplier,
                _damage.turrets_multiplier,
                _damage.explosives_multiplier,
                _damage.stun,
                _damage.critical,
                hitPoint - firingPosition,
                hitPoint,
                impactForceFactor,
                robotShieldDamage);

            return hitable.destructible.ReceiveDamage(this, damageDescription, hitable);
        }

        #endregion

        protected override void OccureShot() //произошел выстрел
        {
            base.OccureShot();

            // Sends the ammo count after the base shot handling has run.
            GameMessenger.Get<MessageAmmoChanged>().Send(this, ammo, ammoCapacity);

            if (_weaponAnimationPlayer != null)
            {
                // The shoot animation lasts one shot interval.
                _weaponAnimationPlayer.Play(WeaponAnimationPlayer.State.Shoot, shotInterval);
            }

            if (ShotOccured != null)
            {
                ShotOccured();
            }
        }

        public virtual void OnViewChangeFinished(ViewType viewType) //изменения типа камеры закончился
        {
            // Only the end of a change to the zoom view turns zoom on; the start of that change
            // does nothing here.
            if (viewType == ViewType.FirstPersonZooming)
            {
                zoomMode = true;

                ChangeAccuracySet(_accuracyZoom);
            }
        }

        public virtual void OnViewChangeStarted(ViewType viewType) //началось изменение типа камеры
        {
            // The start of a change to any other view turns zoom off at once.
            if (viewType != ViewType.FirstPersonZooming)
            {
                zoomMode = false;

                ChangeAccuracySet(_accuracyHip);
            }
        }

        private void ChangeAccuracySet(AccuracyDataSet accuracy)
        {
            Accuracy = accuracy;
            // Accuracy is always replaced, but dispersion is reset and the change announced only
            // when this is the owner's current weapon.
            if (owner != null && object.ReferenceEquals(this, (owner as PlayerUnit).weaponBehaviour.weapon))
            {
                dispersion = Accuracy.dispersion;
                GameMessenger.Get<MessageAccuracyDataSetChanged>().Send(Accuracy);
            }
        }

        protected override bool CanPlayMuzzleEffect()
        {
            // No muzzle effect while zoomed.
            return !zoomMode;
        }

        public override bool CheckShotAbility()//проверка возможности выстрела
        {
            return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
        }
    }
}
