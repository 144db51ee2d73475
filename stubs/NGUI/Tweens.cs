// Part of the NGUI replacement: tweens, which run in Update on Time.deltaTime (the unscaled time with ignoreTimeScale) to their end value.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear, EaseIn, EaseOut, EaseInOut
	}

	public enum Style
	{
		Once, Loop, PingPong
	}

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mDirection = 1f;
	bool mStarted;
	float mStartTime;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
	public float amountPerDelta => mDirection * (duration > 0f ? 1f / duration : 1000f);
	// 1 when playing forward, -1 in reverse.
	public float direction => mDirection;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time - delta + delay;
		}
		if (time < mStartTime) return;
		mFactor += amountPerDelta * Mathf.Min(delta, time - mStartTime);
		if (style == Style.Loop && mFactor > 1f)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 1f - (mFactor - Mathf.Floor(mFactor)) : -mFactor - Mathf.Floor(-mFactor);
			mDirection = -mDirection;
		}
		if (style == Style.Once && (duration <= 0f || mFactor >= 1f || mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void Finish()
	{
		UITweener previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = previous;
		}
	}

	// Applies the method's easing, then the curve, and hands the result to the subclass.
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(2f * Mathf.PI * val) / (2f * Mathf.PI);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() => Play(true);
	public void PlayReverse() => Play(false);
	public void Toggle() => Play(mDirection < 0f);

	// Back to the start of the current direction, shown at once; the delay counts again.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) => EventDelegate.Set(onFinished, del);
	public void SetOnFinished(EventDelegate del) => EventDelegate.Set(onFinished, del);
	public void AddOnFinished(EventDelegate.Callback del) => EventDelegate.Add(onFinished, del);
	public void AddOnFinished(EventDelegate del) => EventDelegate.Add(onFinished, del);
	public void RemoveOnFinished(EventDelegate del) => EventDelegate.Remove(onFinished, del);

	// The object's tween of that type (added when missing), restarted forward from 0 over the duration.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.AddMissingComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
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

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) => value = from + (to - from) * factor;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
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

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	UIWidget mWidget;

	// The colour of the object's widget (or the first one below it).
	public Color value
	{
		get
		{
			UIWidget w = Target();
			return w != null ? w.color : Color.white;
		}
		set
		{
			UIWidget w = Target();
			if (w != null) w.color = value;
		}
	}

	UIWidget Target()
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>() ?? GetComponentInChildren<UIWidget>();
		return mWidget;
	}

	protected override void OnUpdate(float factor, bool isFinished) => value = from + (to - from) * factor;

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return Started(comp);
	}
}
