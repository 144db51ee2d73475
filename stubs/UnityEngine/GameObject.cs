// Part of the Unity engine stand-in: game objects, which own a transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		internal bool active = true;
		readonly Transform ownTransform = new Transform();

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		// An asset (a prefab, or a copy being built) is outside the scene: no callbacks, not found by Find.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Attach(ownTransform);
			if (!asset) Engine.roots.Add(ownTransform);
		}

		public Transform transform => ownTransform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted here; in Unity, assigning a tag that is not in the project's tag
		/// list throws, and CompareTag with such a tag logs an error.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for any other
		/// value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (ownTransform.parentTransform == null || ownTransform.parentTransform.gameObject.activeInHierarchy);
		internal bool IsLive => !isAsset && activeInHierarchy;
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.RefreshTree(this);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (type == null || type == typeof(Transform) || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: can't add '" + type + "' to " + name + ".");
				return null;
			}
			// The components it requires come first, as in Unity.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			// Unlike Unity, a type marked [DisallowMultipleComponent] is added again even when the
			// object already has one.
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !isAsset)
			{
				Engine.behaviours.Add(mb);
				Engine.Refresh(mb);
			}
			return c;
		}

		internal static T[] Cast<T>(List<Component> items) => items.ConvertAll(c => (T)(object)c).ToArray();
		static T First<T>(T[] items) => items.Length > 0 ? items[0] : default(T);
		public T GetComponent<T>() => (T)(object)components.Find(c => c is T);
		public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type || c.GetType().FullName == type);
		public T[] GetComponents<T>() => Cast<T>(components.FindAll(c => c is T));
		public Component[] GetComponents(Type type) => components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInChildren<T>() => First(GetComponentsInChildren<T>(false));
		public T GetComponentInChildren<T>(bool includeInactive) => First(GetComponentsInChildren<T>(includeInactive));
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T GetComponentInParent<T>() => First(GetComponentsInParent<T>(false));
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in Engine.Walk(this, includeInactive))
			{
				found.AddRange(go.components.FindAll(c => c is T));
			}
			return Cast<T>(found);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = ownTransform; t != null; t = t.parentTransform)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.components.FindAll(c => c is T));
			}
			return Cast<T>(found);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Deliver(new List<GameObject> { this }, methodName, value, options);
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Deliver(Engine.Walk(this, false), methodName, value, options);

		// Every component of the (active) objects that has the method gets it; inactive objects get no messages.
		static void Deliver(List<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (go.activeInHierarchy && !c.destroyed && Engine.SendMessageTo(c, methodName, value)) received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Active objects only; a name with '/' is a path from a root object.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0) return Engine.SceneObjects().Find(go => go.name == name);
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (Transform root in Engine.roots.ToArray())
			{
				if (root.name != (slash < 0 ? path : path.Substring(0, slash))) continue;
				Transform t = slash < 0 ? root : root.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
