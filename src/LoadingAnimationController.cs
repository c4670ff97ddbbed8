/*
 * Runs a loading indicator made of a container that fades in or out with an alpha tween and a
 * looping animation that plays UIPlayTween tween groups in turn. When a fade ends,
 * ContainerTweenFinishedAnimating infers visibility from the tween target and starts or stops the
 * loop. The loop only advances when AnimationStepFinished is called, so StopAnimation sets a flag
 * that takes effect at the end of the current step, while ForceStopAnimation resets the state
 * immediately.
 */
using UnityEngine;

public class LoadingAnimationController : MonoBehaviour 
{
	public UIPlayTween playTween;
	[HideInInspector]
	public bool isAnimationActive = false;
	[HideInInspector]
	public int totalAnimationSteps = 2;
	[HideInInspector]
	public int currentAnimationStep = 0;

	private bool animationShouldEnd = false;

	private bool isContainerVisible = false;
	private bool isContainerAnimating = false;
	public TweenAlpha containerTweenAlpha;

	public bool visibleByDefault = false;
	private bool forcedStop = false;

    void Awake()
    {
        // Registered in Awake so that tween completions and the unanimated path, which calls the
        // handler directly, share one path.
        containerTweenAlpha.AddOnFinished(new EventDelegate(this, "ContainerTweenFinishedAnimating"));
                
        Utilities.ResetToBeginningTweeners (playTween, 0);
    }

    // Use this for initialization
    void Start () 
    {
        if(visibleByDefault) {
            ShowLoadingContainer(false);
        } else { 
            HideLoadingContainer(false);
        }
    }

    //Loading Widget

    public void ShowLoadingContainer(bool animated = true)
    {
        Debug.Log ("ShowLoadingContainer ");
        AnimateShowLoadingContainer (true, animated);
    }
    
    public void HideLoadingContainer(bool animated = true)
    {
        AnimateShowLoadingContainer(false, animated);
    }
    
    public void ToggleShowLoadingContainer(bool animated = true)
    {
        if(isContainerAnimating) return;
        
		AnimateShowLoadingContainer(!isContainerVisible, animated);        
    }
    
	public void AnimateShowLoadingContainer(bool show, bool animated = true)
    {
        // While fading, a request that differs from the last settled visibility is dropped, and
        // one that matches it reverses the fade; e.g. mid fade-in from hidden, Show is ignored but
        // Hide fades back toward 0.
        if(isContainerAnimating && isContainerVisible != show) return;    

        if(!animated) { 
            // With no animation, from and to are equal, so the reset applies the final alpha at
            // once before the finish handler runs.
            containerTweenAlpha.@from = show? 1 : 0;
            containerTweenAlpha.to = containerTweenAlpha.@from;
            containerTweenAlpha.ResetToBeginning();
            
            ContainerTweenFinishedAnimating();
            return;
        }
        
        isContainerAnimating = true;

        // Starting from the current alpha makes a reversed fade continue smoothly.
        containerTweenAlpha.SetStartToCurrentValue();
        containerTweenAlpha.to = show? 1 : 0;
        containerTweenAlpha.ResetToBeginning();
        containerTweenAlpha.Play(true);
    }

    public void ContainerTweenFinishedAnimating()
    {
        // Visibility is inferred from the tween target: any target above 0 counts as visible.
        isContainerVisible = containerTweenAlpha.to > 0? true : false;  
        Debug.Log ("ContainerTweenFinishedAnimating: " + isContainerVisible);
        isContainerAnimating = false;
        
        if(!isContainerVisible) {
            StopAnimation();
        } else {
            StartAnimation();
        }
    }

	public void StartAnimation()
	{
        if(isAnimationActive) { 
            Debug.LogWarning("LoadingAnimation:[StartAnimation] the animation is already running");
            return;
        }   
        
        Debug.Log ("StartAnimation");
        isAnimationActive = true;

        Utilities.ResetToBeginningTweeners (playTween, 0);
        
		// Steps count from 1 and double as the tween group number; 0 means idle.
		currentAnimationStep = 1;
		PlayCurrentAnimationStep ();
	}

	public void StopAnimation()
	{
        if(!isAnimationActive) return;
        
        Debug.Log ("StopAnimation");
		// Only a flag; the loop ends when the current step reports that it has finished.
		animationShouldEnd = true;
	}

	public void ForceStopAnimation() 
	{
		// forcedStop is never reset in this class, so a forced stop takes effect only once per
		// instance.
		if (forcedStop)
			return;
		forcedStop = true;
		AnimationFinished ();
		Debug.Log ("LoadingAnimationController: forcing stop animation");
	}
	
	public void AnimationStepFinished()
	{
        // With totalAnimationSteps of 2, the step goes 1, 2, then 3, which wraps to 1, giving
        // groups 1, 2, 1, 2 and so on.
        currentAnimationStep ++;
		
        // Checked after the increment; finishing resets the step to 0 and clears the stop flag.
        if(animationShouldEnd || !isAnimationActive) {
            AnimationFinished();
            return;
        }

		if(currentAnimationStep > totalAnimationSteps )
		{
			currentAnimationStep = 1;
		}

		PlayCurrentAnimationStep ();
	}

	private void PlayCurrentAnimationStep()
	{
		playTween.tweenGroup = currentAnimationStep;
		playTween.Play(true);
	}

	public void AnimationFinished()
	{
		isAnimationActive = false;
		currentAnimationStep = 0;
		animationShouldEnd = false;
	}
}
