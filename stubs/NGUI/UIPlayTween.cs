// Stand-in for NGUI's UIPlayTween: plays the tweens of one group under tweenTarget and runs onFinished once all are done.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private GameObject target;
	[NonSerialized] private readonly List<UITweener> playing = new List<UITweener>();

	// Unset, the target is the play-tween's own object, as in NGUI.
	public GameObject tweenTarget
	{
		get { return target != null ? target : gameObject; }
		set { target = value; }
	}

	public void Play(bool forward)
	{
		foreach (UITweener tween in playing)
			tween.finished -= TweenFinished;
		playing.Clear();
		UITweener[] tweens = includeChildren ? tweenTarget.GetComponentsInChildren<UITweener>() : tweenTarget.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
		{
			if (tween.tweenGroup != tweenGroup)
				continue;
			playing.Add(tween);
			tween.finished += TweenFinished;
			tween.Play(forward);
			if (resetOnPlay)
				tween.ResetToBeginning();
		}
	}

	private void TweenFinished(UITweener tween)
	{
		if (playing.Remove(tween) && playing.Count == 0)
			EventDelegate.Execute(onFinished);
	}
}
