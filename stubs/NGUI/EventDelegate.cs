// Stand-in for NGUI's EventDelegate: a callback to a parameterless method named on a MonoBehaviour, found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	private readonly MonoBehaviour target;
	private readonly string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	internal bool SameAs(EventDelegate other)
	{
		return ReferenceEquals(target, other.target) && methodName == other.methodName;
	}

	/// <summary>
	/// NGUI's Execute skips null entries and removes one-shot delegates after they run; this stub
	/// does neither.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
			d.Call();
	}

	private void Call()
	{
		if (target == null)
			return;
		MethodInfo method = Player.FindMethod(target.GetType(), methodName, 0);
		if (method != null)
		{
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return;
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
	}
}
