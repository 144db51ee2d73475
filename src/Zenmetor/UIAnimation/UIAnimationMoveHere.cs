using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Moves the object to where it stands from an offset away.
	/// </summary>
	public class UIAnimationMoveHere : UIAnimationBase
	{
		private Vector3 _here;
		private Vector3 _offset;

		/// <summary>
		/// The place the object stands at when set up is where it ends.
		/// </summary>
		public new void Setup(float offsetX, float offsetY, float delay, float duration, Interpolators.EasingType easing)
		{
			_here = transform.localPosition;
			_offset = new Vector3(offsetX, offsetY, 0f);
			base.Setup(1f, 0f, delay, duration, easing);
		}

		protected override void Apply(float value)
		{
			transform.localPosition = _here + _offset * value;
		}
	}
}
