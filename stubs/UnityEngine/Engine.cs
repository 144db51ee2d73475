// Part of the Unity engine stand-in: the frame loop, the scene registry, message calls, destruction and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Drives the stand-in: the console start and the tests call it; the game never does (Unity has no such class).
	public static class Engine
	{
		class Pending
		{
			public Object target;
			public float at;
			public int level;
			public bool additive;
		}

		internal class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float rate;
		}

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Pending> destroys = new List<Pending>();
		static readonly List<Pending> loads = new List<Pending>();
		static readonly List<KeyValuePair<string, Type>> scenes = new List<KeyValuePair<string, Type>>();
		static readonly Dictionary<string, Action<GameObject>> sceneContents = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool inFrame, inEndOfFrame, loading;
		const float Slack = 1E-05f;

		public static float frameDuration = 1f / 30f;
		public static void Pause(bool paused) => SendToAll("OnApplicationPause", paused);

		// The application in the background for the seconds given: paused, the clock runs on with no frame, then resumed.
		public static void Background(float seconds)
		{
			Pause(true);
			Time.realtimeSinceStartup += seconds;
			Pause(false);
		}
		public static void AddScene(string name, Type rootComponent) => scenes.Add(new KeyValuePair<string, Type>(name, rootComponent));

		// A scene whose root also gets the objects that the content adds, before the root component wakes (the scene's own objects).
		public static void AddScene(string name, Type rootComponent, Action<GameObject> content)
		{
			AddScene(name, rootComponent);
			sceneContents[name] = content;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame();
			}
		}

		public static void RunFrame()
		{
			if (inFrame) throw new InvalidOperationException("Engine.RunFrame called from inside a frame.");
			inFrame = true;
			try
			{
				// Each frame here advances the clock by exactly frameDuration, whereas in Unity
				// the frame time follows the real clock.
				Time.Advance(frameDuration);
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (!b.started && !b.destroyed && b.enabledState)
					{
						b.started = true;
						MethodInfo start = FindMethod(b.GetType(), "Start", 0);
						IEnumerator routine = start == null ? null : Invoke(b, start, null) as IEnumerator;
						if (routine != null) StartCoroutine(b, routine, null);
					}
				}
				// Unlike Unity's player loop, this frame never calls FixedUpdate, which Unity
				// calls at fixed time steps.
				CallStarted("Update");
				RunCoroutines(false);
				RunInvokes();
				CallStarted("LateUpdate");
				// Unity calls OnGUI once per GUI event, usually several times a frame; here it is
				// called once per frame.
				CallStarted("OnGUI");
				inEndOfFrame = true;
				RunCoroutines(true);
				RunDestroys();
				foreach (Pending l in loads.ToArray())
				{
					loads.Remove(l);
					DoLoad(l.level, l.additive);
				}
			}
			finally
			{
				inFrame = inEndOfFrame = false;
			}
		}

		// Destroys every object and clears all engine state, so that a test starts from a clean engine.
		public static void Reset()
		{
			inFrame = inEndOfFrame = false;
			for (int guard = 0; roots.Count > 0 && guard < 100; guard++)
			{
				foreach (Transform t in roots.ToArray())
				{
					DestroyNow(t.gameObject);
				}
			}
			foreach (IList list in new IList[] { roots, behaviours, coroutines, invokes, destroys, loads, scenes })
			{
				list.Clear();
			}
			sceneContents.Clear();
			Resources.Clear();
			Shader.ClearGlobals();
			PlayerPrefs.Reload();
			Time.Clear();
			(frameDuration, Application.loadedLevel, Application.loadedLevelName) = (1f / 30f, 0, "");
		}

		static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.enabledState) Call(b, message, arg, arg != null);
			}
		}

		static void CallStarted(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && !b.destroyed && b.enabledState) Call(b, message, null, false);
			}
		}

		// Message methods: any access level, declared on the type or its bases above the engine's own classes.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) found = m;
				}
			}
			return methods[key] = found;
		}

		internal static bool IsEngineBase(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);

		// With an argument, a method without a parameter also answers.
		internal static bool Call(Object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, hasArg ? 1 : 0) ?? (hasArg ? FindMethod(target.GetType(), name, 0) : null);
			if (m == null) return false;
			Invoke(target, m, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			return true;
		}

		// SendMessage's rule: a method with 0 or 1 parameter; a null value prefers the one without.
		internal static bool SendMessageTo(Component target, string name, object value) => Call(target, name, value, value != null || FindMethod(target.GetType(), name, 0) == null);

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed || b.dying || b.owner.isAsset) return;
			if (b.owner.IsLive && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null, false);
				if (b.destroyed || b.dying) return;
			}
			bool want = b.owner.IsLive && b.enabledFlag;
			if (want == b.enabledState) return;
			b.enabledState = want;
			Call(b, want ? "OnEnable" : "OnDisable", null, false);
		}

		// After an object's activation or parent changed: updates every behaviour below it.
		internal static void RefreshTree(GameObject go)
		{
			if (go.isAsset || go.destroyed) return;
			foreach (GameObject g in Walk(go, true))
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					if (!g.IsLive) StopCoroutines(b, co => true);
					Refresh(b);
				}
			}
		}

		internal static List<GameObject> Walk(GameObject go, bool includeInactive, List<GameObject> into = null)
		{
			into = into ?? new List<GameObject>();
			if (!includeInactive && !go.activeInHierarchy) return into;
			into.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
			{
				Walk(child.gameObject, includeInactive, into);
			}
			return into;
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (Transform t in roots.ToArray())
			{
				Walk(t.gameObject, false, all);
			}
			return all;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null || owner.destroyed || !owner.owner.IsLive)
			{
				Debug.LogError(routine == null ? "StartCoroutine: the routine is null." : "Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (ReferenceEquals(co.owner, owner) && match(co)) Finish(co);
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested, the parent resuming when it ends.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack[co.stack.Count - 1];
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.RemoveAt(co.stack.Count - 1);
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.stack.Add((IEnumerator)y);
					continue;
				}
				co.wait = y;
				co.resumeFrame = y is WaitForEndOfFrame && inFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
				co.until = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).seconds : 0f;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (Time.frameCount < co.resumeFrame) return false;
			if (w is WaitForSeconds) return Time.time + Slack >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			// Any other yielded value resumes on the next frame, including an AsyncOperation;
			// Unity waits for an AsyncOperation until it is done.
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
				bool ready = false;
				try
				{
					ready = !co.owner.destroyed && Ready(co);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
				}
				if (co.owner.destroyed) Finish(co);
				if (ready) Step(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) => invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + delay, rate = rate });

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time + Slack < i.at || !i.owner.owner.IsLive) continue;
				if (i.rate > 0f) i.at += i.rate;
				else invokes.Remove(i);
				if (!Call(i.owner, i.method, null, false)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj is Transform) DestroyNow(obj);
			else if (!Object.IsNull(obj)) destroys.Add(new Pending { target = obj, at = Time.time + delay });
		}

		static void RunDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Pending> due = destroys.FindAll(d => Time.time + Slack >= d.at);
				if (due.Count == 0) return;
				foreach (Pending d in due)
				{
					destroys.Remove(d);
					DestroyNow(d.target);
				}
			}
		}

		// OnDisable then OnDestroy on every behaviour of the object and below it, then it is detached and marked destroyed.
		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj) || obj.dying) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			obj.dying = true;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				foreach (GameObject g in Walk(go, true))
				{
					g.dying = true;
					foreach (Component c in g.components.ToArray())
					{
						Teardown(c);
					}
				}
				List<Transform> siblings = go.transform.SiblingList();
				if (siblings != null) siblings.Remove(go.transform);
				go.transform.parentTransform = null;
				foreach (GameObject g in Walk(go, true))
				{
					g.components.ForEach(Forget);
					g.destroyed = true;
				}
			}
			else if (comp != null)
			{
				Teardown(comp);
				comp.owner.components.Remove(comp);
				Forget(comp);
			}
			obj.destroyed = true;
		}

		static void Teardown(Component c)
		{
			c.dying = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.owner.isAsset) return;
			if (b.enabledState)
			{
				b.enabledState = false;
				Call(b, "OnDisable", null, false);
			}
			if (b.awoken) Call(b, "OnDestroy", null, false);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Remove(b);
			StopCoroutines(b, co => true);
			invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
		}

		internal static int SceneIndex(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the scene table (Engine.AddScene).");
			return index < 0 ? int.MinValue : index;
		}

		// Takes place at the end of the frame, or at once outside a frame (one asked for during a load waits for a frame's end);
		// as at a frame's end, the objects destroyed before it go first.
		internal static void RequestLoad(int index, bool additive)
		{
			if (index == int.MinValue) return;
			if (index < 0 || index >= scenes.Count) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the scene table (Engine.AddScene).");
			else if (!inFrame && !loading)
			{
				RunDestroys();
				DoLoad(index, additive);
			}
			else loads.Add(new Pending { level = index, additive = additive });
		}

		static void DoLoad(int index, bool additive)
		{
			loading = true;
			try
			{
				List<MonoBehaviour> kept = null;
				if (!additive)
				{
					foreach (Transform t in roots.ToArray())
					{
						if (!t.gameObject.dontDestroyOnLoad) DestroyNow(t.gameObject);
					}
					kept = new List<MonoBehaviour>(behaviours);
					Time.timeSinceLevelLoad = 0f;
					(Application.loadedLevel, Application.loadedLevelName) = (index, scenes[index].Key);
				}
				GameObject root = new GameObject(scenes[index].Key);
				Action<GameObject> content;
				if (sceneContents.TryGetValue(scenes[index].Key, out content)) content(root);
				if (scenes[index].Value != null) root.AddComponent(scenes[index].Value);
				foreach (MonoBehaviour b in kept ?? new List<MonoBehaviour>())
				{
					if (!b.destroyed && b.enabledState) Call(b, "OnLevelWasLoaded", index, true);
				}
			}
			finally
			{
				loading = false;
			}
		}
	}
}
