// Part of the NGUI replacement: helper statics (NGUITools, NGUIMath, NGUIText) and RealTime.
using System.Globalization;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Place(go, parent);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Place(go, parent);
		return go;
	}

	// Under the parent, at its origin, on its layer.
	static void Place(GameObject go, GameObject parent)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;
	public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

	public static T FindInParents<T>(GameObject go) where T : Component => go == null ? null : FindInParents<T>(go.transform);

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// A game object leaves its parent at once (so that layouts no longer count it) and is destroyed at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null, false);
		Object.Destroy(obj);
	}

	// Moves every widget at or below the object up or down the drawing order by the adjustment.
	public static void AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}
}

public static class NGUIMath
{
	// 0..1 from the left and from the bottom: the pivots run in rows of three from the top left,
	// so TopLeft is (0, 1), Center (0.5, 0.5) and BottomRight (1, 0).
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv) => new Vector2((int)pv % 3 * 0.5f, 1f - (int)pv / 3 * 0.5f);
}

public static class NGUIText
{
	// A placeholder font: glyph requests on it do nothing.
	public static Font dynamicFont = new Font { name = "NGUI placeholder font" };

	public static Color ParseColor(string text) => ParseColor(text, 0);

	// "RRGGBB" (or "RRGGBBAA") hex at offset; white when fewer than six characters are there; a pair that is not hex counts as 0.
	public static Color ParseColor(string text, int offset)
	{
		if (text == null || offset < 0 || text.Length - offset < 6) return Color.white;
		float a = text.Length - offset >= 8 ? Hex(text, offset + 6) : 1f;
		return new Color(Hex(text, offset), Hex(text, offset + 2), Hex(text, offset + 4), a);
	}

	static float Hex(string text, int at)
	{
		int v;
		return int.TryParse(text.Substring(at, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v) ? v / 255f : 0f;
	}

	// "RRGGBB", upper-case hex, as the [RRGGBB] colour codes in label text use.
	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
	}
}

// The toolkit's time that ignores the time scale.
public static class RealTime
{
	public static float time => Time.unscaledTime;
	public static float deltaTime => Time.unscaledDeltaTime;
}
