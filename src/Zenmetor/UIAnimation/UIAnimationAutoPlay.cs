using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Plays the animations under the object over and over until stopped.
	/// </summary>
	public class UIAnimationAutoPlay : MonoBehaviour
	{
		private bool _playing;

		public bool IsPlaying()
		{
			return _playing;
		}

		public void Play()
		{
			_playing = true;
		}

		public void Stop()
		{
			_playing = false;
			foreach (UIAnimationBase animation in GetComponentsInChildren<UIAnimationBase>(true))
				animation.Pause();
		}

		private void Update()
		{
			if (!_playing)
				return;
			foreach (UIAnimationBase animation in GetComponentsInChildren<UIAnimationBase>(true))
			{
				if (!animation.isPlaying)
					animation.Play();
			}
		}
	}
}
