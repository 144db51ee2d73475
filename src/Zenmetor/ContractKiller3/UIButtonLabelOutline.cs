/*
 * On press, flashes the target label: its alpha moves toward 0.15 and its outline toward outlineX,
 * each on a curve that rises to full halfway and falls back to zero at the end.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Based on UI button sound
	/// </summary>
	[AddComponentMenu("NGUI/Interaction/Outline on Tap")]
	public class UIButtonLabelOutline : MonoBehaviour
	{
		public UILabel target;		
		public float outlineX = 50.0f;
		public float speedFactor = 1.5f;

		void OnPress(bool isPressed)
		{
			if (enabled)
			{
				// No new flash starts while an outline tween is still running on the label.
				// Durations are divided by speedFactor: at 1.5 the alpha tween lasts about 0.167 s
				// and the outline tween about 0.233 s.
				if (isPressed && target != null && !TweenLabelOutline.IsRunning(target.gameObject))
				{
					var tween = TweenAlpha.Begin(target.gameObject, 0.25f / speedFactor, 0.15f);
					tween.from = target.color.a;
					tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f, 1f, 1f), new Keyframe(1f, 0f));
					
					var color = target.color;
					color.a = 0.2f;
					
					var outlineTween = TweenLabelOutline.Begin(target.gameObject, 0.35f / speedFactor, new Vector2(outlineX, 0f), color);
					outlineTween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
					outlineTween.style = UITweener.Style.Once;
					outlineTween.method = UITweener.Method.EaseOut;
				}
			}
		}
	}
}
