/*
 * Progress t is clamped to 0..1 and then eased along the chosen curve; unlisted types stay linear.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Easing curves over 0..1.
	/// </summary>
	public static class Interpolators
	{
		public enum EasingType
		{
			Linear,
			ExponentialOut,
			CircularOut,
		}

		public static float Ease(EasingType type, float t)
		{
			t = Mathf.Clamp01(t);
			switch (type)
			{
				case EasingType.ExponentialOut:
					// At t=1 the formula would give about 0.999, so exactly 1 is returned there.
					return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case EasingType.CircularOut:
					return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				default:
					return t;
			}
		}
	}
}
