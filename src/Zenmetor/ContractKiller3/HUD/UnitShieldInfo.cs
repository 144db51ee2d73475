/*
 * Shows one actor's robot shield as a fraction bar and keeps a position switcher in step with it.
 * Init binds the actor. If the actor has no robot shield, Init hides the bar and selects position
 * 0; otherwise it selects position 1, recolors the bar and fills it. Shield change messages arrive
 * for every actor and are matched by reference to the bound one before UpdateValue runs.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class UnitShieldInfo : FractionBar, MessageUnitShieldChanged.ISubscriber
	{
		protected DestructibleActor _actor;
		private UIPositionsSwitcher _positionSwitcher;

		public Color robotColor;
		public Color robotLaggingColor;


		protected virtual void Start()
		{
			GameMessenger.Get<MessageUnitShieldChanged>().Subscribe(this);
		}

		protected virtual void OnDestroy()
		{
			GameMessenger.Get<MessageUnitShieldChanged>().Unsubscribe(this);
		}

		public virtual void OnUnitShieldChanged(DestructibleActor actor, float delta)
		{
			if (actor == _actor)
			{
				UpdateValue();
			}
		}


		public void Init(DestructibleActor actor, UIPositionsSwitcher positionSwitcher)
		{
			_actor = actor;
			_positionSwitcher = positionSwitcher;

			if (!actor.destructible.HasRobotShield)
			{
                this.gameObject.SetActive(false);
				_positionSwitcher.SetPositionNumber(0);
				return;
			}

			_positionSwitcher.SetPositionNumber(1);

            if (Bar != null)
            {
                Bar.slider.foregroundWidget.color = robotColor;
                Bar.laggingBar.color = robotLaggingColor;
            }

			UpdateValue();

            if (Bar != null)
            {
                Bar.Reset();
            }
		}

		/// <summary>
		/// Negative shield values are clamped to 0. When the shield reaches 0, the bar hides and
		/// the switcher goes to position 0; when it rises above 0 again, both are restored. Returns
		/// without change if no actor or destructible is bound.
		/// </summary>
		public virtual void UpdateValue()
		{
			if (_actor == null)
			{
				return;
			}

            if (_actor.destructible == null)
            {
                return;
            }

			var destructibleShieldCur = Mathf.Max(0, _actor.destructible.RobotShieldCur);
			SetValue(destructibleShieldCur, _actor.destructible.RobotShieldMax);

			if (gameObject.activeSelf != (destructibleShieldCur > 0))
			{
				gameObject.SetActive(destructibleShieldCur > 0);
				if (_positionSwitcher != null)
				{
					_positionSwitcher.SetPositionNumber(destructibleShieldCur <= 0 ? 0 : 1);
				}
			}
		}
	}
}
