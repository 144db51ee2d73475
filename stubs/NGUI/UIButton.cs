// Part of the NGUI replacement: buttons (state colours, enabled state, click list) and toggles.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal, Pressed, Disabled
	}

	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.grey;
	Color mDefaultColor;
	bool mHasDefault;
	State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	// The object's widget takes the state's colour; the normal colour is the one it had first.
	public virtual void SetState(State state, bool instant)
	{
		mState = state;
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		if (!mHasDefault)
		{
			mDefaultColor = w.color;
			mHasDefault = true;
		}
		w.color = state == State.Pressed ? pressed : (state == State.Disabled ? disabledColor : mDefaultColor);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (enabled && isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mIsEnabled = true;

	// Enabled while the behaviour, its own flag and its collider (if any) are; setting it switches the collider too.
	public override bool isEnabled
	{
		get
		{
			Collider c = collider;
			return enabled && mIsEnabled && (c == null || c.enabled);
		}
		set
		{
			SetEnabledImplicit(value);
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	// The game's own additions: SetEnabled as isEnabled; SetEnabledImplicit changes whether it clicks but not its look.
	public void SetEnabled(bool value) => isEnabled = value;

	public void SetEnabledImplicit(bool value)
	{
		mIsEnabled = value;
		Collider c = collider;
		if (c != null) c.enabled = value;
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	// A change runs onChange.
	public bool value
	{
		get
		{
			return mValue;
		}
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}
