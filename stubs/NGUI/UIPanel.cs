// Part of the NGUI replacement: panels (alpha, depth, clip region) and the UI root.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float opacity = 1f;
	[SerializeField] int drawOrder;

	public bool widgetsAreStatic;
	// Clip centre (x, y) and size (z, w) in the panel's local space; zero when it does not clip.
	public Vector4 baseClipRegion;

	public override float alpha { get { return opacity; } set { opacity = Mathf.Clamp01(value); } }
	public int depth { get { return drawOrder; } set { drawOrder = value; } }
	// There are no draw calls to rebuild.
	public void Refresh()
	{
	}

	// The nearest panel at or above the transform; when there is none, one is added to the topmost object.
	public static UIPanel Find(Transform trans)
	{
		if (trans == null) return null;
		UIPanel found = NGUITools.FindInParents<UIPanel>(trans);
		return found != null ? found : trans.root.gameObject.AddComponent<UIPanel>();
	}

	protected virtual void Update()
	{
	}

	protected virtual void LateUpdate()
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public static readonly List<UIRoot> list = new List<UIRoot>();

	void OnEnable() => list.Add(this);
	void OnDisable() => list.Remove(this);
}
