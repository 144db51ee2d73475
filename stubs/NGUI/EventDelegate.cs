// Part of the NGUI replacement: event delegates (a callback, or a method named on a behaviour) and lists of them.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call) => mCallback = call;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool isValid => mCallback != null || (target != null && !string.IsNullOrEmpty(methodName));

	// Calls the callback, or the named method (without parameters) on the target; false when there is nothing to call.
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = null;
		for (System.Type t = target.GetType(); m == null && t != null; t = t.BaseType)
		{
			m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		}
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
			return false;
		}
		try
		{
			m.Invoke(target, null);
		}
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		Callback call = obj as Callback;
		if (call != null) return mCallback != null && mCallback.Equals(call);
		EventDelegate del = obj as EventDelegate;
		if (del == null) return false;
		if (mCallback != null || del.mCallback != null) return Equals(mCallback, del.mCallback);
		return ReferenceEquals(target, del.target) && methodName == del.methodName;
	}

	public override int GetHashCode() => mCallback != null ? mCallback.GetHashCode() : (methodName ?? "").GetHashCode();
	public override string ToString() => mCallback != null ? mCallback.Method.Name : (target == null ? "" : target.GetType().Name + "/") + methodName;

	// Executes each entry in order; one-shot entries are removed once called. Entries may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del == null) continue;
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot)
			{
				list.RemoveAt(i);
				i--;
			}
		}
	}

	public static bool IsValid(List<EventDelegate> list) => list != null && list.Exists(d => d != null && d.isValid);

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);

	// An entry equal to one already in the list is not added twice.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		EventDelegate found = list.Find(d => d != null && d.Equals(callback));
		if (found != null) return found;
		EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev != null && ev.oneShot);

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null || list.Exists(d => d != null && d.Equals(ev))) return;
		EventDelegate copy = new EventDelegate { mCallback = ev.mCallback, target = ev.target, methodName = ev.methodName, oneShot = oneShot };
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(callback));
		if (i >= 0) list.RemoveAt(i);
		return i >= 0;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Equals(ev));
		if (i >= 0) list.RemoveAt(i);
		return i >= 0;
	}
}
