/*
 * Holds the state machine shared by the wheel bonus games. StartBonusGame resets, stores the
 * results and callback, and calls NextAnimationAction, which subclasses override to walk
 * animationSequence by currentAnimationIndex. While the current step is SpinWheels, Update eases
 * each wheel by its stored delta, counts the timers down, and advances once every timer has run
 * out. The wheel container opens and closes through a tween: its open callback advances the
 * sequence, and its close callback fires animationEndCallback once. SetupUI, SetupSpin and the
 * popup opening are hooks that the subclasses fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlotBonusWheelsController : MonoBehaviour 
{
	/// <summary>
	/// -1 means no step is current; GetCurrentAnimation then returns None.
	/// </summary>
	protected int currentAnimationIndex = -1;
	public WheelUIController[] wheels;
	public UIPlayTween wheelsContainerPlayTween;
	
	public BonusWheelsData configuration;
	public UIButton fullScreenButton;
	public UIWidget touchPreventingWidget;
	public SlotEngineAudio audioEngine;
	
	protected Action animationEndCallback;
	protected bool wheelContainerOpen;
	protected bool animatingWheelContainer;
	
	public float totalWin;
	protected List<SlotWheelItem> wheelsResultsList;
	public SlotWheelItem[] wheelsResults = new SlotWheelItem[3];
	/// <summary>
	/// Seconds of spin left per wheel. 0 means the wheel does not spin.
	/// </summary>
	public float[] wheelsAnimationTimers = new float[3];
	
	/// <summary>
	/// Spin length per wheel index, in seconds.
	/// </summary>
	public float[] wheelsSpinAnimationDurations = new float[]{8.0f,7.0f,10.0f};
	/// <summary>
	/// The end sound plays once the time left drops to 1.1 seconds or less.
	/// </summary>
	protected float wheelSpinEndSoundDuration = 1.1f;
	protected bool[] wheelSpinEndSoundPlayed = new bool[3];

	public float[] wheelsMinimumFullRotations = new float[]{7.0f,6.0f,22.0f};
	/// <summary>
	/// x holds the start angle and y the total change, as set by SetupSpin.
	/// </summary>
	protected Vector2[] wheelsStartAndDeltaRotations = new Vector2[]{
		new Vector2(0.0f,0),
		new Vector2(0.0f,0),
		new Vector2(0.0f,0)
	};
	
	[HideInInspector]
	public long currentTotalBet = 1;
	[HideInInspector]
	public float tournamentConversionRate = 1.0f;
	public float openWinPopupDelay = 1.0f;

	protected bool[] wheelsActive = new bool[3];

	protected int openWheelsTweenGroup = 1;
	protected int closeWheelsTweenGroup = 2;

	protected BonusWheelAnimationAction[] animationSequence = new BonusWheelAnimationAction[]{
		BonusWheelAnimationAction.OpenContainer,
		BonusWheelAnimationAction.WaitForResults,
		BonusWheelAnimationAction.AnimateHeaderWheel1,
		BonusWheelAnimationAction.AnimateHeaderWheel2,
		BonusWheelAnimationAction.AnimateHeaderWheel3,
		BonusWheelAnimationAction.WaitForUserTap,
		BonusWheelAnimationAction.SpinWheels,
		BonusWheelAnimationAction.ShowResult
	};

	/// <summary>
	/// True as soon as a results list has been given, even an empty one.
	/// </summary>
	public bool resultIsSet {
		get {
			return wheelsResultsList != null;
		}
	}
	
	protected BonusWheelAnimationAction GetCurrentAnimation () 
	{
		if(currentAnimationIndex < 0) {
			return BonusWheelAnimationAction.None;
		}
		return animationSequence[currentAnimationIndex];
	}

	protected bool spinInProgress {
		get {
			return GetCurrentAnimation() == BonusWheelAnimationAction.SpinWheels;
		}
	}

	private void Start () 
	{
		Reset();
	}
	
	protected virtual void Update ()
	{
		// Blocks touches for as long as the container is open or tweening.
		touchPreventingWidget.gameObject.SetActive(wheelContainerOpen || animatingWheelContainer);
		BonusWheelAnimationAction currentAnimation = GetCurrentAnimation();
		if(currentAnimation == BonusWheelAnimationAction.SpinWheels)
		{
			bool wheelAnimationEnd = true;
			for(int wheelIndex = 0; wheelIndex < wheelsAnimationTimers.Length; wheelIndex++) {
				float animationTimer = wheelsAnimationTimers[wheelIndex];
				bool animationIsEnded = animationTimer <= 0;
				if(animationIsEnded == false) {
					float wheelSpinDuration = wheelsSpinAnimationDurations [wheelIndex];
					Vector2 startAndDeltaRotations = wheelsStartAndDeltaRotations [wheelIndex];
					// Elapsed time is the duration minus the time left, so the easing runs from 0
					// toward the duration.
					float wheelRotation = WheelSpinEasing (wheelSpinDuration - animationTimer, startAndDeltaRotations.x, startAndDeltaRotations.y, wheelSpinDuration);
					if (wheels.Length > wheelIndex) {
						wheels [wheelIndex].wheel.gameObject.transform.localEulerAngles = new Vector3 (0, 0, wheelRotation);
					}
					// wheelSpinEndSoundPlayed makes this fire once per wheel per game; Reset
					// clears it.
					if (animationTimer <= wheelSpinEndSoundDuration && wheelSpinEndSoundPlayed [wheelIndex] == false) {
						wheelSpinEndSoundPlayed [wheelIndex] = true;
						PlayBonusGameWheelSpinEndSound ();
					}
					wheelsAnimationTimers[wheelIndex] -= Time.deltaTime;
					if(wheelsAnimationTimers[wheelIndex] > 0) {
						wheelAnimationEnd = false;
					}
				}
			}
			// Advances only when no wheel has time left, so the slowest wheel decides when the
			// result is shown.
			if(wheelAnimationEnd) {
				NextAnimationAction();
			}
		}
	}

	protected virtual float PlayBonusGameWheelSpinEndSound()
	{
		return 0;
	}

	public void FullScreenButtonPressed()
	{
		// Taps advance the game only at WaitForUserTap; other taps are logged and ignored.
		if(GetCurrentAnimation() == BonusWheelAnimationAction.WaitForUserTap) {
			NextAnimationAction();
		} else {
			Debug.Log("uncaught button click (FullScreenButtonPressed)");
		}
	}

	public virtual void Reset () 
	{
		currentAnimationIndex = - 1;
		wheelsResultsList = null;
		Utilities.ResetToBeginningTweeners(wheelsContainerPlayTween,0);
		fullScreenButton.gameObject.SetActive(false);
		wheelsActive = new bool[3];
		foreach(WheelUIController wheel in wheels) {
			// Each wheel starts at rest on a random label, turned by minus that label's angle.
			int randomLabelIndex = UnityEngine.Random.Range(0,wheel.wheelLabelContainers.Length);
			float newWheelRotation = - wheel.wheelLabelContainers[randomLabelIndex].transform.localEulerAngles.z;
			wheel.wheel.gameObject.transform.localEulerAngles = new Vector3(0,0,newWheelRotation);
		}
		wheelSpinEndSoundPlayed = new bool[3];
	}

	protected virtual void NextAnimationAction () 
	{}

	#region win popup and label animation
	
	public void OpenWinPopup (bool delayed) 
	{
		// Stopping by name cancels an earlier delayed open, which is started by name for that.
		StopCoroutine("DelayedOpenWinPopup");
		if(delayed) {
			StartCoroutine("DelayedOpenWinPopup");
		} else {
			NotDelayedOpenWinPopup();
		}
	}
	protected System.Collections.IEnumerator DelayedOpenWinPopup()
	{
		yield return new WaitForSeconds(openWinPopupDelay);
		NotDelayedOpenWinPopup();
	}
	
	protected virtual void NotDelayedOpenWinPopup()
	{
		
	}
	
	#endregion
	
	public virtual void SetupUI () 
	{
		
	}
	
	public void SetResults (List<SlotWheelItem> resultsList) 
	{
		// Passing null clears the results, so the game waits at WaitForResults.
		wheelsResultsList = resultsList;
		if(resultsList != null) {
			SetupSpin();
			if(GetCurrentAnimation() == BonusWheelAnimationAction.WaitForResults) {
				NextAnimationAction();
			}
		}
	}
	
	public void setBonusWheelsData(BonusWheelsData newData) 
	{
		configuration = newData;
		// Labels are rewritten as soon as new data arrives.
		SetupUI();
	}

	protected virtual void SetupSpin () 
	{}
	
	
	/// <summary>
	/// Cubic ease-out: begin + change × (1 − (1 − t)^3), with t the fraction of duration. At half
	/// time (t = 0.5) the wheel has covered 87.5% of the change.
	/// </summary>
	public float WheelSpinEasing (float time, float begin, float change, float duration) 
	{
		float pow2_00 = (time/=duration)*time;
		float pow3_00 = pow2_00*time;
		return (begin+change*(pow3_00 + -3.0f * pow2_00 + 3.0f*time));
	}

	public void StartBonusGame (List<SlotWheelItem> results, Action animationEndCallback) {
		// Reset must come first because it clears the results list. NextAnimationAction then
		// starts from index -1, which opens the container.
		Reset();
		SetResults(results);
		this.animationEndCallback = animationEndCallback;
		NextAnimationAction();
	}

	public void ToggleWheelContainer () 
	{
		bool open = wheelContainerOpen == false;
		if(open) {
			OpenWheelContainer();
		} else {
			CloseWheelContainer();
		}
	}

	public void CloseWheelContainer()
	{
		// The container is never closed mid-spin.
		if(spinInProgress) {
			Debug.Log("cannot close while spinInProgress");
			return;
		}
		AnimateWheelContainer(false);
	}

	public void OpenWheelContainer () 
	{
		AnimateWheelContainer(true);
	}

	protected void AnimateWheelContainer (bool open) 
	{
		if(animatingWheelContainer) 
		{
			if(open == wheelContainerOpen){
				wheelsContainerPlayTween.gameObject.SetActive(false);
			} else {
				Debug.Log("the wheel container is already"+(open ? "opening":"closing"));
				return;
			}
		}

		wheelsContainerPlayTween.tweenGroup = open ? openWheelsTweenGroup : closeWheelsTweenGroup;
		animatingWheelContainer = true;
		// During the tween the flag holds the state being left, so a reversed request restarts the
		// tween and a repeated request is ignored.
		wheelContainerOpen = !open; 

		// The callbacks are found by method name, so renaming WheelContainerOpened or
		// WheelContainerClosed breaks the sequence.
		EventDelegate ev = new EventDelegate(this, (open ? "WheelContainerOpened" : "WheelContainerClosed")); 
		wheelsContainerPlayTween.onFinished = new List<EventDelegate> () { ev };
		wheelsContainerPlayTween.gameObject.SetActive(true);
		wheelsContainerPlayTween.Play(true);
	}

	protected void WheelContainerClosed()
	{
		wheelContainerOpen = false;
		animatingWheelContainer = false;
		if(animationEndCallback != null) {
			animationEndCallback();
			// Cleared after the call so the callback fires once per game.
			animationEndCallback = null;
		}
	}
	
	protected void WheelContainerOpened()
	{
		wheelContainerOpen = true;
		animatingWheelContainer = false;
		// Opening finishes the OpenContainer step and moves on to waiting for results.
		NextAnimationAction();
	}
}
