/*
 * Holds a fixed list of six contextual tutorial steps and drives them over a mission. StartMission
 * first stops every step, then offers each one activation along with the current tutorial HUD, and
 * FinishMission finalizes them all. The HUD reference arrives through the HUD-started message.
 * When the HUD is destroyed, every step is stopped and the reference is dropped. StartUp must have
 * subscribed before the HUD starts, or steps are activated with a null HUD.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ProjectConfigs;
using System.Collections.Generic;

namespace Services
{
	public class ContextualTutorial : Service,
			Message.ISubscriber,
			TutorialHUDDestroyedMessage.ISubscriber,
			TutorialHUDStartedMessage.ISubscriber
	{

		private List<ContextualTutorialStep> _steps = new List<ContextualTutorialStep>() {
					new ContextualTutorialStep_Zoom(),
					new ContextualTutorialStep_Grenade(),
					new ContextualTutorialStep_Tesla(),
					new ContextualTutorialStep_Rocketeer(),
					new ContextualTutorialStep_Medkit(),
					new ContextualTutorialStep_RobotShields()
				};

		private TutorialHUD _thud;
		
		public ContextualTutorialStep GetActiveTutorial()
		{
			// Returns the first step whose tutorial is active, or null when none is.
			return _steps.Find(s => s.isTutorialActive);
		}
		
		private void ClearContextualTutorial()
		{
			for (var i=0; i<_steps.Count; i++)
				_steps[i].StopTutorialSequence();
		}
		
		public override void StartUp()
		{
			base.StartUp();
			
			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}
		
		public override void ShutDown()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
			
			base.ShutDown();
		}
		
		public void StartMission()
		{
			ClearContextualTutorial();
			
			for (var i=0; i<_steps.Count; i++)
			{
				object param = null;
				// Only the medkit step receives a parameter, the protagonist's destructible; every
				// other step gets null.
				if (_steps[i] is ContextualTutorialStep_Medkit)
				{
					param = GameplayController.PlayerController.Protagonist.destructible;
				}
				
				_steps[i].TryToActivate(param, _thud);
			}
		}
		
		public void FinishMission()
		{
			for (var i = 0; i < _steps.Count; ++i)
				_steps[i].FinalizeSequence();
		}
		
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;
		}
		
		public void OnTutorialHUDDestroyed()
		{
			ClearContextualTutorial();
			
			if(_thud != null)
				_thud = null;
		}
	}
}
