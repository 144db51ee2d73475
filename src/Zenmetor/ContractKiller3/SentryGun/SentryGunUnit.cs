using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A turret of the level, made at its spawn node as the level loads: the look of its appearance
	/// tag for the room's nav mesh, a destructible that the player's shots hit, the weapon of its
	/// kind and its sparks. It sleeps until the player comes into its room; then the state machine
	/// of its kind turns it to the player and fires. Destroyed, it dies in sparks; once the mission
	/// has its result, it falls silent.
	/// </summary>
	public class SentryGunUnit : Unit, ISentryGunModel, ISentryGunSoundModel, ICoroutineRunner
	{
		private const string MINIGUN_PREFAB_PATH = "Enemies/SentryGunWeapon_Minigun";
		private const string ROCKET_PREFAB_PATH = "Enemies/SentryGunWeapon_RPG";
		private const float DEATH_SPARKS_TIME = 1.5f;

		private const string ACTIVATE_SOUND_ID = "sentry_activate";
		private const string TURN_SOUND_ID = "sentry_turn";
		private const string SPIN_UP_SOUND_ID = "sentry_spin_up";
		private const string SPIN_SOUND_ID = "sentry_spin";
		private const string SPIN_DOWN_SOUND_ID = "sentry_spin_down";
		private const string DIE_SOUND_ID = "sentry_die";

		private IStateMachineEventTriggerer _stateMachine;
		private SentryGunSparks _sparks;
		private UnitPlate _plate;
		private Coroutine _rotation;
		private Coroutine _shooting;
		private ISoundEffectInstance _turnSound;
		private ISoundEffectInstance _spinSound;
		private bool _silent;

		public SentryGunRef Ref { get; private set; }

		/// <summary>
		/// The turret of the record at the node, asleep; its look is the appearance of its tag made
		/// for the nav mesh, or else the first of its tag.
		/// </summary>
		public static SentryGunUnit Create(SentryGunRef sgRef, EnemySpawnNode node, string navMesh)
		{
			SentryGunAppearanceRef appearance = Env.play.reference.GetAll<SentryGunAppearanceRef>()
				.Where(a => a.enemy_appearance_tag == sgRef.appearance_tag)
				.OrderBy(a => a.navmesh_id != navMesh)
				.First();
			GameObject go = Utils.LoadAndInstantiate(appearance.prefab_id);
			go.PlaceUnder(node.transform);
			SentryGunUnit gun = go.AddComponent<SentryGunUnit>();
			gun.Init(sgRef);
			return gun;
		}

		/// <summary>
		/// The mission takes the record's template; the turret's health and damage are the record's.
		/// </summary>
		private void Init(SentryGunRef sgRef)
		{
			Ref = sgRef;
			if (PrototypeGame.Mission.GetTemplateRef(sgRef) == null)
				PrototypeGame.Mission.templateRefs.Add(sgRef, Env.play.reference.Get<SentryGunTemplateRef>(sgRef.template_id));

			destructible = gameObject.AddComponent<Zenmetor.Destructible.Destructible>();
			destructible.health = sgRef.health;
			destructible.isTurret = true;
			destructible.Destroyed += OnDestroyed;
			gameObject.AddComponent<BoxCollider>();
			gameObject.AddComponent<Hitable>().destructible = destructible;

			bool rocket = sgRef.kind == SentryGunRef.Kind.rocket;
			var weapon = Utils.LoadAndInstantiate(rocket ? ROCKET_PREFAB_PATH : MINIGUN_PREFAB_PATH).GetComponent<SentryGunWeapon_Base>();
			weapon.gameObject.PlaceUnder(transform);
			weapon.owner = this;
			weapon.Init(sgRef, new SentryGunInitialData { Damage = sgRef.damage, DamageThroughCover = sgRef.damage_through_cover, DamageReduced = sgRef.damage_reduced });

			// The spark effect's art is a blank placeholder: a particle system, kept hidden.
			var spark = new GameObject("Spark", typeof(ParticleSystem));
			spark.SetActive(false);
			spark.PlaceUnder(transform);
			_sparks = gameObject.AddComponent<SentryGunSparks>();
			_sparks.EffectPrototypes = new[] { spark };

			_turnSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(TURN_SOUND_ID);
			_spinSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(SPIN_SOUND_ID);

			Func<Vector3> player = () => GameplayController.PlayerController.Protagonist.transform.position;
			IStateMachine stateMachine = rocket
				? (IStateMachine)new SentryGunStateMachine_RocketType(this, this, player, sgRef, weapon, this)
				: new SentryGunStateMachine_MinigunType(this, this, player, player, sgRef, weapon, this);
			stateMachine.Start();
			_stateMachine = (IStateMachineEventTriggerer)stateMachine;
		}

		/// <summary>
		/// The player has come into the turret's room: it wakes, and its plate shows on the HUD's
		/// plates, when there is a HUD.
		/// </summary>
		public void Alert()
		{
			if (HUDController.PlatesUICamera != null)
				_plate = UnitPlate.Create(this, HUDController.PlatesUICamera.transform);
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.Alerted>.Instance);
		}

		private void OnDestroyed(Zenmetor.Destructible.Destructible destroyed)
		{
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.Killed>.Instance);
		}

		private void Update()
		{
			if (!_silent && GameplayController.Present && !GameplayController.isGameplayActive)
			{
				_silent = true;
				_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.FinalSequenceState>.Instance);
			}
		}

		private void OnDestroy()
		{
			_turnSound.Dispose();
			_spinSound.Dispose();
		}

		#region ISentryGunModel

		public void Rotate(Vector3 target, float seconds, Action onStart, Action onEnd)
		{
			if (_rotation != null)
				StopCoroutine(_rotation);
			_rotation = StartCoroutine(Turn(Quaternion.LookRotation(target - transform.position), seconds, onStart, onEnd));
		}

		private IEnumerator Turn(Quaternion to, float seconds, Action onStart, Action onEnd)
		{
			if (onStart != null)
				onStart();
			Quaternion from = transform.rotation;
			for (float time = 0; time < seconds; time += Time.deltaTime)
			{
				transform.rotation = Quaternion.Lerp(from, to, time / seconds);
				yield return null;
			}
			transform.rotation = to;
			// Cleared first: onEnd may start the next turn.
			_rotation = null;
			if (onEnd != null)
				onEnd();
		}

		public void StartShoot(float interval, Action onTick)
		{
			StartIdle();
			_shooting = StartCoroutine(Shoot(interval, onTick));
		}

		private IEnumerator Shoot(float interval, Action onTick)
		{
			while (true)
			{
				yield return new WaitForSeconds(interval);
				onTick();
			}
		}

		public void StartIdle()
		{
			if (_shooting != null)
				StopCoroutine(_shooting);
			_shooting = null;
		}

		public void StartSleep()
		{
			StartIdle();
		}

		/// <summary>
		/// The turret stops, its plate goes and its sparks show one by one.
		/// </summary>
		public void StartDeath()
		{
			StartIdle();
			if (_rotation != null)
				StopCoroutine(_rotation);
			if (_plate != null)
				_plate.Reset();
			_sparks.EnableEffects(DEATH_SPARKS_TIME, null);
		}

		#endregion

		#region ISentryGunSoundModel

		public void Activate()
		{
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect(ACTIVATE_SOUND_ID).Play(transform.position);
		}

		public void StartTurning()
		{
			_turnSound.Play();
		}

		public void EndTurning()
		{
			_turnSound.Stop();
		}

		public void SpinUp()
		{
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect(SPIN_UP_SOUND_ID).Play(transform.position);
		}

		public void StartSteadySpin()
		{
			_spinSound.Play();
		}

		public void StopSteadySpin()
		{
			_spinSound.Stop();
		}

		public void SpinDown()
		{
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect(SPIN_DOWN_SOUND_ID).Play(transform.position);
		}

		public void Die()
		{
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect(DIE_SOUND_ID).Play(transform.position);
		}

		#endregion
	}
}
