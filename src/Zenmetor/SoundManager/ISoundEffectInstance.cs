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
}
