using UnityEngine;

/// <summary>
/// Tweens a label's outline: its distance and colour go from what the label shows to the values given. The label's effect style
/// is an outline while the tween runs and comes back when it ends.
/// </summary>
public class TweenLabelOutline : UITweener
{
	public Vector2 from;
	public Vector2 to;
	public Color fromColor;
	public Color toColor;
	UILabel.Effect _style;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UILabel label = GetComponent<UILabel>();
		label.effectStyle = isFinished ? _style : UILabel.Effect.Outline;
		label.effectDistance = Vector2.Lerp(from, to, factor);
		label.effectColor = Color.Lerp(fromColor, toColor, factor);
	}

	public static TweenLabelOutline Begin(GameObject go, float duration, Vector2 outline, Color color)
	{
		UILabel label = go.GetComponent<UILabel>();
		bool running = IsRunning(go);
		TweenLabelOutline comp = Begin<TweenLabelOutline>(go, duration);
		if (!running)
			comp._style = label.effectStyle;
		comp.from = label.effectDistance;
		comp.fromColor = label.effectColor;
		comp.to = outline;
		comp.toColor = color;
		return Started(comp);
	}

	public static bool IsRunning(GameObject go)
	{
		TweenLabelOutline tween = go.GetComponent<TweenLabelOutline>();
		return tween != null && tween.enabled;
	}
}
