using System;
using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance finds the one in the scene or makes it: from the prefab that
/// [Prefab] names (the class name when it names none) when Resources holds one, else on a new object.
/// Init is called once when it is made; the manager is kept across scene loads.
/// </summary>
public abstract class IZSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	protected bool IsPersistent = true;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance == null) {
					PrefabAttribute prefab = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
					GameObject prefabObject = prefab == null ? null : Resources.Load<GameObject>(prefab.Name == string.Empty ? typeof(T).Name : prefab.Name);
					if (prefabObject != null) {
						instance = ((GameObject)Instantiate(prefabObject)).GetComponent<T>();
					} else {
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				IZSingleton<T> singleton = instance as IZSingleton<T>;
				singleton.Init();
				if (singleton.IsPersistent) {
					DontDestroyOnLoad(instance.gameObject);
				}
			}
			return instance;
		}
	}

	public virtual void Init()
	{
	}
}
