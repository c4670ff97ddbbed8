/*
 * Plays animation models one at a time, in the order they were added unless one is forced to the
 * front. AddAnimation starts playback when nothing is playing. StartAnimations moves the head of
 * the queue into currentAnimation and fires its start callback. The caller must call NextAnimation
 * when an animation finishes, which fires its end callback and then starts the next entry. Loading
 * a level drops the current animation and empties the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Prefab]
public class AnimationQueue : IZSingleton<AnimationQueue>
{
	[HideInInspector]
	public AnimationModel currentAnimation;
	List<AnimationModel> queue;
	
	public override void Init()
	{
		queue = new List<AnimationModel>();
	}

	public void StartAnimations()
	{
		if(queue.Count > 0)
		{
			currentAnimation = queue[0];
			// Removal goes by name and takes the first match, which is index 0 here because the
			// head was just read.
			RemoveAnimation(currentAnimation);
			
			currentAnimation.animationStartCB();
		}
		else
		{
			Debug.Log("animation stack is clear");
		}
	}

	public void NextAnimation()
	{
		if(currentAnimation != null)
		{
			if(currentAnimation.animationEndCB != null)
			{
				// check if queue is empty
				bool queueEmpty = (queue.Count == 0);
				currentAnimation.animationEndCB(queueEmpty);
			}
		}

		currentAnimation = null;
		StartAnimations();
	}

	public void AddAnimation(AnimationModel animation, bool forceAsFirst = false)
	{
		if(forceAsFirst)
			queue.Insert(0, animation);
		else
			queue.Add(animation);
		
		if(currentAnimation == null)
		{
			StartAnimations();
		}
	}

	public void RemoveAnimation(string animationName)
	{
		int animationIndex = -1;
		for(int i = 0; i < queue.Count; i++)
		{
			AnimationModel model = queue[i];
			
			if(model.animationName.Equals(animationName))
			{
				animationIndex = i;
				break;
			}
		}

		if(animationIndex != -1)
		{
			queue.RemoveAt(animationIndex);
		}
		else
		{
			Debug.Log("Animation not found: " + animationName);
		}
	}

	public void RemoveAnimation(AnimationModel animation)
	{
		RemoveAnimation(animation.animationName);
	}

	public void clearQueue()
	{
		queue.Clear();
	}

	void OnLevelWasLoaded(int level)
	{
		Debug.Log("[AnimationQueue] Cleaning state/queue OnLevelWasLoaded");
		currentAnimation = null;
		clearQueue();
	}
}
