using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// A sound effect, named by its sound parameter.
	/// </summary>
	public interface ISoundEffect
	{
		void Play();

		/// <summary>
		/// Plays the effect at a point of the world.
		/// </summary>
		void Play(Vector3 position);
	}

	/// <summary>
	/// The game's sounds: one effect per sound-parameter name, made when first asked for. The manager
	/// is made on first use and kept across levels. The engine stand-in has no audio out, so an
	/// effect's play is only counted.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		private static SoundManager _instance;

		private readonly Dictionary<string, SoundEffect> _effects = new Dictionary<string, SoundEffect>();

		public static SoundManager Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("SoundManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<SoundManager>();
				}
				return _instance;
			}
		}

		public float VolumeMusic = 1f;
		public float VolumeSounds = 1f;

		public ISoundEffect GetEffect(string paramName)
		{
			SoundEffect effect;
			if (!_effects.TryGetValue(paramName, out effect))
			{
				effect = new SoundEffect();
				_effects.Add(paramName, effect);
			}
			return effect;
		}

		/// <summary>
		/// A new instance of the effect, which its owner stops and releases.
		/// </summary>
		public ISoundEffectInstance GetEffectInstance(string paramName)
		{
			return new SoundEffectInstance();
		}

		/// <summary>
		/// The time until which each kind of sound stays paused.
		/// </summary>
		public readonly Dictionary<AudioType, float> pausedUntil = new Dictionary<AudioType, float>();

		public void PauseSoundSystem(float seconds, AudioType type)
		{
			pausedUntil[type] = Time.realtimeSinceStartup + seconds;
		}
	}

	public class SoundEffect : ISoundEffect
	{
		public int playCount { get; private set; }

		public void Play()
		{
			playCount++;
		}

		public void Play(Vector3 position)
		{
			playCount++;
		}
	}
}
