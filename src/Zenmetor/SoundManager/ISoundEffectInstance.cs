using System;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// One playing copy of a sound effect, which its holder stops and releases.
	/// </summary>
	public interface ISoundEffectInstance : IDisposable
	{
		void Play();

		void Stop();
	}

	/// <summary>
	/// A copy of an effect, playing from Play until it is stopped or released.
	/// </summary>
	public class SoundEffectInstance : ISoundEffectInstance
	{
		public bool playing { get; private set; }

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Dispose()
		{
			playing = false;
		}
	}
}
