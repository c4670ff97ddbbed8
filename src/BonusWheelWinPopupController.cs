/*
 * Runs the bonus wheel win popup: an open tween, then each visible result line counting up to its
 * value one after another, then the total, then a timed close. OpenWheelWinPopup plays the open
 * tween, whose finish handler WinPopupOpened waits a delay and starts the chain.
 * LabelAnimationEnded picks the next line and UpdateWheelLabel starts its count coroutine. When
 * the count ends, the coroutine sets a flag that Update turns into the next LabelAnimationEnded
 * call. After the last line, AnimateTotalWin runs, then DelayedWinPopupClose, then WinPopupClosed,
 * which runs the caller's callback. Callers fill results, linesVisibility, multiplierResult and
 * totalWin before opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusWheelWinPopupController : MonoBehaviour {
	/// <summary>
	/// lines, resultLines and the per-line arrays below share indices 0 to 2; linesInitialPositions
	/// and labelTweens are sized for three lines.
	/// </summary>
	public UIWidget[] lines;
	public UILabel[] resultLines;
	public UILabel totalWinLabel;
	[HideInInspector]
	public float wheelWinPopupLabelAnimationsDelaySeconds = 0;

	public UIPlayTween visibilityPlayTween;
	public UIPlayTween linesAnimationPlayTween;
	public UIPlayTween totalWinAnimationPlayTween;

	/// <summary>
	/// Tween group numbers choose which tweens on a UIPlayTween run: reset, open or close.
	/// </summary>
	public int resetTweenGroup = 10;
	public int openTweenGroup = 11;
	public int closeTweenGroup = 12;

	public int animateWheel2LineTweenGroup = 15;
	public int animateWheel3LineTweenGroup = 16;
	public int animateTotalWinLineTweenGroup = 17;

	[HideInInspector]
	public float wheelWinPopupCloseDelaySeconds = 2;

	private System.Action onCloseCallback;

	[HideInInspector]
	public float totalWin;

	private bool animating;
	private bool resultShown;

	/// <summary>
	/// A label coroutine sets this when its count finishes; Update clears it and advances to the
	/// next line, so the step runs from Update and not inside the coroutine.
	/// </summary>
	private bool currentLabelAnimationEnded;

	/// <summary>
	/// Shown and target values for each line, created on first use in UpdateWheelLabel and
	/// discarded in Reset.
	/// </summary>
	LabelAnimationParams[] wheelLabelAnimations = new LabelAnimationParams[3];
	// Each line's running count, kept so that a new result can stop it.
	Coroutine[] labelTweens = new Coroutine[3];
	/// <summary>
	/// Hidden lines are skipped in the count, and the visible ones are moved down into the lowest
	/// slots.
	/// </summary>
	[HideInInspector]
	public bool[] linesVisibility = new bool[]{true, true, true};
	[HideInInspector]
	public float[] results = new float[3];
	/// <summary>
	/// Lines flagged true show "X" before their number; by default this is only the third line.
	/// </summary>
	[HideInInspector]
	public bool[] multiplierResult = new bool[]{false, false, true};

	/// <summary>
	/// -1 means no line has started yet; each LabelAnimationEnded call moves this to the next
	/// index.
	/// </summary>
	private int animatedLabelIndex = -1;
	[HideInInspector]
	public bool animatingWheelWinPopup;
	private bool wheelWinPopupOpen;
	/// <summary>
	/// Slot positions are captured once, from the scene layout, before SetupLinesVisibility ever
	/// moves a line.
	/// </summary>
	private Vector3[] linesInitialPositions;

	/// <summary>
	/// When true, running label loops stop on their next frame and jump to their final value;
	/// closing sets it and Reset clears it.
	/// </summary>
	[HideInInspector]
	public bool wheelWinAnimationEnded = true;

	public bool isVisible
	{
		get
		{
			return wheelWinPopupOpen;
		}
	}

	void Start () {
		Reset();
	}

	void Update(){
		if (animating) {
			if (currentLabelAnimationEnded) {
				currentLabelAnimationEnded = false;
				LabelAnimationEnded();
			}
		}
	}

	/// <summary>
	/// Rewinds the line tweens, stops all coroutines (label counts as well as pending label and
	/// close delays), blanks every label, and drops the stored per-line values so every count
	/// restarts from 0.
	/// </summary>
	public void Reset(){
		// Reading positions only on the first call means later calls can't record positions that
		// SetupLinesVisibility has already moved.
		if(linesInitialPositions == null){
			linesInitialPositions = new Vector3[3];
			for(int i = 0; i < lines.Length; i++){
				linesInitialPositions[i] = lines[i].transform.localPosition;
			}
		}
		Utilities.ResetToBeginningTweeners(linesAnimationPlayTween, resetTweenGroup);
		animating = false;
		wheelWinAnimationEnded = false;

		currentLabelAnimationEnded = false;
		animatedLabelIndex = -1;
		StopAllCoroutines ();

		foreach (UILabel label in resultLines) {
			label.text = string.Empty;
		}
		totalWinLabel.text = string.Empty;

		wheelLabelAnimations = new LabelAnimationParams[3];
	}

	public void ToggleWheelPopup(){
		bool open = !isVisible;

		if(open){
			OpenWheelWinPopup();
		}else{
			CloseWheelWinPopup();
		}
	}

	public void CloseWheelWinPopup(){
		AnimateWheelWinPopup(false);
	}

	public void OpenWheelWinPopup(System.Action onCloseCallback = null){
		this.onCloseCallback = onCloseCallback;
		SetupLinesVisibility();
		AnimateWheelWinPopup(true);
	}

	private void SetupLinesVisibility(){
		int visibleIndex = linesVisibility.Length - 1;
		for(int i = linesVisibility.Length - 1; i >= 0; i--){
			if(linesVisibility[i]){
				lines[i].transform.localPosition = linesInitialPositions[visibleIndex];
				visibleIndex--;
			}
			lines[i].gameObject.SetActive(linesVisibility[i]);
		}
	}

	/// <summary>
	/// If a tween is running, a request in the direction already under way is logged and ignored,
	/// while the opposite request shuts off the running tween object and starts the new tween.
	/// </summary>
	private void AnimateWheelWinPopup(bool open){
		if(animatingWheelWinPopup){
			if(open == wheelWinPopupOpen){
				visibilityPlayTween.gameObject.SetActive(false);
			}else{
				Debug.Log ("the wheel win popup is already" + (open ? "opening" : "closing"));
				return;
			}
		}

		if(!open)
			wheelWinAnimationEnded = true;
		else
			SetupLinesVisibility();
		
		visibilityPlayTween.tweenGroup = open ? openTweenGroup : closeTweenGroup;
		animatingWheelWinPopup = true;
		// While the tween runs, wheelWinPopupOpen holds the state being left, so isVisible and
		// ToggleWheelPopup see the old state until WinPopupOpened or WinPopupClosed sets the new
		// one.
		wheelWinPopupOpen = !open;
		visibilityPlayTween.gameObject.SetActive(true);
		// The finish handler is named by string, so renaming WinPopupOpened or WinPopupClosed
		// silently stops it from being called.
		EventDelegate ed = new EventDelegate(this, (open ? "WinPopupOpened" : "WinPopupClosed"));
		// Replacing the list drops the handler of any earlier open or close, so only this
		// direction's handler runs.
		visibilityPlayTween.onFinished = new List<EventDelegate> (){ed};
		visibilityPlayTween.gameObject.SetActive(true);
		visibilityPlayTween.Play(true);
	}

	private void WinPopupClosed(){
		wheelWinPopupOpen = false;
		animatingWheelWinPopup = false;
		// The callback is cleared before it runs, so it runs only once and one that it passes to a new
		// open is kept for the next close.
		if (onCloseCallback != null) {
			System.Action callback = onCloseCallback;
			onCloseCallback = null;
			callback ();
		}
	}

	private void WinPopupOpened(){
		wheelWinPopupOpen = true;
		animatingWheelWinPopup = false;
		StartCoroutine(DelayedLabelsAnimations());
	}

	/// <summary>
	/// The popup is checked again after the wait, so a close that has already happened in the
	/// meantime is not started twice.
	/// </summary>
	private IEnumerator DelayedWinPopupClose(){
		yield return new WaitForSeconds(wheelWinPopupCloseDelaySeconds);
		if(wheelWinPopupOpen){
			CloseWheelWinPopup();
		}
	}

	private IEnumerator DelayedLabelsAnimations(){
		yield return new WaitForSeconds(wheelWinPopupLabelAnimationsDelaySeconds);
		StartLabelsAnimations();
	}

	private void StartLabelsAnimations(){
		if(animating)
			return;
		animating = true;
		animatedLabelIndex = -1;
		LabelAnimationEnded();
	}

	/// <summary>
	/// Starts or retargets a line's count. If the result changed, or an instant update hits a
	/// running count, the running count is stopped and the old target is shown; then the new target
	/// is shown at once or counted to. Count time is span times animationSpeed, capped at
	/// animationMaxTime (1 s): with a speed of 0.001, a span of 500 takes 0.5 s and a span of 5000
	/// takes 1 s.
	/// </summary>
	public void UpdateWheelLabel(int labelIndex, bool instant){
		LabelAnimationParams lparams = wheelLabelAnimations[labelIndex];
		if (lparams == null) {
			lparams = wheelLabelAnimations [labelIndex] = new LabelAnimationParams ();
			lparams.animationMaxTime = 1;
			lparams.shownValue = 0;
		}
		float labelResult = results [labelIndex];

		UILabel label = resultLines[labelIndex];
		// A shown value that differs from the target means a count has not yet reached that
		// target.
		bool animatingLabel = lparams.shownValue != lparams.targetValue;

		if (lparams.targetValue != labelResult || (animatingLabel && instant)) {
			if(animatingLabel){
				switch (labelIndex) {
				case 0:
					// These tweens are started from an IEnumerator, so each is stopped through the
					// coroutine kept when it started.
					StopCoroutine (labelTweens[0]);
					break;
				case 1:
					StopCoroutine (labelTweens[1]);
					break;
				case 2:
					StopCoroutine (labelTweens[2]);
					break;
				default:
					break;
				}
				// The stopped line is finished at its old target, so the new count starts from a
				// value that was actually displayed.
				string text = StringUtils.FormatNumberToString (lparams.targetValue, 0);
				if(multiplierResult[labelIndex])
					text = "X" + text;
				label.text = text;
				lparams.shownValue = lparams.targetValue;
			}
			lparams.targetValue = labelResult;
			animating = true;
			animatedLabelIndex = labelIndex;

			if(instant){
				string text = StringUtils.FormatNumberToString (lparams.targetValue, 0);
				if(multiplierResult[labelIndex])
					text = "X" + text;
				label.text = text;
				lparams.shownValue = lparams.targetValue;
				// The instant path advances at once, inside this same call.
				LabelAnimationEnded();
			}else{
				float span = Mathf.Abs (lparams.targetValue - lparams.shownValue);
				float animationSpeed = lparams.animationSpeed;

				switch (labelIndex) {
					case 1:
					if(linesVisibility[0]){
						linesAnimationPlayTween.tweenGroup = animateWheel2LineTweenGroup;
						linesAnimationPlayTween.onFinished = null;
						linesAnimationPlayTween.Play(true);
					}
						labelTweens[1] = StartCoroutine (TweenLabel2Value (lparams.shownValue, lparams.targetValue, Mathf.Min (span * animationSpeed, lparams.animationMaxTime), multiplierResult[labelIndex]));
						break;
					case 2:
					if(linesVisibility[1]){
						linesAnimationPlayTween.tweenGroup = animateWheel3LineTweenGroup;
						linesAnimationPlayTween.onFinished = null;
						linesAnimationPlayTween.Play(true);
					}
						labelTweens[2] = StartCoroutine (TweenLabel3Value (lparams.shownValue, lparams.targetValue, Mathf.Min (span * animationSpeed, lparams.animationMaxTime), multiplierResult[labelIndex]));
						break;
					case 0:
						labelTweens[0] = StartCoroutine (TweenLabel1Value (lparams.shownValue, lparams.targetValue, Mathf.Min (span * animationSpeed, lparams.animationMaxTime), multiplierResult[labelIndex]));
						break;
					default:
						break;
				}
			}
		} else if (!animatingLabel) {
			animatedLabelIndex = labelIndex;
			LabelAnimationEnded();
		}
	}

	/// <summary>
	/// Each frame t grows by deltaTime/duration, and the label shows start + t*span rounded. For 0
	/// to 100 over 0.5 s at 60 fps, t grows about 0.033 per frame, so the first frame shows 3. The
	/// loop breaks once t*span reaches span, then writes the exact final value and raises the end
	/// flag.
	/// </summary>
	public IEnumerator TweenLabel1Value(float numberToBeginWith, float numberToReach, float duration, bool isMultiplier){
		UILabel label = resultLines[0];
		LabelAnimationParams animationParams = wheelLabelAnimations [0];
		if (numberToReach != numberToBeginWith) {
			float spanToTween = numberToReach - numberToBeginWith;

			float t = 0.0f;
			float currentTweenedValue = 0.0f;
			while (t < 1.0f && !wheelWinAnimationEnded) {
				t += Time.deltaTime / duration;
				currentTweenedValue = t * spanToTween;
				// The check comes before the write, so no in-loop frame shows a value past the
				// target; the target itself is written after the loop.
				if ((currentTweenedValue >= spanToTween && numberToReach > numberToBeginWith) || (currentTweenedValue <= spanToTween && numberToReach < numberToBeginWith)) {
					currentTweenedValue = numberToReach;
					break;
				}
				int currentValue = (int)Mathf.Round (numberToBeginWith + currentTweenedValue);
				string text = StringUtils.FormatNumberToString (currentValue, 0);
				if(isMultiplier)
					text = "X" + text;
				label.text = text;
				animationParams.shownValue = currentValue;

				yield return null;
			}
		}
		string finalText = StringUtils.FormatNumberToString(numberToReach, 0);
		if(isMultiplier)
			finalText = "X" + finalText;
		label.text = finalText;
		animationParams.shownValue = numberToReach;
		currentLabelAnimationEnded = true;
	}

	/// <summary>
	/// Same count as TweenLabel1Value, applied to the second line.
	/// </summary>
	public IEnumerator TweenLabel2Value(float numberToBeginWith, float numberToReach, float duration, bool isMultiplier){
		UILabel label = resultLines[1];
		LabelAnimationParams animationParams = wheelLabelAnimations [1];
		if (numberToReach != numberToBeginWith) {
			float spanToTween = numberToReach - numberToBeginWith;

			float t = 0.0f;
			float currentTweenedValue = 0.0f;
			while (t < 1.0f && !wheelWinAnimationEnded) {
				t += Time.deltaTime / duration;
				currentTweenedValue = t * spanToTween;
				if ((currentTweenedValue >= spanToTween && numberToReach > numberToBeginWith) || (currentTweenedValue <= spanToTween && numberToReach < numberToBeginWith)) {
					currentTweenedValue = numberToReach;
					break;
				}
				int currentValue = (int)Mathf.Round (numberToBeginWith + currentTweenedValue);
				string text = StringUtils.FormatNumberToString (currentValue, 0);
				if(isMultiplier)
					text = "X" + text;
				label.text = text;
				animationParams.shownValue = currentValue;

				yield return null;
			}
		}
		string finalText = StringUtils.FormatNumberToString(numberToReach, 0);
		if(isMultiplier)
			finalText = "X" + finalText;
		label.text = finalText;
		animationParams.shownValue = numberToReach;
		currentLabelAnimationEnded = true;
	}

	/// <summary>
	/// Same count as TweenLabel1Value, applied to the third line.
	/// </summary>
	public IEnumerator TweenLabel3Value(float numberToBeginWith, float numberToReach, float duration, bool isMultiplier){
		UILabel label = resultLines[2];
		LabelAnimationParams animationParams = wheelLabelAnimations [2];
		if (numberToReach != numberToBeginWith) {
			float spanToTween = numberToReach - numberToBeginWith;

			float t = 0.0f;
			float currentTweenedValue = 0.0f;
			while (t < 1.0f && !wheelWinAnimationEnded) {
				t += Time.deltaTime / duration;
				currentTweenedValue = t * spanToTween;
				if ((currentTweenedValue >= spanToTween && numberToReach > numberToBeginWith) || (currentTweenedValue <= spanToTween && numberToReach < numberToBeginWith)) {
					currentTweenedValue = numberToReach;
					break;
				}
				int currentValue = (int)Mathf.Round (numberToBeginWith + currentTweenedValue);
				string text = StringUtils.FormatNumberToString (currentValue, 0);
				if(isMultiplier)
					text = "X" + text;
				label.text = text;
				animationParams.shownValue = currentValue;

				yield return null;
			}
		}
		string finalText = StringUtils.FormatNumberToString(numberToReach, 0);
		if(isMultiplier)
			finalText = "X" + finalText;
		label.text = finalText;
		animationParams.shownValue = numberToReach;
		currentLabelAnimationEnded = true;
	}

	/// <summary>
	/// The total is written at once, with no count; the tween's finish calls TotalWinAnimationEnded
	/// by name.
	/// </summary>
	private void AnimateTotalWin(){
		totalWinLabel.text = StringUtils.FormatNumberToString (totalWin, 0);
		totalWinAnimationPlayTween.tweenGroup = animateTotalWinLineTweenGroup;
		EventDelegate ed = new EventDelegate(this, "TotalWinAnimationEnded");
		totalWinAnimationPlayTween.onFinished = new List<EventDelegate> (){ed};
		totalWinAnimationPlayTween.Play(true);
	}
	
	void LabelAnimationEnded(){
		Debug.Log ("LabelAnimationEnded " + animatedLabelIndex);
		int nextIndex = animatedLabelIndex + 1;
		if (nextIndex < resultLines.Length) {
			animatedLabelIndex++;
			if(linesVisibility[nextIndex]){
				UpdateWheelLabel (nextIndex, false);
			}else{
				LabelAnimationEnded();
			}
		} else {
			AnimateTotalWin ();
		}
	}

	/// <summary>
	/// Clearing animating lets a later StartLabelsAnimations run again; the close follows after
	/// wheelWinPopupCloseDelaySeconds.
	/// </summary>
	void TotalWinAnimationEnded(){
		Debug.Log ("TotalWinAnimationEnded");
		StartCoroutine (DelayedWinPopupClose ());
		animating = false;
	}
}
