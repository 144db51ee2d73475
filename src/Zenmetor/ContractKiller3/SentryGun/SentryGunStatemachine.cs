/*
 * Builds the two sentry gun behaviours, minigun and rocket, as GenericStateMachine graphs. Each
 * constructor creates its state objects, wraps them in handles and calls Init with the sleep state
 * as the start and a table of transitions keyed by event type. The states receive the same machine
 * as their event triggerer, so they raise TargetingComplete or NeedsRetargeting themselves to move
 * it on. Start, Stop and TriggerEvent only forward to the inner machine. Both graphs go from sleep
 * on Alerted into a one-second aim, send Killed to the death state, and have no way out of death.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.SentryGun
{
    public class SentryGunStateMachine_MinigunType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        /// <summary>
        /// This instance is both the owner of the states and the triggerer they call back into.
        /// </summary>
        GenericStateMachine _stateMachine;

        IStateHandle _sleepState;
        IStateHandle _initialAimingState;
        IStateHandle _activeState;
        IStateHandle _deathState;
        IStateHandle _finalSequenceState;

        public SentryGunStateMachine_MinigunType(ISentryGunModel model, ISentryGunSoundModel soundModel,
                                                 Func<Vector3> rotationTargeter, Func<Vector3> shootingTargeter,
                                                 Model.SentryGunRef sgRef, SentryGunWeapon_Base weapon, ICoroutineRunner runner)
        {           
            _stateMachine = new GenericStateMachine();

            _sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
            // The first turn after waking always takes 1 second, whatever rotation_time the
            // template holds.
            _initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, rotationTargeter, 1.0f));
            // The active state does its own re-aiming and shooting, so the minigun graph needs no
            // separate turning or firing state.
            _activeState = _stateMachine.CreateHandle(new ActiveMinigunState(model, soundModel, _stateMachine, weapon, rotationTargeter, shootingTargeter, sgRef, runner));
            _deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
            _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));

            // Every handle is assigned before this call, because the transition list reads the
            // handle fields when it is enumerated.
            _stateMachine.Init(_sleepState, ConstructTransitions());
        }

        public void Start()
        {
            _stateMachine.Start();
        }

        public void Stop()
        {
            _stateMachine.Stop();
        }

        public void TriggerEvent(object triggeredEvent)
        {
            _stateMachine.TriggerEvent(triggeredEvent);
        }

        /// <summary>
        /// Sleep reacts only to Alerted and Killed, so FinalSequenceState has no effect while
        /// asleep. No transition is declared for LostTarget; ActiveMinigunState reacts to that
        /// event in its own OnEvent.
        /// </summary>
        private IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
            yield return new Transition<SentryGunEvents.Killed>(_sleepState, _deathState);
            yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _activeState);
            yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
            yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);
            yield return new Transition<SentryGunEvents.Killed>(_activeState, _deathState);
            yield return new Transition<SentryGunEvents.FinalSequenceState>(_activeState, _finalSequenceState);
        }

        public string DebugInfo
        {
            get { return "none"; }
        }
    }

    /// <summary>
    /// Rocket variant. Firing and turning alternate, so the gun re-aims between rockets whenever
    /// the target was lost.
    /// </summary>
    public class SentryGunStateMachine_RocketType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
        GenericStateMachine _stateMachine;

        IStateHandle _sleepState;
        IStateHandle _initialAimingState;
        IStateHandle _turningState;
        IStateHandle _firingState;
        IStateHandle _deathState;
        IStateHandle _finalSequenceState;
        
        public SentryGunStateMachine_RocketType(ISentryGunModel model, ISentryGunSoundModel soundModel, Func<Vector3> targetGetter,
                                               Model.SentryGunRef sgRef, SentryGunWeapon_Base weapon, ICoroutineRunner runner)
        {
            // The template supplies rotation_time for the turning state between shots.
            Model.SentryGunTemplateRef templateRef = PrototypeGame.Mission.GetTemplateRef(sgRef) as Model.SentryGunTemplateRef;
            
            _stateMachine = new GenericStateMachine();                                    

            _sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
            _initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, 1.0f));
            // This turning state uses the template's rotation_time, while the initial aim uses a
            // fixed 1 second.
            _turningState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, templateRef.rotation_time));
            _firingState = _stateMachine.CreateHandle(new RocketShotState(model, soundModel, _stateMachine, runner, targetGetter, weapon, sgRef));
            _deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
            _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));
            
            _stateMachine.Init(_sleepState, ConstructTransitions());
        }

        public void Start()
        {
            _stateMachine.Start();
        }

        public void Stop()
        {
            _stateMachine.Stop();
        }

        public void TriggerEvent(object triggeredEvent)
        {
            _stateMachine.TriggerEvent(triggeredEvent);
        }

        private IEnumerable<ITransition> ConstructTransitions()
        {
            // Rocket flow: sleep, then the initial aim on Alerted, then firing on
            // TargetingComplete. From firing, NeedsRetargeting leads to turning, and turning leads
            // back to firing on TargetingComplete.
            yield return new Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
            yield return new Transition<SentryGunEvents.Killed>(_sleepState, _deathState);
            yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _firingState);
            yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
            yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);

            yield return new Transition<SentryGunEvents.TargetingComplete>(_turningState, _firingState);
            // LostTarget during a turn leads back to the turning state itself.
            yield return new Transition<SentryGunEvents.LostTarget>(_turningState, _turningState);
            yield return new Transition<SentryGunEvents.Killed>(_turningState, _deathState);
            yield return new Transition<SentryGunEvents.FinalSequenceState>(_turningState, _finalSequenceState);

            // RocketShotState raises NeedsRetargeting only after it has received LostTarget.
            yield return new Transition<SentryGunEvents.NeedsRetargeting>(_firingState, _turningState);
            yield return new Transition<SentryGunEvents.Killed>(_firingState, _deathState);
            yield return new Transition<SentryGunEvents.FinalSequenceState>(_firingState, _finalSequenceState);
        }

        public string DebugInfo
        {
            get { return "none"; }
        }
    }
}
