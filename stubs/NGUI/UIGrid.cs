// Part of the NGUI replacement: the grid, which lays its (active) children out in cells.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal, Vertical
	}

	public enum Sorting
	{
		None, Alphabetic, Horizontal, Vertical, Custom
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	void Start() => Reposition();

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// The children to lay out (active ones only unless hideInactive is off), in the sorting's order (stable).
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
		{
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		Comparison<Transform> compare = null;
		if (sorting == Sorting.Alphabetic) compare = (a, b) => string.CompareOrdinal(a.name, b.name);
		else if (sorting == Sorting.Horizontal) compare = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x);
		else if (sorting == Sorting.Vertical) compare = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y);
		else if (sorting == Sorting.Custom) compare = onCustomSort;
		return compare == null ? list : list.OrderBy(t => t, Comparer<Transform>.Create(compare)).ToList();
	}

	// Cell i goes right then down (Horizontal) or down then right (Vertical), maxPerLine to a line (0: one line); z is kept.
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}
}
