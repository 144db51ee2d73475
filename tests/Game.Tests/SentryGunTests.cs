using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;

namespace Game.Tests
{
	public class SentryGunTests : EngineTest, IDisposable
	{
		private class Runner : MonoBehaviour, ICoroutineRunner { }

		private class TestModel : MonoBehaviour, ISentryGunModel, ISentryGunSoundModel
		{
			public readonly List<string> log = new List<string>();
			private Coroutine _rotation, _shooting;
			public void Rotate(Vector3 target, float seconds, Action onStart, Action onEnd)
			{
				if (_rotation != null) StopCoroutine(_rotation);
				log.Add("rotate " + seconds);
				_rotation = StartCoroutine(Turn(seconds, onStart, onEnd));
			}
			private IEnumerator Turn(float seconds, Action onStart, Action onEnd)
			{
				onStart?.Invoke(); yield return new WaitForSeconds(seconds); _rotation = null; onEnd?.Invoke();
			}
			public void StartShoot(float interval, Action onTick) { StartIdle(); _shooting = StartCoroutine(Shoot(interval, onTick)); }
			private IEnumerator Shoot(float interval, Action onTick) { while (true) { yield return new WaitForSeconds(interval); onTick(); } }
			public void StartIdle() { if (_shooting != null) StopCoroutine(_shooting); _shooting = null; }
			public void StartSleep() { log.Add("sleep"); } public void StartDeath() { StartIdle(); log.Add("death"); }
			public void Activate() { log.Add("sound on"); }
			public void StartTurning() { } public void EndTurning() { } public void SpinUp() { }
			public void StartSteadySpin() { } public void StopSteadySpin() { } public void SpinDown() { }
			public void Die() { log.Add("die sound"); }
		}

		private class TestWeapon : SentryGunWeapon_Base
		{
			public readonly List<float> shots = new List<float>();
			public override void MakeShot(Vector3 dir, float damageMultiplier) { shots.Add(damageMultiplier); }
		}

		private readonly TestModel _model; private readonly TestWeapon _weapon; private readonly Runner _runner;
		private readonly SentryGunRef _ref = new SentryGunRef();

		public SentryGunTests()
		{
			_model = new GameObject("turret").AddComponent<TestModel>();
			_weapon = new GameObject("gun").AddComponent<TestWeapon>();
			_runner = new GameObject("runner").AddComponent<Runner>();
			PrototypeGame.Mission = new Mission();
			PrototypeGame.Mission.templateRefs[_ref] = new SentryGunTemplateRef { rotation_time = 0.5f, spinup_time = 0.5f,
				shooting_duration_min = 10, shooting_duration_max = 10, shooting_interval_min = 1, shooting_interval_max = 1 };
			_weapon.shotInterval = 0.1f;
		}

		void IDisposable.Dispose()
		{
			PrototypeGame.Mission = null;
			GameplayController.PlayerController = null;
			Dispose();
		}

		[Fact]
		public void Minigun_SleepsUntilAlerted_TurnsOneSecond_FiresWhileActive_DiesWhenKilled()
		{
			var machine = new SentryGunStateMachine_MinigunType(_model, _model, () => Vector3.forward, () => Vector3.forward, _ref, _weapon, _runner);
			machine.Start();
			machine.TriggerEvent(new SentryGunEvents.TargetingComplete());
			machine.TriggerEvent(new SentryGunEvents.FinalSequenceState());
			Engine.RunFrames(40);
			Assert.Equal(new[] { "sleep" }, _model.log);
			Assert.Empty(_weapon.shots);

			machine.TriggerEvent(new SentryGunEvents.Alerted());
			Assert.Equal(new[] { "sleep", "sound on", "rotate 1" }, _model.log);
			Engine.RunFrames(19);
			Assert.Equal(3, _model.log.Count);
			Engine.RunFrames(2);
			Assert.Equal("rotate 0.5", _model.log.Last());

			Engine.RunFrames(40);
			Assert.Contains(0f, _weapon.shots);
			Assert.Equal(1f, _weapon.shots.Last());
			machine.TriggerEvent(new SentryGunEvents.Alerted());
			Assert.DoesNotContain("sound on", _model.log.Skip(2));

			machine.TriggerEvent(new SentryGunEvents.Killed());
			Assert.Equal(new[] { "death", "die sound" }, _model.log.Skip(_model.log.Count - 2));
			int shots = _weapon.shots.Count;
			Engine.RunFrames(40);
			Assert.Equal(shots, _weapon.shots.Count);
		}

		[Fact]
		public void Rocket_AlternatesFiringAndRetargetingTurns()
		{
			var machine = new SentryGunStateMachine_RocketType(_model, _model, () => Vector3.forward, _ref, _weapon, _runner);
			machine.Start();
			machine.TriggerEvent(new SentryGunEvents.Alerted());
			Engine.RunFrames(41);
			Assert.Single(_weapon.shots);
			Engine.RunFrames(30);
			Assert.Equal(2, _weapon.shots.Count);
			Assert.DoesNotContain("rotate 0.5", _model.log);

			machine.TriggerEvent(new SentryGunEvents.LostTarget());
			Engine.RunFrames(30);
			Assert.Equal(3, _weapon.shots.Count);
			Assert.Equal("rotate 0.5", _model.log.Last());
			Engine.RunFrames(30);
			Assert.Equal(4, _weapon.shots.Count);
		}

		[Fact]
		public void Sparks_AreRevealedOneByOneOverTheTime_ThenCallBack()
		{
			var turret = new GameObject("turret");
			for (int i = 0; i < 3; i++)
				new GameObject("fxMount").transform.parent = turret.transform;
			var spark = new GameObject("spark");
			spark.AddComponent<ParticleSystem>();
			var sparks = turret.AddComponent<SentryGunSparks>();
			sparks.EffectPrototypes = new[] { spark };
			Engine.RunFrame();
			Func<int> shown = () => turret.GetComponentsInChildren<ParticleSystem>().Count(p => p.gameObject.activeInHierarchy);
			Assert.Equal(0, shown());

			bool done = false;
			sparks.EnableEffects(1.5f, () => done = true);
			Assert.Equal(1, shown());
			Engine.RunFrames(10);
			Assert.Equal(2, shown());
			Engine.RunFrames(10);
			Assert.Equal(3, shown());
			Assert.False(done);
			Engine.RunFrames(21);
			Assert.True(done);

			done = false;
			sparks.EnableEffects(1.5f, () => done = true);
			sparks.DisableEffects();
			Engine.RunFrames(40);
			Assert.False(sparks.effectsEnabled);
			Assert.Equal(0, shown());
			Assert.False(done);
		}

		[Fact]
		public void Minigun_DealsItsFullDamageToThePlayerOnlyWhenTheMultiplierIsAboveZero()
		{
			BootGame();
			RunUntil(() => Env.qualitySettings != null && Env.qualitySettings.Quality != null);
			PrototypeGame.Mission = new Mission();
			PrototypeGame.Mission.templateRefs[_ref] = new SentryGunTemplateRef { fire_rate = 10, is_stun = true, shoot_sound_id = "mg_shot", reload_sound_id = "mg_reload" };
			var player = new GameObject("player").AddComponent<Unit>();
			player.destructible = player.gameObject.AddComponent<Zenmetor.Destructible.Destructible>();
			player.destructible.health = 100;
			GameplayController.PlayerController = new GameObject("controller").AddComponent<PlayerController>();
			GameplayController.PlayerController.Protagonist = player;
			var gun = new GameObject("minigun").AddComponent<SentryGunWeapon_Minigun>();
			gun.owner = new GameObject("turret").AddComponent<Unit>();
			gun.Init(_ref, new SentryGunInitialData { Damage = 7, DamageThroughCover = 3 });
			Assert.Equal(0.1f, gun.shotInterval, 4);

			gun.MakeForwardShot(1f);
			gun.MakeShotToTarget(Vector3.zero, 0f);
			Assert.Equal(93f, player.destructible.health);
			Assert.Equal(2, ((Zenmetor.SoundManager.SoundEffect)Zenmetor.SoundManager.SoundManager.Instance.GetEffect("mg_shot")).playCount);
		}
	}
}
