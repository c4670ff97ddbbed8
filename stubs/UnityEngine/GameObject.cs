// Stand-in for Unity's UnityEngine.GameObject: components in the order added, activation, Find by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool persistent;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] private bool active = true;
		[NonSerialized] private Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			objectName = name;
			Player.gameObjects.Add(this);
			ownTransform = new Transform();
			Attach(ownTransform);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (ownTransform.parent is Transform p ? p.gameObject.activeInHierarchy : !isAsset); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			Player.ActivationChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
				Player.behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Player.AddComponent(this, componentType, new List<Type>());
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, includeInactive, found);
		}

		/// <summary>
		/// Matches the exact name only; Unity's Find also takes a path with '/' and walks the
		/// hierarchy along it.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.gameObjects)
				if (go.objectName == name && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
