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

	public EventDelegate(Callback call) => mCallback = call;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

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

	// Executes each entry in order. Entries may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null) list[i].Execute();
		}
	}
}
