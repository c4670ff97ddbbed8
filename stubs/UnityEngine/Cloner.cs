// Stand-in for Unity's Instantiate: copies a GameObject tree and its components' fields, remapping references inside the tree.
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
		private static readonly Assembly stubs = typeof(Cloner).Assembly;

		private static bool NotSerialized(FieldInfo f)
		{
			return f.IsDefined(typeof(NonSerializedAttribute), false);
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !NotSerialized(f) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static Object Clone(Object original)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(root, null, map);
			copy.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToArray())
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			copy.SetActive(root.activeSelf);
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.SetActive(parent != null && source.activeSelf);
			if (parent != null)
				go.transform.parent = parent;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
					map[c] = copy;
				}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (t.Assembly == stubs ? !NotSerialized(f) : IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
						f.SetValue(target, CopyValue(f.GetValue(source), map));
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			// Null stays null here; Unity's serializer turns a null serialized array, list or
			// serializable class into an empty one.
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			// An object reached twice is copied once and shared here; Unity's serializer, outside
			// SerializeReference, gives each field its own copy.
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			if (value is Object || value is Delegate)
				return value;
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			if (type.Assembly != typeof(object).Assembly && (type.Assembly == stubs || type.IsDefined(typeof(SerializableAttribute), false)))
			{
				bool constructible = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
				object copy = constructible ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
