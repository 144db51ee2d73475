// Part of the NGUI replacement: the UI camera's event state (plain: no input is read) and event listeners.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
	}

	public static readonly List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static bool isDragging;

	public Camera cachedCamera => GetComponent<Camera>();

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

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public object parameter;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public VectorDelegate onDrag;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnDoubleClick()
	{
		if (onDoubleClick != null) onDoubleClick(gameObject);
	}

	void OnHover(bool isOver)
	{
		if (onHover != null) onHover(gameObject, isOver);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	void OnSelect(bool selected)
	{
		if (onSelect != null) onSelect(gameObject, selected);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null) onDrag(gameObject, delta);
	}

	public static UIEventListener Get(GameObject go) => go.AddMissingComponent<UIEventListener>();
}
