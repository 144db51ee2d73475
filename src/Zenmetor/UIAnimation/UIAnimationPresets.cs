using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Ready-made label animations: a count runs from the value the label shows to the new one over
	/// the duration, after the delay; a label never animated shows the new value at once.
	/// </summary>
	public static class UIAnimationPresets
	{
		private const float DEFAULT_DURATION = 0.5f;

		public static void SetCountAndAnimate(LabelLocalization label, float count, Func<float, string> format)
		{
			SetCountAndAnimate(label, count, 0f, DEFAULT_DURATION, format);
		}

		public static void SetCountAndAnimate(LabelLocalization label, float count, float duration)
		{
			SetCountAndAnimate(label, count, 0f, duration, null);
		}

		public static void SetCountAndAnimate(LabelLocalization label, float count, float duration, Func<float, string> format)
		{
			SetCountAndAnimate(label, count, 0f, duration, format);
		}

		public static void SetCountAndAnimate(LabelLocalization label, float count, float delay, float duration, Func<float, string> format)
		{
			var animation = label.GetComponent<CountAnimation>();
			if (animation == null)
			{
				animation = label.gameObject.AddComponent<CountAnimation>();
				animation.current = count;
			}
			animation.Begin(label, count, delay, duration, format ?? (f => Mathf.RoundToInt(f).ToString()));
		}
	}

	/// <summary>
	/// The running count of one label.
	/// </summary>
	public class CountAnimation : MonoBehaviour
	{
		public float current;

		private LabelLocalization _label;
		private float _from;
		private float _to;
		private float _delay;
		private float _duration;
		private float _elapsed;
		private Func<float, string> _format;

		public void Begin(LabelLocalization label, float count, float delay, float duration, Func<float, string> format)
		{
			_label = label;
			_from = current;
			_to = count;
			_delay = delay;
			_duration = duration;
			_elapsed = 0f;
			_format = format;
			Show();
		}

		private void Update()
		{
			_elapsed += Time.deltaTime;
			Show();
		}

		private void Show()
		{
			float t = _duration <= 0f ? 1f : Mathf.Clamp01((_elapsed - _delay) / _duration);
			current = Mathf.Lerp(_from, _to, t);
			_label.nonLocalizedText = _format(current);
		}
	}
}
