// Part of the NGUI replacement: the text label.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None, Shadow, Outline, Outline8
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(0, value); } }
	public FontStyle fontStyle { get; set; }
	public UIFont bitmapFont { get; set; }
	public Effect effectStyle { get; set; }
	public Color effectColor { get; set; } = Color.black;
	public Vector2 effectDistance { get; set; } = Vector2.one;
}
