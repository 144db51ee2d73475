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

	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	UIPanel mPanel;

	public int width { get { return mWidth; } set { mWidth = Mathf.Max(0, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(0, value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Color color { get { return mColor; } set { mColor = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }

	// The nearest panel at or above the widget; null when there is none.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	// Bottom-left, top-left, top-right, bottom-right, from the size and pivot, in world space.
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * mWidth, y0 = -offset.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			Transform t = transform;
			return new[] { t.TransformPoint(new Vector3(x0, y0)), t.TransformPoint(new Vector3(x0, y1)), t.TransformPoint(new Vector3(x1, y1)), t.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	public override void ParentHasChanged() => mPanel = null;
	// Nothing is drawn, so there is nothing to rebuild.
	public virtual void MarkAsChanged()
	{
	}

	protected virtual void Awake()
	{
	}
}
