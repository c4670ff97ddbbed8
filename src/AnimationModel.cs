/*
 * Holds a named animation with a start callback and an optional end callback taking a bool.
 * isEqualTo compares names only, so two models with the same name match whatever callbacks they
 * carry.
 */
using System;

public class AnimationModel
{	
	public string                animationName;
	public Action                animationStartCB;
	public Action<bool>          animationEndCB;

	public AnimationModel(string animationName, Action animationStartCB, Action<bool> animationEndCB = null)
	{
		this.animationName       = animationName;
		this.animationStartCB    = animationStartCB;
		this.animationEndCB      = animationEndCB;
	}
		
	private void animationEnd()
	{
		IZSingleton<AnimationQueue>.Instance.NextAnimation();
	}

	public bool isEqualTo (AnimationModel popup)
	{
		return(popup.animationName.Equals(animationName));
	}
}
