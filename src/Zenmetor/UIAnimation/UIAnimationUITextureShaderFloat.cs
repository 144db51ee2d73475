using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Sweeps a float of the texture's material from one value to another over a duration, once or
	/// looped, in game time or in real time.
	/// </summary>
	public class UIAnimationUITextureShaderFloat : MonoBehaviour
	{
		public bool looped;
		public bool ignoreTimeScale;
		public string parameter;
		public float from;
		public float to;
		public float duration;

		private float _time;
		private bool _playing;

		public void Play()
		{
			_time = 0f;
			_playing = true;
		}

		private void Update()
		{
			if (!_playing)
				return;
			_time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			float t = duration > 0f ? _time / duration : 1f;
			if (t >= 1f)
			{
				if (looped)
				{
					_time -= duration * Mathf.Floor(t);
					t -= Mathf.Floor(t);
				}
				else
				{
					t = 1f;
					_playing = false;
				}
			}
			GetComponent<UITexture>().material.SetFloat(parameter, Mathf.Lerp(from, to, t));
		}
	}
}
