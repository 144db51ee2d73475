/*
 * Shows how many charges a charging weapon has built up, as marked dots plus a number. Switching
 * to a charging weapon rebuilds the dots from its max_charges, and charging progress marks dots.
 * Firing clears them while a charging weapon is equipped, and the indicator hides itself whenever
 * the charge is 0.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponChargeIndicator : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber, MessageInput.ISubscriber,
		MessageWeaponCharging.ISubscriber
	{
		public ProgressDotsControl ProgressControl;
		public LabelLocalization Label;

		public int BarWidth;
		public int Spacing;

		private bool _enabled;
		private int _maxCharges;
		private int _pieceWidth;

		private void Start()
		{
			_enabled = false;
			SetVisible(false);

			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessageWeaponCharging>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		/// <summary>
		/// t is a fraction of full charge. With 5 max charges, t = 0.5 floors to 2, which marks dot
		/// index 1 and shows the label 2.
		/// </summary>
		private void SetValue(float t)
		{
			SetValue(Mathf.FloorToInt(t * _maxCharges));
		}

		private void SetValue(int charge)
		{
			SetVisible(charge > 0);

			ProgressControl.Mark(charge - 1);
			Label.nonLocalizedText = charge <= 0 ? string.Empty : charge.ToString();
		}

		public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
		{
			var charged = newWeapon as ChargingPlayerWeapon;
			if (charged != null)
			{
				_enabled = true;
				_maxCharges = charged.max_charges;

				// All operands are ints, so the division truncates. Example: BarWidth 100, Spacing
				// 4 and 5 charges give (100 - 16) / 5 = 16 per piece and a dot offset of 20. A max
				// of 0 divides by 1 instead.
				var pieceWidth = Mathf.FloorToInt((BarWidth - (_maxCharges - 1) * Spacing) / (_maxCharges <= 0 ? 1 : _maxCharges));

				ProgressControl.Offset = Spacing + pieceWidth;
				ProgressControl.Create(_maxCharges);

				foreach (WeaponChargePiece dot in ProgressControl.Dots)
				{
					dot.SetWidth(pieceWidth);
				}
			}
			else
			{
				_enabled = false;
			}
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (_enabled && inputType == MessageInput.Type.Fire)
			{
				SetValue(0);
			}
		}

		public void OnWeaponCharging(float t)
		{
			SetValue(t);
		}
	}
}
