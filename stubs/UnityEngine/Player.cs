// Stand-in for the Unity player: the settings and the frame loop (lifecycle messages, coroutines, scenes) a program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		public static string DataFolder = Path.Combine(Path.GetTempPath(), "player-data");
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static float FrameTime = 1 / 30f;
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();

		private static int? randomSeed;

		public static int? RandomSeed
		{
			get { return randomSeed; }
			set
			{
				randomSeed = value;
				Random.generator = value.HasValue ? new System.Random(value.Value) : new System.Random();
			}
		}

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<(int index, string name, Action setup)> scenes = new List<(int, string, Action)>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static (int index, Action setup, AsyncOperation op)? pendingLoad;
		private static bool loading;
		internal static double scaledTime, unscaledTime;
		internal static int frameCount, pendingRequests;

		public static void RegisterScene(int index, string name, Action setup)
		{
			scenes.Add((index, name, setup));
		}

		public static GameObject NewAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		public static void Frame()
		{
			if (pendingLoad.HasValue)
			{
				var load = pendingLoad.Value;
				pendingLoad = null;
				Load(load.index, load.setup, load.op);
			}
			frameCount++;
			scaledTime += Time.deltaTime;
			unscaledTime += FrameTime;
			RunStarts();
			// FixedUpdate is never sent here; Unity calls it on a fixed time step, zero or more
			// times before Update.
			Broadcast("Update");
			Resume(false);
			Broadcast("LateUpdate");
			// Sent once a frame here; Unity calls OnGUI several times a frame, once for each GUI
			// event such as layout and repaint.
			Broadcast("OnGUI");
			Resume(true);
			// Destroy takes effect only here, after OnGUI and end-of-frame coroutines; Unity
			// destroys before rendering, so there an object destroyed in Update gets neither that
			// frame, while here it gets both.
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		public static void RunFor(float seconds)
		{
			double end = unscaledTime + seconds - 1e-6;
			while (unscaledTime < end)
				Frame();
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			double end = unscaledTime + maxSeconds;
			while (!done())
			{
				if (unscaledTime >= end)
					return false;
				Frame();
				if (pendingRequests > 0)
					Thread.Sleep(5);
			}
			return true;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && mb.gameObject.activeInHierarchy)
					Send(mb, "OnApplicationPause", paused);
		}

		public static List<T> ActiveComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject go in gameObjects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t)
							found.Add(t);
			return found;
		}

		public static void Reset()
		{
			// No OnApplicationQuit is sent, which Unity sends on quit before OnDisable.
			foreach (GameObject go in gameObjects.ToArray()) // as a quit: OnDisable and OnDestroy
				if ((object)go.transform.parent == null)
					DestroyNow(go);
			foreach (GameObject go in gameObjects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			foreach (Coroutine c in coroutines)
				c.done = true;
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			scenes.Clear();
			Resources.Clear();
			PlayerPrefs.Unload();
			Caching.Forget();
			pendingLoad = null;
			loading = false;
			scaledTime = unscaledTime = 0;
			frameCount = 0;
			Time.timeScale = 1f;
			RandomSeed = randomSeed;
		}

		internal static void RequestLoad(int index, string name, AsyncOperation op)
		{
			foreach (var scene in scenes)
				if (name == null ? scene.index == index : scene.name == name)
				{
					pendingLoad = (scene.index, scene.setup, op);
					return;
				}
			Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded: it is not registered");
		}

		private static void Load(int index, Action setup, AsyncOperation op)
		{
			foreach (GameObject go in gameObjects.ToArray())
				if ((object)go.transform.parent == null && !go.isAsset && !go.persistent)
					DestroyNow(go);
			loading = true;
			try
			{
				setup();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
			loading = false;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				Wake(mb);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && mb.gameObject.activeInHierarchy)
					Send(mb, "OnLevelWasLoaded", index);
			if (op != null)
				op.isDone = true;
		}

		public static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			if (methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == parameterCount)
						found = m;
			methods[(type, name, parameterCount)] = found;
			return found;
		}

		private static object Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy)
					Send(mb, message);
		}

		private static void RunStarts()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
					if (!mb.started && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
					{
						any = true;
						mb.started = true;
						if (Send(mb, "Start") is IEnumerator routine)
							StartRoutine(mb, routine, null);
					}
			}
		}

		internal static Component AddComponent(GameObject go, Type type, List<Type> wiring)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			go.Attach(c);
			// Scene wiring: only what a scene or a prefab holds, i.e. components added while a scene's setup
			// runs or to an asset; a component added by the game at run time gets none, as in Unity.
			Transform root = go.transform;
			while (root.parent != null)
				root = root.parent;
			if (loading || wiring.Count > 0 || root.gameObject.isAsset)
			{
				wiring.Add(type);
				for (Type t = type; t.Assembly != typeof(Player).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						Wire(c, f, wiring);
				wiring.RemoveAt(wiring.Count - 1);
			}
			if (c is MonoBehaviour mb)
				Wake(mb);
			return c;
		}

		private static void Wire(Component c, FieldInfo f, List<Type> wiring)
		{
			Type type = f.FieldType;
			bool isGameObject = type == typeof(GameObject);
			if (!Cloner.IsSerialized(f) || f.GetValue(c) != null)
				return;
			if (type.IsArray)
			{
				f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0)); // the serializer's empty array
				return;
			}
			if (!isGameObject && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || wiring.Contains(type)))
				return;
			// Unity leaves an unassigned reference null; here each null serialized GameObject or
			// Component field gets a new child object named after the field, carrying that
			// component.
			GameObject child = new GameObject(f.Name);
			child.transform.parent = c.transform;
			f.SetValue(c, isGameObject ? child : type == typeof(Transform) ? child.transform : AddComponent(child, type, wiring));
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (loading || mb.destroyed || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableSent && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableSent = true;
				Send(mb, "OnEnable");
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableSent)
				return;
			mb.onEnableSent = false;
			Send(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.awoken || !mb.gameObject.activeInHierarchy)
				return;
			if (mb.enabled)
				Wake(mb);
			else
				Disable(mb);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool active = go.activeInHierarchy;
			if (active == wasActive)
				return;
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree, true);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb)
					{
						if (active)
							Wake(mb);
						else
						{
							Disable(mb);
							StopRoutines(mb);
						}
					}
		}

		private static void Collect(GameObject go, List<GameObject> tree, bool activeOnly)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				if (!activeOnly || child.gameObject.activeSelf)
					Collect(child.gameObject, tree, activeOnly);
		}

		internal static void DestroyLater(Object obj)
		{
			if (obj && !pendingDestroy.Contains(obj))
				pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'");
				return;
			}
			List<Component> parts = new List<Component>();
			List<GameObject> tree = new List<GameObject>();
			if (obj is GameObject go)
			{
				Collect(go, tree, false);
				foreach (GameObject g in tree)
					parts.AddRange(g.components);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component c)
				parts.Add(c);
			foreach (Component c in parts)
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					StopRoutines(mb);
				}
			foreach (Component c in parts)
				if (c is MonoBehaviour mb && mb.awoken)
					Send(mb, "OnDestroy");
			foreach (Component c in parts)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			foreach (GameObject g in tree)
				g.destroyed = true;
			obj.destroyed = true;
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutine(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		private static void StopRoutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, mb))
					StopRoutine(c);
		}

		private static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more)
			{
				StopRoutine(c);
				return;
			}
			c.waitingFor = c.routine.Current;
			c.yieldFrame = frameCount;
			if (c.waitingFor is WaitForSeconds wait)
				c.resumeTime = scaledTime + wait.seconds;
		}

		private static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.waitingFor is WaitForEndOfFrame != endOfFrame || !endOfFrame && c.yieldFrame >= frameCount)
					continue;
				bool ready = c.waitingFor switch
				{
					WaitForSeconds _ => scaledTime + 1e-6 >= c.resumeTime,
					WWW www => www.isDone,
					AsyncOperation op => op.isDone,
					Coroutine other => other.done,
					_ => true
				};
				if (ready)
					Step(c);
			}
		}
	}
}
