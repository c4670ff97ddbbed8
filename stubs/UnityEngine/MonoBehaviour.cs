// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines; the lifecycle messages are sent by Player.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartRoutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = new object[method.GetParameters().Length];
			if (args.Length == 1)
			{
				Type type = method.GetParameters()[0].ParameterType;
				args[0] = value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
			}
			return Player.StartRoutine(this, (IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Player.coroutines.ToArray())
				if (c.owner == this && c.methodName == methodName)
					Player.StopRoutine(c);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Player.coroutines.ToArray())
				if (c.owner == this && c.routine == routine)
					Player.StopRoutine(c);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if ((object)routine != null && routine.owner == this)
				Player.StopRoutine(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Player.coroutines.ToArray())
				if (c.owner == this)
					Player.StopRoutine(c);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
