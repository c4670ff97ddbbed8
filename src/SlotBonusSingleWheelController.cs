/*
 * Runs a one-wheel bonus game on top of the shared wheel controller. Reset installs a five-step
 * sequence: open the container, wait for results, wait for a tap, spin, show the result. SetupUI
 * writes bet-scaled amounts onto the wheel labels, and SetupSpin picks the landing label and sums
 * the win. After the spin, the win popup tweens open and a coroutine counts its label up to
 * totalWin. Another coroutine then closes the popup after a delay, and the close callback calls
 * NextAnimationAction, which closes the wheel container. Flags such as animatingLabel and
 * wheelWinAnimationEnded are shared between these coroutines and tween callbacks so that no step
 * runs twice and no count-up outlives the popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlotBonusSingleWheelController : SlotBonusWheelsController
{
	public UIPlayTween winPopupPlayTween;
	public UILabel winLabel;
	/// <summary>
	/// These groups select which tweens on winPopupPlayTween run. The reset group puts them back to
	/// their start, and the open or close group is set on the play tween before each Play.
	/// </summary>
	public int resetWinPopupTweenGroup = 20;
	public int openWinPopupTweenGroup = 21;
	public int closeWinPopupTweenGroup = 22;
	public float wheelWinPopupLabelAnimationsDelaySeconds = 1.0f;
	public float wheelWinPopupCloseDelaySeconds = 1.0f;
	public UISprite spinSprite;
	
	/// <summary>
	/// True outside the result step. Entering ShowResult clears it and closing the popup sets it
	/// again, and TweenLabelValue stops counting as soon as it is true.
	/// </summary>
	private bool wheelWinAnimationEnded = true;
	private bool animatingWheelWinPopup;
	private bool wheelWinPopupOpen;
	/// <summary>
	/// Created lazily by UpdateWinPopupLabel and cleared by Reset, so each game's count-up starts
	/// from a shownValue of 0.
	/// </summary>
	private LabelAnimationParams winPopupLabelAnimationParams;
	/// <summary>
	/// Kept so that a new target or an instant request can stop the count-up that is running.
	/// </summary>
	private Coroutine winPopupLabelTween;
	private bool animatingLabel;

	protected override void Update()
	{                     
		base.Update ();
	}

	public override void Reset ()
	{
		base.Reset ();
		// The single wheel has no header wheels, so the base sequence is replaced by one without
		// the three header-wheel steps.
		animationSequence = new BonusWheelAnimationAction[]{
			BonusWheelAnimationAction.OpenContainer,
			BonusWheelAnimationAction.WaitForResults,
			BonusWheelAnimationAction.WaitForUserTap
			,BonusWheelAnimationAction.SpinWheels,
			BonusWheelAnimationAction.ShowResult
		};
		for(int i = 0; i < wheels.Length; i++) {
			wheelsActive[i] = true;
		}
		// A single entry is used because SetupUI labels only the first wheel; the spin makes five
		// full turns before landing on the chosen label.
		wheelsMinimumFullRotations = new float[]{5.0f};
		wheelWinAnimationEnded = true;
		animatingWheelWinPopup = false;
		wheelWinPopupOpen = false;
		animatingLabel = false;
		winPopupLabelAnimationParams = null;
		winLabel.text = string.Empty;
		// Puts the popup tweens back to their starting state so the next ShowResult opens it from
		// scratch.
		Utilities.ResetToBeginningTweeners(winPopupPlayTween, resetWinPopupTweenGroup);
		spinSprite.gameObject.SetActive(true);
	}

	#region extended virtual functions

	/// <summary>
	/// Ends the current step and starts the next. Steps that finish on their own (container and
	/// popup tweens, the spin in base Update, the tap) call back here to move the sequence forward.
	/// </summary>
	protected override void NextAnimationAction ()
	{
		// Hidden on every step change and shown again only when the next step is WaitForUserTap.
		fullScreenButton.gameObject.SetActive(false);
		// After ShowResult there is nothing left, so the container closes; its close callback then
		// fires animationEndCallback, and the index returns to -1 so GetCurrentAnimation reports
		// None.
		if(currentAnimationIndex + 1 >= animationSequence.Length) {
			BonusWheelAnimationAction current = GetCurrentAnimation();
			Debug.Log("BonusWheelAnimationAction ended: "+current);
			CloseWheelContainer();
			currentAnimationIndex = -1;
		} else {
			BonusWheelAnimationAction current = GetCurrentAnimation();
			Debug.Log("BonusWheelAnimationAction ended: "+current);
			currentAnimationIndex++;
			BonusWheelAnimationAction nextAction = GetCurrentAnimation();
			// When results arrived before the container opened, the wait is skipped by advancing
			// once more through a recursive call.
			if(nextAction == BonusWheelAnimationAction.WaitForResults && resultIsSet) {
				NextAnimationAction();
				return;
			}
			switch(nextAction){
			case BonusWheelAnimationAction.ShowResult:
				wheelWinAnimationEnded = false;
				// Passing true makes the popup open only after openWinPopupDelay seconds.
				OpenWinPopup(true);
				break;
			case BonusWheelAnimationAction.WaitForUserTap:
				fullScreenButton.gameObject.SetActive(true);
				break;
			case BonusWheelAnimationAction.OpenContainer:
				audioEngine.PlaySingleWheelBonusGameOpeningSound();
				OpenWheelContainer();
				break;
			case BonusWheelAnimationAction.SpinWheels:
				// The spin itself is driven by base Update while the current step is SpinWheels.
				spinSprite.gameObject.SetActive(false);
				break;
			// WaitForResults lands here when no results are set yet, so the sequence pauses.
			default:
				Debug.Log("not instant action: "+nextAction);
				break;
			}
		}
	}

	public override void SetupUI ()
	{
		// This stays Regular only when the configuration has no item list; otherwise the list's
		// type overwrites it.
		wheels[0].wheelType = WheelSubType.Regular;
		if (configuration.wheelItemsLists.Count > 1)
		{
			Debug.LogError ("Received multiple wheelitemslists in a single wheel bonus game");
		}
		// Only the first list is applied, since there is one wheel.
		for(int i = 0; i < Mathf.Min(1, configuration.wheelItemsLists.Count); i++) {
			SlotWheelItemList list = configuration.wheelItemsLists[i];
			WheelUIController wheelController = wheels[i];
			WheelSubType type = list.wheelItemsType;
			bool useMultipliedAmountDirectly = false;
			wheelController.wheelType = type;
			// A count mismatch is only logged; the loop still writes one label per item.
			if(list.wheelItems.Count != wheelController.wheelLabels.Length) {
				Debug.LogError("wrong items length for wheelItemsType: "+type);
			}
			for(int itemIndex = 0; wheelController != null && itemIndex < list.wheelItems.Count; itemIndex++) {
				// Amounts are scaled and rounded as SetupSpin pays them. For example, amount 2.6
				// with bet 50 and rate 1 shows 130.
				long amount = (long)Mathf.Round(Mathf.Abs(list.wheelItems[itemIndex].amount));
				if(useMultipliedAmountDirectly == false) {
					amount = (long)Mathf.Round(Mathf.Round(Mathf.Abs(list.wheelItems[itemIndex].amount * currentTotalBet)) * tournamentConversionRate);
				}
				// The scaled amount is written back into the configuration item.
				list.wheelItems[itemIndex].multipliedAmount = amount;
				string amountString = Utilities.FormatNumberMBK((ulong)Mathf.Round(Mathf.Abs(amount)),true,useMultipliedAmountDirectly ? 2 : 5,useMultipliedAmountDirectly,100000);
				wheelController.wheelLabels[itemIndex].text = amountString;
			}
		}
	}

	/// <summary>
	/// Matches each result to the wheel of the same type, computes totalWin, and prepares the
	/// timers and start/delta rotations that base Update eases through.
	/// </summary>
	protected override void SetupSpin() 
	{
		if(resultIsSet == false) {
			Debug.Log("no result is set, cannot spin");
		}
		// SetupUI runs first so the wheel types match the configuration before results are matched
		// against them.
		SetupUI();
		// The array has three slots like the base arrays; slots without a matching result stay
		// null, and those wheels do not animate.
		wheelsResults = new SlotWheelItem[3];
		foreach(SlotWheelItem item in wheelsResultsList)
		{
			WheelUIController wheel = null;
			for(int i = 0; i < wheels.Length; i++) {
				WheelUIController w = wheels[i];
				// The first wheel whose type matches takes the item at its own index. A later item
				// of the same type overwrites that slot.
				if(item.wheelType == w.wheelType) {
					wheel = w;
					wheelsResults[i] = item;
					break;
				}
			}
			if(wheel == null) {
				Debug.LogError("wheel not found for type: "+item.wheelType);
			}
		}
		totalWin = 0.0f;
		float multiplier = 0.0f;
		int wheelToShowWheelSpinEndSoundIndex = 0;
		float longestAnimationToStopDuration = 0.0f;
		for(int itemIndex = 0; itemIndex < wheelsResults.Length; itemIndex++)
		{
			SlotWheelItem item = wheelsResults[itemIndex];
			float amount = 0.0f;
			bool isMultiplier = false;
			if(item != null) {
				amount = item.amount;
				// Multiplier amounts are added unscaled. Other amounts are scaled by the bet and
				// then the rate, each step rounded; for example, 2.6 with bet 50 and rate 1 gives
				// 130.
				if(item.wheelType == WheelSubType.Multiplier) {
					multiplier += amount;
					isMultiplier = true;
				} else {
					amount = Mathf.Round(Mathf.Abs(item.amount * currentTotalBet));
					amount = Mathf.Round(Mathf.Abs(amount * tournamentConversionRate));
					totalWin += amount;
				}
				float animToStopDuration = wheelsSpinAnimationDurations[itemIndex];
				// Only the wheel with the longest spin duration keeps its click sound, so the
				// clicking lasts until the last wheel stops.
				if(longestAnimationToStopDuration < animToStopDuration) {
					wheelToShowWheelSpinEndSoundIndex = itemIndex;
					longestAnimationToStopDuration = animToStopDuration;
				}
			}
		}
		// With no multiplier result the win is left unchanged. For example, 130 with a multiplier
		// of 2 gives 260.
		if(multiplier == 0) {
			multiplier = 1;
		}
		totalWin = totalWin * multiplier;
		for(int i = 0; i < wheels.Length; i++) {
			wheels[i].soundEnabled = i == wheelToShowWheelSpinEndSoundIndex;
		}
		for(int itemIndex = 0; itemIndex < wheelsAnimationTimers.Length; itemIndex++) {
			if(wheelsResults[itemIndex] == null) {
				wheelsAnimationTimers[itemIndex] = 0;
				Debug.Log("wheel "+itemIndex+" wont animate");
			} else {
				SlotWheelItem item = wheelsResults[itemIndex];
				wheelsAnimationTimers [itemIndex] = wheelsSpinAnimationDurations [itemIndex];
				// order counts from 1, so order 1 targets label container 0.
				int wheelLabelIndex = item.order - 1;
				float wheelStartRotation = wheels [itemIndex].wheel.transform.localEulerAngles.z;
				// The wheel's end angle is minus the label container's angle, the same rule Reset
				// uses. For example, start 30, label 90 and 5 turns give a wanted -90 - 1800 =
				// -1890 and a delta of -1920.
				float wantedRotationFromStart = - wheels [itemIndex].wheelLabelContainers [wheelLabelIndex]	.transform.localEulerAngles.z;
				wantedRotationFromStart += - wheelsMinimumFullRotations [itemIndex] * 360;
				wheelsStartAndDeltaRotations [itemIndex] = new Vector2 (wheelStartRotation, wantedRotationFromStart - wheelStartRotation);
			}
		}
		// The index is reset so nothing advances from here; the sequence is moved on by its own
		// callers.
		currentAnimationIndex = -1;
	}

	protected override float PlayBonusGameWheelSpinEndSound() {
		return audioEngine.PlaySingleWheelBonusGameWheelSpinEnd();
	}

	protected override void NotDelayedOpenWinPopup ()
	{
		AnimateWheelWinPopup(true);
	}
	
	#endregion

	#region win popup and label animation
	
	/// <summary>
	/// While a tween runs, wheelWinPopupOpen holds the state being left. So a request in the
	/// opposite direction restarts the tween, and a repeat in the same direction is ignored.
	/// </summary>
	private void AnimateWheelWinPopup(bool open)
	{
		if(animatingWheelWinPopup) 
		{
			if(open == wheelWinPopupOpen){
				winPopupPlayTween.gameObject.SetActive(false);
			} else {
				Debug.Log("the wheel win popup is already"+(open ? "opening":"closing"));
				return;
			}
		}
		if(open == false) {
			// Closing ends the result step, which also stops any running count-up.
			wheelWinAnimationEnded = true;
		}
		winPopupPlayTween.tweenGroup = open ? openWinPopupTweenGroup : closeWinPopupTweenGroup;
		animatingWheelWinPopup = true;
		wheelWinPopupOpen = !open; 
		winPopupPlayTween.gameObject.SetActive(true);
		// The callbacks are looked up by method name, so renaming WinPopupOpened or WinPopupClosed
		// silently breaks the sequence.
		EventDelegate ev = new EventDelegate(this, (open ? "WinPopupOpened" : "WinPopupClosed")); 
		// Replacing the list keeps one callback per play, for the direction just requested.
		winPopupPlayTween.onFinished = new List<EventDelegate> () { ev };
		winPopupPlayTween.gameObject.SetActive(true);
		winPopupPlayTween.Play(true);
	}
	
	private void WinPopupClosed()
	{
		wheelWinPopupOpen = false;
		animatingWheelWinPopup = false;
		// After ShowResult this reaches the end of the sequence and closes the container.
		NextAnimationAction();
	}
	
	private void WinPopupOpened()
	{
		wheelWinPopupOpen = true;
		animatingWheelWinPopup = false;
		// The label count-up waits wheelWinPopupLabelAnimationsDelaySeconds after the popup is
		// fully open.
		StartCoroutine(DelayedLabelsAnimations());
	}
	
	private System.Collections.IEnumerator DelayedLabelsAnimations() 
	{
		yield return new WaitForSeconds(wheelWinPopupLabelAnimationsDelaySeconds);
		StartLabelsAnimations();
	}
	
	private void StartLabelsAnimations()
	{
		// Prevents a second count-up when the popup opens again before the first one has finished.
		if(animatingLabel) {
			return;
		}
		animatingLabel = true;
		UpdateWinPopupLabel(false,false);
	}
	
	/// <summary>
	/// Moves the label from shownValue toward totalWin, either at once or through TweenLabelValue.
	/// Each path ends in LabelAnimationEnded, which schedules the popup close.
	/// </summary>
	public void UpdateWinPopupLabel(bool instant,bool isMultiplier)
	{
		if(winPopupLabelAnimationParams == null) {
			winPopupLabelAnimationParams = new LabelAnimationParams();
			// Counting never takes longer than 2 seconds, however large the win.
			winPopupLabelAnimationParams.animationMaxTime = 2f;
			winPopupLabelAnimationParams.shownValue = 0;
		}
		float totalWinTarget = totalWin;
		
		LabelAnimationParams animationParams = winPopupLabelAnimationParams;
		UILabel winLabelLocal = winLabel;
		
		bool animatingCurrently = animationParams.shownValue != animationParams.targetValue;
		
		// Work is needed when the target has changed, or when an instant request interrupts a
		// running count-up.
		if(animationParams.targetValue != totalWinTarget || (animatingCurrently && instant))
		{
			// An interrupted count-up is snapped to its old target first, so the new tween starts
			// from a value that was actually shown.
			if(animatingCurrently) {
				// The tween is started from an IEnumerator, as at the call below, so it is stopped
				// through the coroutine kept when it started.
				StopCoroutine(winPopupLabelTween);
				string amount = StringUtils.FormatNumberToString(animationParams.targetValue,0);
				if(isMultiplier) {
					amount = "X" + amount;
				}
				winLabelLocal.text = amount;
				animationParams.shownValue = animationParams.targetValue;
			}
			animationParams.targetValue = totalWinTarget;
			animatingLabel = true;
			if(instant) {
				string amount = StringUtils.FormatNumberToString(animationParams.targetValue,0);
				if(isMultiplier) {
					amount = "X" + amount;
				}
				winLabelLocal.text = amount;
				animationParams.shownValue = animationParams.targetValue;
				LabelAnimationEnded();
			} else {
				// The duration grows with the gap up to the cap. With an animationSpeed of 0.001,
				// a gap of 900 gives 0.9 s and a gap of 5000 is capped at 2 s.
				float numberDifference = Mathf.Abs(animationParams.targetValue - animationParams.shownValue);
				float animationSpeed = animationParams.animationSpeed;
				winPopupLabelTween = StartCoroutine(
					TweenLabelValue(
						animationParams.shownValue, 
						animationParams.targetValue, 
						Mathf.Min(numberDifference * animationSpeed,animationParams.animationMaxTime),
						isMultiplier)
					);
			}
		} else if(!animatingCurrently) {
			LabelAnimationEnded();
		}
	}
	/// <summary>
	/// Counts the label from numberToBeginWith to numberToReach over duration seconds, one step per
	/// frame, then writes the exact final value.
	/// </summary>
	public System.Collections.IEnumerator TweenLabelValue(float numberToBeginWith , float numberToReach , float duration,bool isMultiplier)
	{
		UILabel label = winLabel;
		LabelAnimationParams animationParams = winPopupLabelAnimationParams;
		if(numberToReach != numberToBeginWith) {
			float spanToTween = numberToReach - numberToBeginWith;    
			float t = 0;      
			float valueToShow = 0;
			// The loop also quits when the popup starts closing, and the label then jumps to the
			// final value.
			while (t < 1 && wheelWinAnimationEnded == false)
			{         
				// t is the elapsed fraction of the duration. A zero duration makes t infinite on
				// the first frame, so the loop breaks straight away.
				t += Time.deltaTime/duration;        
				valueToShow = t * spanToTween;
				if((valueToShow >= spanToTween && numberToReach > numberToBeginWith) || (valueToShow <= spanToTween && numberToReach < numberToBeginWith)) {  
					valueToShow = numberToReach;
					break;
				} else {
					// For example, from 0 to 900 over 0.9 s with 0.1 s frames, the first frame
					// shows 100.
					int currentValue = (int)Mathf.Round(numberToBeginWith + valueToShow);
					string text = StringUtils.FormatNumberToString(currentValue,0);
					if(isMultiplier) {
						text = "X" + text;
					}
					label.text = text;
					animationParams.shownValue = currentValue;
					yield return null;
				}
			}
		}
		string lastText = StringUtils.FormatNumberToString(numberToReach,0);
		if(isMultiplier) {
			lastText = "X" + lastText;
		}
		label.text = lastText;
		animationParams.shownValue = numberToReach;
		LabelAnimationEnded();
	}
	/// <summary>
	/// Clearing animatingLabel means the close is scheduled once per count-up, even if this method
	/// is reached twice.
	/// </summary>
	private void LabelAnimationEnded()
	{
		if(animatingLabel) {
			animatingLabel = false;
			StartCoroutine(DelayedCloseWinPopup());
		}
	}
	private System.Collections.IEnumerator DelayedCloseWinPopup() 
	{
		yield return new WaitForSeconds(wheelWinPopupCloseDelaySeconds);
		// Passing false marks the result step as ended before the close tween plays.
		AnimateWheelWinPopup(false);
	}
	
	#endregion
	
}
