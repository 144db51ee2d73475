// Part of the NGUI replacement: the UI camera's event state (plain: no input is read).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 delta;
	}

	public static readonly List<UICamera> list = new List<UICamera>();
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable() => list.Remove(this);

	// Sends the event (OnClick, OnPress, OnDrag, ...) to an active object's components, as a touch would.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
