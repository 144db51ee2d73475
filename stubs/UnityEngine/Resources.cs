// Part of the Unity engine stand-in: Resources.Load, which makes prefabs from script names and layout files, and blank assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> scripts = new Dictionary<string, Type>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		// GameObject, Object and component types get the prefab; other types a blank asset (TextAsset: the file's text, if any).
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path) || type == null) return null;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			string key = (prefab ? "prefab" : type.FullName) + ":" + path;
			Object found;
			if (!cache.TryGetValue(key, out found) || found == null)
			{
				found = prefab ? BuildPrefab(path, last) : MakeAsset(path, last, type);
				if (found == null) return null;
				cache[key] = found;
			}
			return prefab && typeof(Component).IsAssignableFrom(type) ? ((GameObject)found).GetComponent(type) : found;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component) Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
			// The asset's memory goes: the next Load of its path makes it again.
			else cache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList().ForEach(key => cache.Remove(key));
		}

		internal static void Clear()
		{
			cache.Values.ToList().ForEach(Engine.DestroyNow);
			cache.Clear();
		}

		// The script named like the path's last segment, with a blank child for each serialized component or GameObject field,
		// then what the prefab's layout file adds.
		static GameObject BuildPrefab(string path, string name)
		{
			GameObject go = new GameObject(name, true);
			Type script = FindScript(name);
			Component main = script == null ? null : go.AddComponent(script);
			FillFields(go, main);
			ApplyLayout(go, main, path);
			return go;
		}

		// A blank child for each serialized component or GameObject field of the prefab's script; empty arrays and lists of objects.
		static void FillFields(GameObject go, Component main)
		{
			for (Type t = main == null ? null : main.GetType(); t != null && !Engine.IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					Type ft = f.FieldType;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					bool list = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
					if ((ft.IsArray || list) && f.GetValue(main) == null && typeof(Object).IsAssignableFrom(ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0]))
					{
						f.SetValue(main, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
					}
					if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || Engine.IsEngineBase(ft))) continue;
					GameObject child = new GameObject(f.Name, true);
					child.transform.SetParent(go.transform, false);
					f.SetValue(main, ft == typeof(GameObject) ? child : (ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft)));
				}
			}
		}

		// The layout file Resources/<path>.prefab under the data folder, if there is one: a line "Child/Grandchild: Type Type member=value"
		// finds or makes the object ("." is the prefab's root), adds the scripts it lacks and sets the last one's member (before any
		// script, the object's own: its tag, layer or active). A value for an
		// event list (a button's onClick) names a method of the prefab's script. A value for an object, or a list of objects, names them by path under the root, comma-separated. Values hold no spaces; # starts a comment line.
		static void ApplyLayout(GameObject go, Component main, string path)
		{
			string file = string.IsNullOrEmpty(Application.dataPath) ? null : Path.Combine(Application.dataPath, "Resources", path + ".prefab");
			if (file == null || !File.Exists(file)) return;
			layoutRoot = go.transform;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int colon = line.IndexOf(':');
				if (line.Length == 0 || line[0] == '#' || colon < 0) continue;
				Transform t = go.transform;
				foreach (string part in line.Substring(0, colon).Trim().Split('/'))
				{
					Transform child = part == "." ? t : t.Find(part);
					if (child == null)
					{
						child = new GameObject(part, true).transform;
						child.SetParent(t, false);
					}
					t = child;
				}
				Component target = null;
				foreach (string token in line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = token.IndexOf('=');
					if (eq < 0)
					{
						Type type = FindScript(token);
						if (type == null) throw new ArgumentException(file + ": no script " + token);
						target = t.gameObject.GetComponent(type) ?? t.gameObject.AddComponent(type);
						// A script the layout gives the root of a prefab that has none by its name is the prefab's script.
						if (main == null && t == go.transform)
						{
							main = target;
							FillFields(go, main);
						}
					}
					else
					{
						SetMember(target ?? (object)t.gameObject, token.Substring(0, eq), token.Substring(eq + 1), main, file);
					}
				}
			}
		}

		static void SetMember(object target, string member, string text, Component main, string file)
		{
			if (member.Contains('.'))
			{
				SetPath(target, member.Split('.'), 0, text, main, file);
				return;
			}
			for (Type t = target == null ? null : target.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = t.GetField(member, flags);
				PropertyInfo p = f == null ? t.GetProperty(member, flags) : null;
				Type mt = f != null ? f.FieldType : (p != null && p.CanWrite ? p.PropertyType : null);
				if (mt == null) continue;
				Type element = mt.IsArray ? mt.GetElementType() : mt.IsGenericType && mt.GetGenericTypeDefinition() == typeof(List<>) ? mt.GetGenericArguments()[0] : null;
				object value = mt == typeof(List<EventDelegate>) ? new List<EventDelegate> { new EventDelegate((MonoBehaviour)main, text) }
					: text.StartsWith("@") ? Value(mt, text, main)
					: element != null && (element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)) ? References(main, text, mt, element, file)
					: mt == typeof(GameObject) || typeof(Component).IsAssignableFrom(mt) ? References(main, text, typeof(List<>).MakeGenericType(mt), mt, file)[0]
					: Value(mt, text, main);
				if (f != null) f.SetValue(target, value);
				else p.SetValue(target, value);
				return;
			}
			throw new ArgumentException(file + ": no member " + member + " on " + (target == null ? "(no script)" : target.GetType().Name));
		}

		// The objects for an array or List member (or, as a one-item list, for an object member): the value names them by their paths
		// under the prefab's root, comma-separated;
		// each gives its component of the element type (a GameObject or Transform: the object itself).
		static IList References(Component main, string text, Type memberType, Type element, string file)
		{
			IList list = memberType.IsArray ? (IList)Array.CreateInstance(element, text.Split(',').Length) : (IList)Activator.CreateInstance(memberType);
			string[] paths = text.Split(',');
			for (int i = 0; i < paths.Length; i++)
			{
				Transform t = main.transform.Find(paths[i]);
				if (t == null) throw new ArgumentException(file + ": no child " + paths[i]);
				object item = element == typeof(GameObject) ? t.gameObject : element == typeof(Transform) ? t : (object)t.GetComponent(element);
				if (memberType.IsArray) list[i] = item;
				else list.Add(item);
			}
			return list;
		}

		// A serialized member further in: "field.index.member" reaches an element of an array or list (made when missing, a list
		// grows to the index) or a member of a serialized class; "@Child/Path" as a value is the prefab's object at that path.
		static void SetPath(object target, string[] path, int at, string text, Component main, string file)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo f = target == null ? null : target.GetType().GetField(path[at], flags);
			if (f == null) throw new ArgumentException(file + ": no member " + string.Join(".", path));
			if (at == path.Length - 1)
			{
				f.SetValue(target, Value(f.FieldType, text, main));
				return;
			}
			object holder = f.GetValue(target);
			int index;
			if (!int.TryParse(path[at + 1], out index))
			{
				SetPath(holder, path, at + 1, text, main, file);
				return;
			}
			System.Collections.IList items = (System.Collections.IList)holder;
			Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
			while (!f.FieldType.IsArray && items.Count <= index) items.Add(null);
			if (at + 2 == path.Length) items[index] = Value(element, text, main);
			else
			{
				if (items[index] == null) items[index] = Activator.CreateInstance(element);
				SetPath(items[index], path, at + 2, text, main, file);
			}
		}

		// The prefab whose layout is being applied, which "@Child/Path" values are found under.
		static Transform layoutRoot;

		static object Value(Type type, string text, Component main)
		{
			if (!text.StartsWith("@")) return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			Transform found = text == "@." ? layoutRoot : layoutRoot.Find(text.Substring(1));
			return type == typeof(GameObject) ? (object)found.gameObject : type == typeof(Transform) ? found : found.GetComponent(type);
		}

		// A MonoBehaviour type of that simple name in any loaded assembly.
		static Type FindScript(string name)
		{
			Type found;
			if (scripts.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				found = types.FirstOrDefault(t => t != null && t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters);
				if (found != null) return scripts[name] = found;
			}
			return null;
		}

		static Object MakeAsset(string path, string name, Type type)
		{
			if (type == typeof(TextAsset))
			{
				string full = Path.Combine(Application.dataPath, "Resources", path), dir = Path.GetDirectoryName(full);
				string file = !Directory.Exists(dir) ? null : File.Exists(full) ? full : Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { bytes = File.ReadAllBytes(file), name = name };
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
