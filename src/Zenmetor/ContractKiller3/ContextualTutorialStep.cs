using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An in-mission hint, shown once for the player. In a mission where it applies it becomes
	/// active and waits for its moment to show its text on the tutorial HUD; a hint shown is kept
	/// as done when the mission is finalised.
	/// </summary>
	public abstract class ContextualTutorialStep
	{
		public bool isTutorialActive { get; private set; }

		private TutorialHUD _hud;
		private bool _shown;

		protected abstract string textId { get; }

		private string prefsKey
		{
			get { return "ContextualTutorial." + GetType().Name; }
		}

		/// <summary>
		/// Whether the hint applies to this mission; param is what the mission gives the step.
		/// </summary>
		protected abstract bool CanActivate(object param);

		/// <summary>
		/// The hint starts waiting for its moment; by default its moment is now.
		/// </summary>
		protected virtual void OnActivated(object param)
		{
			ShowHint();
		}

		protected virtual void OnStopped()
		{
		}

		/// <summary>
		/// Not when there is no HUD, when the hint was already done, or when it does not apply.
		/// </summary>
		public void TryToActivate(object param, TutorialHUD thud)
		{
			if (thud == null || PlayerPrefs.GetInt(prefsKey, 0) != 0 || !CanActivate(param))
				return;
			_hud = thud;
			_shown = false;
			isTutorialActive = true;
			OnActivated(param);
		}

		public void StopTutorialSequence()
		{
			if (!isTutorialActive)
				return;
			isTutorialActive = false;
			OnStopped();
			if (_shown && _hud != null)
				_hud.Message.Hide();
			_hud = null;
		}

		/// <summary>
		/// A hint shown in the mission is kept as done; the sequence then stops.
		/// </summary>
		public void FinalizeSequence()
		{
			if (_shown)
			{
				PlayerPrefs.SetInt(prefsKey, 1);
				PlayerPrefs.Save();
			}
			StopTutorialSequence();
		}

		protected void ShowHint()
		{
			if (_shown)
				return;
			_shown = true;
			_hud.Message.Show(Strings.GetString(textId));
		}

		protected static bool HoldsWeaponOfType(WeaponType type)
		{
			foreach (var itemId in Env.play.rules.gameState.Inventory.items)
			{
				var weapon = Env.play.reference.Find<PlayerWeaponRef>(itemId);
				if (weapon != null && weapon.Get_type() == type)
					return true;
			}
			return false;
		}
	}
}
