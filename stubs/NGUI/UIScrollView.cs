// Part of the NGUI replacement: scroll views (their position and scroll bars) and the drag forwarder.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal, Vertical, Unrestricted
	}

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	UIPanel clipPanel;
	Vector3 mStart;
	bool mHasStart;
	bool mPressed;

	// The scroll view's own panel (added when missing, as the toolkit requires one).
	public UIPanel panel
	{
		get
		{
			if (clipPanel == null) clipPanel = gameObject.AddMissingComponent<UIPanel>();
			return clipPanel;
		}
	}

	void Awake() => StartPosition();

	Vector3 StartPosition()
	{
		if (!mHasStart)
		{
			mStart = transform.localPosition;
			mHasStart = true;
		}
		return mStart;
	}

	// Back to where it started, scroll bars at 0.
	public void ResetPosition()
	{
		transform.localPosition = StartPosition();
		UpdateScrollbars();
	}

	public void Press(bool pressed) => mPressed = pressed && enabled;

	// Moves by the current touch's delta while pressed.
	public void Drag()
	{
		if (!mPressed || !enabled) return;
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (touch != null) MoveRelative(touch.delta);
	}

	public void MoveRelative(Vector3 relative)
	{
		StartPosition();
		if (movement == Movement.Horizontal) relative.y = 0f;
		if (movement == Movement.Vertical) relative.x = 0f;
		relative.z = 0f;
		transform.localPosition += relative;
		UpdateScrollbars();
	}

	// A bar's value is the distance moved over the scrollable range (content size minus the panel's clip size).
	public void UpdateScrollbars()
	{
		Vector3 offset = transform.localPosition - StartPosition();
		Bounds content = ContentBounds();
		Vector4 clip = panel.baseClipRegion;
		if (horizontalScrollBar != null) horizontalScrollBar.value = Fraction(-offset.x, content.size.x - clip.z);
		if (verticalScrollBar != null) verticalScrollBar.value = Fraction(offset.y, content.size.y - clip.w);
	}

	static float Fraction(float moved, float range) => range <= 0f ? 0f : Mathf.Clamp01(moved / range);

	// The active widgets below the scroll view, in its local space.
	Bounds ContentBounds()
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = transform.InverseTransformPoint(corner);
				if (any)
				{
					b.Encapsulate(p);
				}
				else
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
			}
		}
		return b;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
	}
}
