/*
 * State objects that the sentry gun state machines switch between. The machine calls Activate on
 * entry and Deactivate on exit, and passes events to OnEvent. Each state drives the gun's
 * animation and rotation model and its sound model. The states that raise events do so through the
 * triggerer they were given, which feeds back into the same machine. The two firing states run
 * coroutines on a shared ICoroutineRunner, and their Deactivate calls StopAllCoroutines on that
 * runner, which ends every coroutine started through it.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
    /// <summary>
    /// Minigun combat state. It fires bursts for as long as it is active and switches between large
    /// turns toward the rotation target and small corrections toward the shooting target.
    /// </summary>
    internal class ActiveMinigunState : IStateImplementation
    {
        private ISentryGunModel _model;
        private ISentryGunSoundModel _soundModel;
        private IStateMachineEventTriggerer _eventTrigger;
        private Func<Vector3> _rotationTargeter;
        private Func<Vector3> _shootingTargeter;
        private Model.SentryGunRef _ref;
        private Model.SentryGunTemplateRef _templateRef;
        private ICoroutineRunner _runner;
        private SentryGunWeapon_Base _weapon;
        /// <summary>
        /// True from the start callback to the end callback of a large turn. While it is set, shots
        /// deal no damage and the fine aim loop waits.
        /// </summary>
        private bool _isRotating;

        public ActiveMinigunState(ISentryGunModel model, ISentryGunSoundModel soundModel, IStateMachineEventTriggerer eventTrigger, SentryGunWeapon_Base weapon, Func<Vector3> rotationTargeter, Func<Vector3> shootingTargeter,
                                  Model.SentryGunRef sgRef, ICoroutineRunner runner)
        {
            _model = model;
            _soundModel = soundModel;
            _eventTrigger = eventTrigger;
            _rotationTargeter = rotationTargeter;
            _shootingTargeter = shootingTargeter;
            _ref = sgRef;
            _templateRef = PrototypeGame.Mission.GetTemplateRef(sgRef) as Model.SentryGunTemplateRef;

            _weapon = weapon;
            _runner = runner;
        }

        public void Activate()
        {
            // Shooting starts right away, alongside the first turn, and shots fired during that
            // turn deal zero damage.
            _runner.StartCoroutine(ShootingCoroutine());
            // The first callback runs when the turn starts and the second when it ends. The end
            // callback clears the rotating flag and raises TargetingComplete.
            _model.Rotate(_rotationTargeter(), _templateRef.rotation_time,
                          () =>
                          {
                              _soundModel.StartTurning();
                              _isRotating = true;
                          },
                          () =>
                          {
                              _soundModel.EndTurning();
                              _isRotating = false;
                              _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
                          });
        }

        public void Deactivate()
        {
            _soundModel.EndTurning();
            _soundModel.StopSteadySpin();
            // This stops both ShootingCoroutine and the AdjustTargetingCoroutine it started,
            // because both run on this runner.
            _runner.StopAllCoroutines();
        }

        private IEnumerator ShootingCoroutine()
        {
            _runner.StartCoroutine(AdjustTargetingCoroutine());
            // This is the number of shot callbacks ignored at the start of each burst, roughly the
            // first 0.3 seconds. With shotInterval 0.2 it is (int)1.5 = 1, so callbacks 0 and 1
            // fire nothing and the third callback fires the first shot.
            int skip_shots = (int)(0.3f/_weapon.shotInterval);
            int count;
            float shooting_duration, shooting_interval;
            while (true)
            {
                count = 0;
                // StartShoot calls this callback once per shot interval. count is reset to 0
                // before each burst, so the spin-up sound and the skipped shots repeat for every
                // burst.
                _model.StartShoot(_weapon.shotInterval,
                                  () =>
                                  {
                                      if (count == 0)
                                      {
                                          _soundModel.StartSteadySpin();
                                      }
                                      if (count > skip_shots)
                                      {
                                          // A damage multiplier of 0 still produces a visible
                                          // shot. SentryGunWeapon_Minigun.MakeShot applies damage
                                          // only when the multiplier is above float.Epsilon.
                                          if (!_isRotating)
                                          {
                                              _weapon.MakeForwardShot(1.0f);
                                          }   
                                          else
                                          {
                                              _weapon.MakeForwardShot(0.0f);
                                          }
                                      }
                                      count++;
                                  });

                // The burst lasts a random time between the template's minimum and maximum.
                // StartIdle then ends the burst, and the pause before the next burst is also
                // random.
                shooting_duration = UnityEngine.Random.Range(_templateRef.shooting_duration_min, _templateRef.shooting_duration_max);
                yield return new WaitForSeconds(shooting_duration);
                _soundModel.StopSteadySpin();
                _soundModel.SpinDown();
                _model.StartIdle();
                shooting_interval = UnityEngine.Random.Range(_templateRef.shooting_interval_min, _templateRef.shooting_interval_max);
                yield return new WaitForSeconds(shooting_interval);
            }
        }

        /// <summary>
        /// Small aim corrections: every 0.25 seconds the gun turns toward the shooting target over
        /// 0.25 seconds. During a large turn it checks again each frame.
        /// </summary>
        private IEnumerator AdjustTargetingCoroutine()
        {
            while (true)
            {
                while (_isRotating)
                {
                    yield return null;
                }
                // Passing null callbacks leaves _isRotating unchanged, so these small turns never
                // suppress damage.
                _model.Rotate(_shootingTargeter(), 0.25f, null, null);
                yield return new WaitForSeconds(0.25f);
            }
        }

        public void OnEvent(object triggeredEvent)
        {
            // LostTarget starts a new large turn toward the rotation target, with the same
            // callbacks as Activate.
            if (triggeredEvent is SentryGunEvents.LostTarget)
            {
                _model.Rotate(_rotationTargeter(), _templateRef.rotation_time,
                              () =>
                              {
                                  _soundModel.StartTurning();
                                  _isRotating = true;
                              },
                              () =>
                              {
                                  _soundModel.EndTurning();
                                  _isRotating = false;
                                  _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
                              });
            }
        }
    }

    /// <summary>
    /// Entry plays the death animation and sound. Exit does nothing and events are ignored.
    /// </summary>
    internal class DeathState : IStateImplementation
    {
        private ISentryGunModel _model;
        private ISentryGunSoundModel _soundModel;

        public DeathState(ISentryGunModel model, ISentryGunSoundModel soundModel)
        {
            _model = model;
            _soundModel = soundModel;
        }

        public void Activate()
        {
            _model.StartDeath();
            _soundModel.Die();
        }

        public void Deactivate()
        {
        }
        
        public void OnEvent(object triggeredEvent)
        {
        }
    }

    /// <summary>
    /// Rocket firing state. Each cycle spins up, fires one rocket at a point fixed when the state
    /// was entered, then waits a random interval.
    /// </summary>
    internal class RocketShotState : IStateImplementation
    {
        private ISentryGunModel _model;
        private ISentryGunSoundModel _soundModel;
        private IStateMachineEventTriggerer _eventTrigger;
        private SentryGunWeapon_Base _weapon;
        private Func<Vector3> _targeter;
        private ICoroutineRunner _runner;
        private Model.SentryGunRef _ref;
        private Model.SentryGunTemplateRef _templateRef;
        /// <summary>
        /// Set while an aiming-started message is out without its matching finished message.
        /// Deactivate uses it to send the finished message when the state is left mid-aim.
        /// </summary>
        private bool _aiming = false;
        /// <summary>
        /// Set by LostTarget and cleared on each entry and exit.
        /// </summary>
        private bool _needRetargeting = false;

        public RocketShotState(ISentryGunModel model, ISentryGunSoundModel soundModel, IStateMachineEventTriggerer eventTrigger,
                               ICoroutineRunner runner,
                               Func<Vector3> targeter, SentryGunWeapon_Base weapon, Model.SentryGunRef sgRef)
        {
            _model = model;
            _soundModel = soundModel;
            _eventTrigger = eventTrigger;
            _runner = runner;
            _weapon = weapon;
            _targeter = targeter;
            _ref = sgRef;
            _templateRef = PrototypeGame.Mission.GetTemplateRef(sgRef) as Model.SentryGunTemplateRef;
        }

        public void Activate()
        {
            _needRetargeting = false;
            _runner.StartCoroutine(ShotCoroutine());
        }

        private IEnumerator ShotCoroutine()
        {
            // The target point is read once per activation, so every rocket fired during one stay
            // in this state flies to the same point. A new point is read only after the state is
            // left and entered again.
            Vector3 targetPoint = _targeter();

            while (true)
            {
                // When LostTarget came in before this cycle, the state raises NeedsRetargeting and
                // waits one frame before it goes on to start another aim cycle.
                if (_needRetargeting)
                {
                    _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
                    yield return null;
                }
                bool doShot = false;
                bool first = true;
                _aiming = true;
                _soundModel.SpinUp();
                GameMessenger.Get<MessageRocketeerAimingStarted>().Send(this, targetPoint, false);
                // This callback runs every 0.5 seconds. The first call starts the steady spin
                // sound, and the first call after doShot is set fires the rocket, spins down,
                // idles and sends the finished message.
                _model.StartShoot(0.5f,
                                  () =>
                                  {
                                      if (first)
                                      {
                                          _soundModel.StartSteadySpin();
                                          first = false;
                                      }
                                      if (doShot)
                                      {
                                          doShot = false;
                                          _weapon.MakeShotToTarget(targetPoint, 1.0f);
                                          _soundModel.StopSteadySpin();
                                          _soundModel.SpinDown();
                                          _model.StartIdle();
                                          _aiming = false;
                                          GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
                                          // A LostTarget that arrived during the aim is acted on
                                          // right after the shot.
                                          if (_needRetargeting)
                                          {
                                              _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.NeedsRetargeting>.Instance);
                                          }
                                      }
                                  });
                // With spinup_time 1 and a drawn interval of 2, doShot is set at 1 second, the
                // rocket leaves on the next 0.5-second callback after that, and the next cycle
                // starts at about 3 seconds.
                yield return new WaitForSeconds(_templateRef.spinup_time);
                doShot = true;
                float nextShotInterval = UnityEngine.Random.Range(_templateRef.shooting_interval_min, _templateRef.shooting_interval_max);
                yield return new WaitForSeconds(nextShotInterval);
            }
        }

        /// <summary>
        /// Spin sounds are stopped even when no aim was in progress. The finished message is sent
        /// only when an aim was still open, so started and finished messages stay paired.
        /// </summary>
        public void Deactivate()
        {
            _soundModel.StopSteadySpin();
            _soundModel.SpinDown();
            if (_aiming)
            {
                GameMessenger.Get<MessageRocketeerAimingFinished>().Send(this, false);
            }
            _runner.StopAllCoroutines();

            _aiming = false;
            _needRetargeting = false;
        }
        
        public void OnEvent(object triggeredEvent)
        {
            if (triggeredEvent is SentryGunEvents.LostTarget)
            {
                _needRetargeting = true;
            }
        }
    }

    /// <summary>
    /// Final sequence state. It puts the model into idle and then ignores everything.
    /// </summary>
    internal class ShutupState : IStateImplementation
    {
        ISentryGunModel _model;

        public ShutupState(ISentryGunModel model)
        {
            _model = model;
        }

        public void Activate()
        {
            _model.StartIdle();
        }

        public void Deactivate()
        {
        }

        public void OnEvent(object triggeredEvent)
        {
        }
    }

    /// <summary>
    /// Entry puts the model to sleep. Exit activates the sound model, so the gun's sounds start
    /// only once it leaves sleep.
    /// </summary>
    internal class SleepState : IStateImplementation
    {
        private ISentryGunModel _model;
        private ISentryGunSoundModel _soundModel;

        public SleepState(ISentryGunModel model, ISentryGunSoundModel soundModel)
        {
            _model = model;
            _soundModel = soundModel;
        }

        public void Activate()
        {
            _model.StartSleep();
        }

        public void Deactivate()
        {
            _soundModel.Activate();
        }

        public void OnEvent(object triggeredEvent)
        {
        }
    }

    /// <summary>
    /// Turns once toward the targeter's point over the given time, then raises TargetingComplete.
    /// The target is read only on entry, so a moving target is not followed during the turn.
    /// </summary>
    internal class TurningState : IStateImplementation
    {
        private ISentryGunModel _model;
        private ISentryGunSoundModel _soundModel;
        private IStateMachineEventTriggerer _eventTrigger;
        private Func<Vector3> _targeter;
        private float _rotationTime;

        public TurningState(ISentryGunModel model, ISentryGunSoundModel soundModel,
                            IStateMachineEventTriggerer eventTrigger, Func<Vector3> targeter,
                            float rotationTime)
        {
            _model = model;
            _soundModel = soundModel;
            _eventTrigger = eventTrigger;
            _targeter = targeter;
            _rotationTime = rotationTime;
        }

        public void Activate()
        {
            _model.StartIdle();
            _model.Rotate(_targeter(), _rotationTime,
                          () =>
                          {
                              _soundModel.StartTurning();
                          },
                          () =>
                          {
                              _soundModel.EndTurning();
                              _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
                          });
        }

        public void Deactivate()
        {
            // The turning sound is also stopped when the state is left before the turn's end
            // callback has run.
            _soundModel.EndTurning();
        }

        public void OnEvent(object triggeredEvent)
        {
        }
    }
}
