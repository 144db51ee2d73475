// Part of the NGUI replacement: the base of widgets and panels, and the widget with its size, depth, colour and pivot.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
	public Transform cachedTransform => transform;

	// Anchors are not laid out (there is no renderer): these keep the callers' calls harmless.
	public virtual void ParentHasChanged()
	{
	}

	public virtual void ResetAnchors()
	{
	}

	public virtual void Invalidate(bool includeChildren)
	{
	}
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight
	}

	[SerializeField] int widthInPixels = 100;
	[SerializeField] int heightInPixels = 100;
	[SerializeField] int drawOrder;
	[SerializeField] Color tint = Color.white;
	[SerializeField] Pivot anchorPoint = Pivot.Center;
	UIPanel owningPanel;

	public int width { get { return widthInPixels; } set { widthInPixels = Mathf.Max(0, value); } }
	public int height { get { return heightInPixels; } set { heightInPixels = Mathf.Max(0, value); } }
	public int depth { get { return drawOrder; } set { drawOrder = value; } }
	public Color color { get { return tint; } set { tint = value; } }
	public Pivot pivot { get { return anchorPoint; } set { anchorPoint = value; } }
	public override float alpha { get { return tint.a; } set { tint.a = Mathf.Clamp01(value); } }

	// The nearest panel at or above the widget; null when there is none.
	public UIPanel panel
	{
		get
		{
			if (owningPanel == null) owningPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return owningPanel;
		}
	}

	// Bottom-left, top-left, top-right, bottom-right, from the size and pivot, in world space.
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(anchorPoint);
			float x0 = -offset.x * widthInPixels, y0 = -offset.y * heightInPixels, x1 = x0 + widthInPixels, y1 = y0 + heightInPixels;
			Transform t = transform;
			return new[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)), t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	public override void ParentHasChanged() => owningPanel = null;
	// Nothing is drawn, so there is nothing to rebuild.
	public virtual void MarkAsChanged()
	{
	}

	protected virtual void Awake()
	{
	}
}
