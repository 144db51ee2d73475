/*
 * Runs the main tutorial as a service. StartUp subscribes to HUD messages, builds the step
 * sequence with this object as both HUD provider and localizer, and hooks the no-more-steps event
 * so that running out of steps shuts the tutorial down through Env. Steps advance only from
 * Update, and only once the game-started flag is set. The HUD is cached from the started message,
 * cleared on destroy and exposed to steps through the hud property. Continue resumes from the step
 * stored in game state, and Restart releases the steps and reinitializes them.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{

	public class Tutorial : Service, 
								    Message.ISubscriber,
									TutorialHUDDestroyedMessage.ISubscriber,
									TutorialHUDStartedMessage.ISubscriber,
									ITutorialHUDProvider,
									ITutorialLocalizer

	{
		public class Logger : LoggerSingleton<Logger>
	    {
	        public Logger()
	        {
	            SetLoggerName("Tutorial.Tutorial");
	        }
	    }
		
		private TutorialHUD _thud;
		private TutorialSteps _steps;

		/// <summary>
		/// Read from the current game state on each access, so it follows any replacement of
		/// Env.play.rules.
		/// </summary>
		private TutorialData _data { get { return Env.play.rules.gameState.TutorialData; } }
		
		public void Continue()
		{
			_steps.ContinueFrom(_data.GetCurrentStep());
		}

		public void Restart()
		{
			_steps.Release();

			_steps.Init();
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
		}

		public Type CurrentStepType
		{
			get { return _steps.CurrentStepType; }
		}

		public void CheatComplete_BeforePVP()
		{
			_steps.CheatComplete_BeforePVP();
		}

		public void CheatComplete_All()
		{
			_steps.CheatComplete_All();
		}

		public override void StartUp()
		{
			base.StartUp();

			Subscribe();

			_steps = new TutorialSteps(this, this);
			_steps.NoMoreStepsHandler += OnNoMoreTutorialSteps;
			_steps.Init();
		}

		public override void ShutDown()
		{
			Unsubscribe();

			_steps.NoMoreStepsHandler -= OnNoMoreTutorialSteps;
			_steps.Release();

			base.ShutDown();
		}

		public override void Update()
		{
			if (Env.flags.Has(EnvFlags.GameStarted))
			{
				base.Update();
			
				_steps.Update();
			}
		}

		public TutorialHUD hud
		{
			get { return _thud; }
		}

		public string Localize(string id)
		{
			string targetText = Strings.GetString(id);
	
			// pre-caching symbols
			UILabel messageLabel = _thud.Message.Label.gameObject.GetComponent<UILabel>();
			// Asks the dynamic font to put the text's glyphs, plus a few extra characters, into
			// its texture at the label's size and style; _thud must be set or the lookup above
			// throws.
			NGUIText.dynamicFont.RequestCharactersInTexture(
					targetText + ")_-A",
					messageLabel.fontSize,
					messageLabel.fontStyle);
				
			return targetText;
		}
		
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;
			_steps.HUDUpdated();
		}
		
		public void OnTutorialHUDDestroyed()
		{
			_thud = null;
		}
		
		private void OnNoMoreTutorialSteps()
		{
			Env.ShutdownTutorial();
		}
		
		private void Subscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}
		
		private void Unsubscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
		}
	}
}
