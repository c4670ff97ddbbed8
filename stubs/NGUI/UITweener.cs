// Stand-in for NGUI's UITweener: a tween driven by unscaled engine time; a Once tween disables itself and runs onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
	/// <summary>
	/// NGUI also has PingPong; this stub has only Once and Loop.
	/// </summary>
	public enum Style
	{
		Once,
		Loop,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public bool steeperCurves;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized] internal Action<UITweener> finished;
	private float factor;
	private float direction = 1f;

	private void Update()
	{
		// NGUI's delay and easing settings are absent, so the factor moves linearly from the first
		// frame.
		factor += direction * (duration > 0f ? Time.unscaledDeltaTime / duration : 1f);
		if (style == Style.Loop)
		{
			factor -= (float)Math.Floor(factor);
			OnUpdate(factor);
			return;
		}
		bool done = direction > 0f ? factor >= 1f : factor <= 0f;
		factor = Math.Clamp(factor, 0f, 1f);
		OnUpdate(factor);
		if (!done)
			return;
		enabled = false;
		Action<UITweener> notify = finished;
		finished = null;
		if (notify != null)
			notify(this);
		EventDelegate.Execute(onFinished);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		factor = direction < 0f ? 1f : 0f;
		OnUpdate(factor);
	}

	public void SetOnFinished(EventDelegate del)
	{
		onFinished.Clear();
		onFinished.Add(del);
	}

	public void AddOnFinished(EventDelegate del)
	{
		foreach (EventDelegate d in onFinished)
			if (d.SameAs(del))
				return;
		onFinished.Add(del);
	}

	public virtual void SetStartToCurrentValue()
	{
	}

	protected virtual void OnUpdate(float factor)
	{
	}
}
