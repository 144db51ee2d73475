// Part of the NGUI replacement: tweens, which run in Update on Time.deltaTime (the unscaled time with ignoreTimeScale) to their end value.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear, EaseOut
	}

	public enum Style
	{
		Once
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	// Reshapes the eased progress when set; none leaves it as it is.
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale;
	public float duration = 1f;
	float progress;

	// Moves on by the frame's share of the duration (all of it when there is no duration) and stops at the end.
	protected virtual void Update()
	{
		progress = duration > 0f ? progress + (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / duration : 1f;
		bool done = progress >= 1f;
		Sample(progress, done);
		if (done) enabled = false;
	}

	// EaseOut slows toward the end (quadratic); then the curve, and the result goes to the subclass.
	public void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		if (method == Method.EaseOut) t = t * (2f - t);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(t) : t, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The object's tween of that type (added when missing), restarted from 0 over the duration.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.AddMissingComponent<T>();
		comp.progress = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	// Used by the subclasses' Begin: a zero duration shows the end value at once.
	protected static T Started<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	// The alpha of the object's widget or panel (or the first one below it).
	public float value
	{
		get
		{
			UIRect r = Target();
			return r != null ? r.alpha : 1f;
		}
		set
		{
			UIRect r = Target();
			if (r != null) r.alpha = value;
		}
	}

	UIRect Target()
	{
		if (mRect == null) mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
		return mRect;
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = from + (to - from) * factor;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Started(comp);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) => value = from + (to - from) * factor;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Started(comp);
	}
}
