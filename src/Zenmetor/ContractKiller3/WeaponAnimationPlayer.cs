using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Plays a weapon model's animations, each stretched to last the time it is given (a shot's
	/// animation fills the interval to the next shot).
	/// </summary>
	public class WeaponAnimationPlayer
	{
		public enum State
		{
			Shoot
		}

		private readonly Animation _animation;

		public WeaponAnimationPlayer(Animation animation)
		{
			_animation = animation;
		}

		public void Play(State state, float duration)
		{
			var clip = _animation[state.ToString().ToLower()];
			clip.speed = clip.length / duration;
			_animation.Play(clip.name);
		}
	}
}
