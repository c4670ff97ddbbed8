// Stand-in for Unity's UnityEngine.Resources and AssetBundle: assets answered from Player.Resources, keyed by path.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Player.Resources.TryGetValue(path, out Object found) ? found : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return As(Load(path), typeof(T)) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Player.Resources.Where(p => p.Key == path || p.Key.StartsWith(path + "/")).OrderBy(p => p.Key, StringComparer.Ordinal)
				.Select(p => As(p.Value, typeof(T)) as T).Where(o => o != null).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the operation is done at once, unlike Unity, which frees
			// unreferenced assets over time.
			return new AsyncOperation { isDone = true };
		}

		private static Object As(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
				return asset;
			return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
	}

	public sealed class AssetBundle : Object
	{
		internal AssetBundle()
		{
		}

		public Object LoadAsset(string name)
		{
			return Resources.Load(name);
		}
	}
}
