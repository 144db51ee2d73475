using UnityEngine;
using Zenmetor.ContractKiller3;

/// <summary>
/// Loading, placing and measuring the game's objects.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Seconds between shots for a fire rate in shots per second.
	/// </summary>
	public static float GetShotInterval(float rate)
	{
		return 1f / rate;
	}

	/// <summary>
	/// A copy of the prefab at the resource path; null when there is no such prefab.
	/// </summary>
	public static GameObject LoadAndInstantiate(string path)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		return prefab == null ? null : Instantiate(prefab);
	}

	/// <summary>
	/// The asset at the resource path (a prefab as it stands); null when there is none.
	/// </summary>
	public static Object Load(string path)
	{
		return Resources.Load(path);
	}

	/// <summary>
	/// The first loaded object of the type; null when there is none.
	/// </summary>
	public static T FindObjectOfType<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// Puts the list in a random order (Fisher-Yates, on the engine's random numbers).
	/// </summary>
	public static void Shuffle<T>(System.Collections.Generic.List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	public static GameObject Instantiate(GameObject original)
	{
		return Object.Instantiate(original);
	}

	/// <summary>
	/// A copy of the loaded prefab (null in, null out).
	/// </summary>
	public static GameObject Instantiate(Object original)
	{
		return original == null ? null : Instantiate((GameObject)original);
	}

	/// <summary>
	/// Where a world point seen by the main camera falls in the UI camera's space; dist is its
	/// distance from the main camera, and visible whether it lies in front of the camera and
	/// on the screen.
	/// </summary>
	public static Vector3 TransformCoordFromMainCameraSpace(Camera uiCamera, Vector3 worldPos, out float dist, out bool visible)
	{
		Camera main = Camera.main;
		Vector3 screenPos = main.WorldToScreenPoint(worldPos);
		dist = Vector3.Distance(main.transform.position, worldPos);
		visible = screenPos.z > 0 && screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height;
		screenPos.z = 0;
		return uiCamera.ScreenToWorldPoint(screenPos);
	}

	/// <summary>
	/// Parents the object under the transform; its local position, rotation and scale stay.
	/// </summary>
	public static void PlaceUnder(this GameObject go, Transform parent)
	{
		go.transform.SetParent(parent, false);
	}

	/// <summary>
	/// As PlaceUnder; the object and everything below it take the parent's layer.
	/// </summary>
	public static void PlaceUnderAndApplyLayer(this GameObject go, Transform parent)
	{
		PlaceUnder(go, parent);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = parent.gameObject.layer;
	}

	/// <summary>
	/// The first transform of that name below this one, at any depth; null when there is none.
	/// </summary>
	public static Transform FindChildTransform(this Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			Transform found = child.name == name ? child : child.FindChildTransform(name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The widget's rectangle in world space.
	/// </summary>
	public static Rect GetWidgetRect(UIWidget widget)
	{
		Vector3[] corners = widget.worldCorners;
		return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
	}

	/// <summary>
	/// The screen's width in UI units.
	/// </summary>
	public static int GetWidth()
	{
		return Mathf.RoundToInt(UIUtil.ScreenWidth());
	}

	/// <summary>
	/// The screen's height in UI units.
	/// </summary>
	public static int GetHeight()
	{
		return Mathf.RoundToInt(UIUtil.ScreenHeight());
	}
}
