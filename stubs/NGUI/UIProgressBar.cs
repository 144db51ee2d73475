// Part of the NGUI replacement: progress bars and sliders (a 0..1 value with change callbacks).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	// Clamped to 0..1; a change runs onChange.
	public float value
	{
		get
		{
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}
}

public class UISlider : UIProgressBar
{
}
