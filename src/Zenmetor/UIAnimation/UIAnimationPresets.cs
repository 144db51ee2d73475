using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Ready-made animations: a label counting from the number it shows to a new one, and a slider
	/// moving to a new value.
	/// </summary>
	public static class UIAnimationPresets
	{
		private const float COUNT_DURATION = 0.5f;

		public static void SetCountAndAnimate(LabelLocalization label, float count, Func<float, string> format)
		{
			SetCountAndAnimate(label, count, 0f, COUNT_DURATION, format);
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
			UIAnimationCount animation = label.gameObject.AddMissingComponent<UIAnimationCount>();
			animation.format = format ?? (f => Mathf.RoundToInt(f).ToString());
			animation.Setup(animation.count, count, delay, duration, Interpolators.EasingType.Linear);
			animation.count = count;
			animation.Play();
		}

		public static void SetValueAndAnimate(UISlider slider, float value, float delay, float duration)
		{
			UIAnimationSliderValue animation = slider.gameObject.AddMissingComponent<UIAnimationSliderValue>();
			animation.Setup(slider.value, value, delay, duration, Interpolators.EasingType.Linear);
			animation.Play();
		}
	}

	/// <summary>
	/// A label's number counted to the last one set.
	/// </summary>
	public class UIAnimationCount : UIAnimationBase
	{
		public float count;
		public Func<float, string> format;

		protected override void Apply(float value)
		{
			GetComponent<LabelLocalization>().nonLocalizedText = format(value);
		}
	}

	/// <summary>
	/// A slider's value.
	/// </summary>
	public class UIAnimationSliderValue : UIAnimationBase
	{
		protected override void Apply(float value)
		{
			GetComponent<UISlider>().value = value;
		}
	}
}
