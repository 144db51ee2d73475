// Part of the Unity engine stand-in: components, behaviours and script behaviours.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner == null ? null : owner.transform;
		public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) => owner.tag == t;
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public Component GetComponent(string type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public Component[] GetComponents(Type type) => owner.GetComponents(type);
		public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => owner.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => owner.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => owner.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => owner.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => owner.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => owner.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get
			{
				return enabledFlag;
			}
			set
			{
				enabledFlag = value;
				if (this is MonoBehaviour && owner != null) Engine.Refresh((MonoBehaviour)this);
			}
		}

		public bool isActiveAndEnabled => enabledFlag && owner != null && owner.IsLive;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool enabledState;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, value == null ? 1 : 0);
			IEnumerator routine = m == null ? null : m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c.routine, routine));
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => ReferenceEquals(c, routine));
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);
	}
}
