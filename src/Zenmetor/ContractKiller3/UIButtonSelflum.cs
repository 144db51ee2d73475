using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Based on UI button sound
	/// </summary>
	[AddComponentMenu("NGUI/Interaction/Selflum on Tap")]
	public class UIButtonSelflum : MonoBehaviour
	{
		public GameObject target;
		public float multiplier;
		public float transition;

		UIAnimationShaderSelflum _animation;
		UIAnimationShaderSelflum _conflictedAnimation;

		void OnPress(bool isPressed)
		{
			if (enabled && _animation != null)
			{
				// Press fades from 1 to multiplier, and release fades from multiplier back to 1.
				_animation.Setup(isPressed ? 1f: multiplier, isPressed ? multiplier: 1f, 0f, transition, Interpolators.EasingType.ExponentialOut);
				_animation.Play();

				// Any other selflum animation on the target is paused while this one plays and
				// resumed afterwards.
				if (_conflictedAnimation != null)
				{
					if (_animation.isPlaying)
					{
						_conflictedAnimation.Pause();
					}
					else
					{
						_conflictedAnimation.Resume();
					}
				}
			}
		}

        void Awake()
        {
		    if (target != null)
            {
			    // The target's existing animation, if any, is fetched before the new one is added, so
			    // that it is never the new one.
				_conflictedAnimation = target.gameObject.GetComponent<UIAnimationShaderSelflum>();
			    _animation = target.gameObject.AddComponent<UIAnimationShaderSelflum>();
			    _animation.revertMaterialAtTheEnd = false;
		    }
        }
	}
}
