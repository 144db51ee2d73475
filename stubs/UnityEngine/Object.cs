// Part of the Unity engine stand-in: the base of every engine object, with destruction-aware null checks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int instanceId = Interlocked.Increment(ref nextId);
		string objectName = "";
		internal bool destroyed;
		internal bool dying;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = Interlocked.Increment(ref nextId);
			return copy;
		}

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other == null ? destroyed : (other is Object && this == (Object)other);
		public override int GetHashCode() => instanceId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// Ignores allowDestroyingAssets and hands any object to Engine.DestroyNow. Unity refuses
		/// to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

		// Marks the root of the object's hierarchy.
		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is GameObject ? ((GameObject)target).transform : (target is Component ? ((Component)target).transform : null);
			if (t != null) t.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		// Scene objects and their components on active objects only; assets are never found.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.FindAll(c => type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}
	}
}
