using System;
using System.Collections.Generic;
using Services;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The guided tutorial's steps in order. The current step's text is shown on the tutorial HUD;
	/// once its condition holds in the player's state, the step it completes is recorded and the
	/// next one begins. When none remains, NoMoreStepsHandler is raised. TutorialProps.InProgress
	/// holds from Init to Release.
	/// </summary>
	public class TutorialSteps
	{
		public event Action NoMoreStepsHandler;

		private readonly ITutorialHUDProvider _hudProvider;
		private readonly ITutorialLocalizer _localizer;
		private List<TutorialStep> _steps = new List<TutorialStep>();
		private int _current;

		public TutorialSteps(ITutorialHUDProvider hudProvider, ITutorialLocalizer localizer)
		{
			_hudProvider = hudProvider;
			_localizer = localizer;
		}

		/// <summary>
		/// The current step's type; null when no step remains.
		/// </summary>
		public Type CurrentStepType
		{
			get { return _current < _steps.Count ? _steps[_current].GetType() : null; }
		}

		/// <summary>
		/// The steps from the first.
		/// </summary>
		public void Init()
		{
			_steps = new List<TutorialStep> { new TutorialStep_FirstMission(), new TutorialStep_ThirdMission(), new TutorialStep_BaseUpgrade() };
			_current = 0;
			TutorialProps.InProgress = true;
			ShowCurrent();
		}

		public void Release()
		{
			NoMoreStepsHandler = null;
			TutorialProps.InProgress = false;
			HideMessage();
			_steps.Clear();
			_current = 0;
		}

		/// <summary>
		/// Goes on with the first step that completes a step after the one reached.
		/// </summary>
		public void ContinueFrom(TutorialData.Step reached)
		{
			_current = _steps.FindIndex(s => s.completes > reached);
			if (_current < 0)
				_current = _steps.Count;
			ShowCurrent();
		}

		public void Update()
		{
			if (_current >= _steps.Count)
			{
				if (NoMoreStepsHandler != null)
					NoMoreStepsHandler();
				return;
			}

			var rules = Env.play.rules;
			TutorialStep step = _steps[_current];
			if (step.IsDone(rules))
			{
				PlayTutorial.SetStep(rules, step.completes, true);
				_current++;
				ShowCurrent();
			}
		}

		/// <summary>
		/// The current step's text goes on the HUD that has just started.
		/// </summary>
		public void HUDUpdated()
		{
			ShowCurrent();
		}

		public void CheatComplete_BeforePVP()
		{
			PlayTutorial.SetStep(Env.play.rules, TutorialData.Step.Cheat_BeforePVP, true);
		}

		public void CheatComplete_All()
		{
			PlayTutorial.SetStep(Env.play.rules, TutorialData.Step.Cheat_All, true);
		}

		private void ShowCurrent()
		{
			TutorialHUD hud = _hudProvider.hud;
			if (hud == null)
				return;
			if (_current < _steps.Count)
				hud.Message.Show(_localizer.Localize(_steps[_current].textId));
			else
				hud.Message.Hide();
		}

		private void HideMessage()
		{
			if (_hudProvider.hud != null)
				_hudProvider.hud.Message.Hide();
		}
	}
}
