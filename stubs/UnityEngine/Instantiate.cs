// Part of the Unity engine stand-in: deep copies of object hierarchies for Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static Object Instantiate(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject ? (GameObject)original : (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject clone = CopyTree(source, map, sources);
			clone.name = source.name + "(Clone)";
			sources.ForEach(c => CopyFields(c, (Component)map[c], map));
			foreach (GameObject g in Engine.Walk(clone, true))
			{
				g.isAsset = false;
				Engine.behaviours.AddRange(g.components.OfType<MonoBehaviour>());
			}
			clone.transform.parentTransform = parent;
			(parent != null ? parent.children : Engine.roots).Add(clone.transform);
			if (placeInWorld)
			{
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}
			Engine.RefreshTree(clone);
			return original is Component ? map[original] : clone;
		}

		static Object CloneAsset(Object original)
		{
			Material material = original as Material;
			Object copy = material != null ? new Material(material) : original.ShallowCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Builds the copy as an asset, so that nothing wakes up until the whole tree exists.
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(source.name, true);
			(copy.tag, copy.layer, copy.active) = (source.tag, source.layer, source.activeSelf);
			(map[source], map[source.transform]) = (copy, copy.transform);
			Transform from = source.transform, to = copy.transform;
			(to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				if (c is Behaviour) ((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
				map[c] = n;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, sources);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !Engine.IsEngineBase(t); t = t.BaseType)
			{
				list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType) && Serialized(f)));
			}
			return fieldCache[type] = list.ToArray();
		}

		// Only what Unity serialises is copied (public or [SerializeField], not [NonSerialized] or readonly, and no dictionary); any
		// other field keeps the value the new object's initialisers gave it.
		static bool Serialized(FieldInfo f)
		{
			Type t = f.FieldType;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
		}

		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				f.SetValue(target, Remap(f.GetValue(source), map));
			}
		}

		// References into the copied tree point at the copies; arrays, lists and serializable objects are copied so clones never share them.
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null) return map.TryGetValue(o, out Object mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Type element = array.GetType().GetElementType();
				if (element.IsValueType || element == typeof(string)) return array.Clone();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Remap(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(value.GetType(), list.Count);
				foreach (object item in list)
				{
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			Type type = value == null ? null : value.GetType();
			// Unity creates an instance for a null field of a [Serializable] class and stores only
			// the data of the declared field type. Here a null stays null, and the copy keeps the
			// value's runtime type.
			if (type != null && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
			{
				// An instance of a [Serializable] class (not the runtime's own) is copied by value, as Unity serialises it.
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo f in Fields(type))
				{
					f.SetValue(copy, Remap(f.GetValue(value), map));
				}
				return copy;
			}
			// Anything else is shared with the original by reference, including a field of a type
			// that Unity does not serialise, such as a HashSet. Unity would leave such a field at
			// the clone's own initial value.
			return value;
		}
	}
}
