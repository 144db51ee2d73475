// Part of the NGUI replacement: the grid, which lays its (active) children out in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	void Start() => Reposition();

	// The children to lay out: the active ones.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
		{
			if (t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	// Cell i goes right, on one line; z is kept.
	public void Reposition()
	{
		int x = 0;
		foreach (Transform t in GetChildList())
		{
			t.localPosition = new Vector3(cellWidth * x++, 0f, t.localPosition.z);
		}
	}
}
