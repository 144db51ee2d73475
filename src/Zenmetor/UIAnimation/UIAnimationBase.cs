using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// A value eased from one number to another over a duration, after a delay, by the frame loop in
	/// real (unscaled) time. The subclass applies the value to what it animates. onFinish is called
	/// once the end value is applied; a paused animation keeps its place and still counts as playing.
	/// </summary>
	public abstract class UIAnimationBase : MonoBehaviour
	{
		private float _from;
		private float _to;
		private float _delay;
		private float _duration;
		private Interpolators.EasingType _easing;
		private float _time;
		private bool _paused;

		public Action onFinish;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// Sets the animation up; it starts with Play.
		/// </summary>
		public void Setup(float from, float to, float delay, float duration, Interpolators.EasingType easing)
		{
			_from = from;
			_to = to;
			_delay = delay;
			_duration = duration;
			_easing = easing;
			isPlaying = false;
		}

		public void Play()
		{
			_time = 0f;
			_paused = false;
			isPlaying = true;
			OnPlay();
		}

		/// <summary>
		/// Plays from the start at once, showing the start value even while a delay runs.
		/// </summary>
		public void ForcePlay()
		{
			Play();
			Apply(_from);
		}

		public void Pause()
		{
			_paused = true;
		}

		public void Resume()
		{
			_paused = false;
		}

		protected virtual void OnPlay()
		{
		}

		protected virtual void OnFinish()
		{
		}

		protected abstract void Apply(float value);

		private void Update()
		{
			if (!isPlaying || _paused)
				return;
			_time += Time.unscaledDeltaTime;
			if (_time < _delay)
				return;
			float t = _duration > 0f ? (_time - _delay) / _duration : 1f;
			Apply(Mathf.Lerp(_from, _to, Interpolators.Ease(_easing, t)));
			if (t < 1f)
				return;
			isPlaying = false;
			OnFinish();
			if (onFinish != null)
				onFinish();
		}
	}
}
