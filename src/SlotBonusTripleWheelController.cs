/*
 * Runs the three-wheel bonus game with a small, a big and a multiplier wheel. Each wheel has a
 * header wheel that animates before the spin to show whether that wheel takes part. SetupSpin
 * records, per wheel, whether it received a result. The header steps pass those flags to Animate
 * with NextAnimationAction as the callback, so each header finishes before the next starts. The
 * per-wheel amounts, multiplier flags, line visibility and total are copied into the win popup,
 * which calls NextAnimationAction when done so that the container closes.
 */
using UnityEngine;

public class SlotBonusTripleWheelController : SlotBonusWheelsController
{
	public HeaderWheelController[] headerWheels;
	/// <summary>
	/// Index i is true when wheel i received a result. These flags drive the header wheels and the
	/// explanation sound.
	/// </summary>
	public bool[] headerWheelsResults = new bool[3];
	public BonusWheelWinPopupController winPopup;
	protected override void Update ()
	{
		// wheels and headerWheels share indices, so headerWheels needs at least as many entries as
		// wheels.
		for(int i = 0; i < wheels.Length; i++) {
			if(headerWheels[i].isAnimating) {
				// While a header animates, its wheel is lit according to the header's win state;
				// afterwards the last value is kept.
				wheelsActive[i] = headerWheels[i].showingStateWin;
			}
			wheels[i].activeWheel = wheelsActive[i];
		}
		
		base.Update ();
	}

	public override void Reset ()
	{
		base.Reset ();
		foreach(HeaderWheelController wheel in headerWheels){
			// Each header is given the same audio engine as this controller.
			wheel.Reset();
			wheel.audioEngine = audioEngine;
		}
		winPopup.Reset();
		animationSequence = new BonusWheelAnimationAction[]{
			BonusWheelAnimationAction.OpenContainer,
			BonusWheelAnimationAction.WaitForResults,
			BonusWheelAnimationAction.AnimateHeaderWheel1,
			BonusWheelAnimationAction.AnimateHeaderWheel2,
			BonusWheelAnimationAction.AnimateHeaderWheel3,
			BonusWheelAnimationAction.WaitForUserTap,
			BonusWheelAnimationAction.SpinWheels,
			BonusWheelAnimationAction.ShowResult
		};
	}

	#region extended virtual functions
	
	protected override void NextAnimationAction ()
	{
		fullScreenButton.gameObject.SetActive(false);
		// After the last step the container closes, and its close callback fires
		// animationEndCallback.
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
			// When results already exist, the wait is skipped by advancing once more.
			if(nextAction == BonusWheelAnimationAction.WaitForResults && resultIsSet) {
				NextAnimationAction();
				return;
			}
			switch(nextAction){
			case BonusWheelAnimationAction.AnimateHeaderWheel1:
				// The header wheel calls NextAnimationAction when it finishes, which starts the
				// next header.
				headerWheels[0].Animate(headerWheelsResults[0],NextAnimationAction);
				break;
			case BonusWheelAnimationAction.AnimateHeaderWheel2:
				headerWheels[1].Animate(headerWheelsResults[1],NextAnimationAction);
				break;
			case BonusWheelAnimationAction.AnimateHeaderWheel3:
				headerWheels[2].Animate(headerWheelsResults[2],NextAnimationAction);
				break;
			case BonusWheelAnimationAction.ShowResult:
				OpenWinPopup(true);
				break;
			case BonusWheelAnimationAction.WaitForUserTap:
				// The explanation sound is chosen from which wheels have results.
				audioEngine.PlayTripleWheelsExplanationSound(headerWheelsResults);
				fullScreenButton.gameObject.SetActive(true);
				break;
			case BonusWheelAnimationAction.OpenContainer:
				audioEngine.PlayTripleWheelsOpeningSound();
				OpenWheelContainer();
				break;
			default:
				Debug.Log("not instant action: "+nextAction);
				break;
			}
		}
	}
	
	protected override void NotDelayedOpenWinPopup ()
	{
		audioEngine.PlayTripleWheelsWinPopupSound();
		// The popup calls NextAnimationAction when it is done, which reaches the end of the
		// sequence.
		winPopup.OpenWheelWinPopup(NextAnimationAction);
	}
	#endregion

	public override void SetupUI ()
	{
		// Fixed layout: index 0 is small, 1 is big and 2 is multiplier. SetupSpin matches results
		// by these types, and the header indices follow the same order.
		wheels[0].wheelType = WheelSubType.Small;
		wheels[1].wheelType = WheelSubType.Big;
		wheels[2].wheelType = WheelSubType.Multiplier;
		headerWheels[0].headerWheelIndex = 0;
		headerWheels[1].headerWheelIndex = 1;
		headerWheels[2].headerWheelIndex = 2;
		for(int i = 0; i < configuration.wheelItemsLists.Count; i++) {
			SlotWheelItemList list = configuration.wheelItemsLists[i];
			WheelUIController wheelController = null;
			WheelSubType type = list.wheelItemsType;
			bool useMultipliedAmountDirectly = false;
			// Lists are placed by type, not by their order in the configuration.
			switch(type){
			case WheelSubType.Multiplier:
				wheelController = wheels[2];
				// Multiplier labels show the raw amount rounded, without bet or rate scaling.
				useMultipliedAmountDirectly = true;
				break;
			case WheelSubType.Big:
				wheelController = wheels[1];
				break;
			case WheelSubType.Small:
				wheelController = wheels[0];
				break;
			default:
				// A list of unknown type leaves wheelController null, so its labels are skipped.
				Debug.LogWarning("unrecognized wheelItemsType: "+type);
				break;
			}
			if(wheelController != null && list.wheelItems.Count != wheelController.wheelLabels.Length) {
				Debug.LogWarning("wrong items length for wheelItemsType: "+type);
			}
			for(int itemIndex = 0; wheelController != null && itemIndex < list.wheelItems.Count; itemIndex++) {
				long amount = (long)Mathf.Round(Mathf.Abs(list.wheelItems[itemIndex].amount));
				if(useMultipliedAmountDirectly == false) {
					amount = (long)Mathf.Round(Mathf.Round(Mathf.Abs(list.wheelItems[itemIndex].amount * currentTotalBet)) * tournamentConversionRate);
				}
				list.wheelItems[itemIndex].multipliedAmount = amount;
				string amountString = Utilities.FormatNumberMBK((ulong)Mathf.Round(Mathf.Abs(amount)),true,useMultipliedAmountDirectly ? 2 : 5,useMultipliedAmountDirectly,100000);
				wheelController.wheelLabels[itemIndex].text = amountString;
			}
		}
	}
	
	protected override void SetupSpin () 
	{
		if(resultIsSet == false) {
			Debug.Log("no result is set, cannot spin");
		}
		SetupUI();
		wheelsResults = new SlotWheelItem[3];
		// Each result goes to the first wheel of its type at the same index. An unmatched result
		// is logged and dropped.
		foreach(SlotWheelItem item in wheelsResultsList)
		{
			WheelUIController wheel = null;
			for(int i = 0; i < wheels.Length; i++) {
				WheelUIController w = wheels[i];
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
			headerWheelsResults[itemIndex] = item != null;
			float amount = 0.0f;
			bool isMultiplier = false;
			if(item != null) {
				amount = item.amount;
				// For example, small 2 and big 4 with bet 50 and rate 1 give 100 + 200, and a
				// multiplier of 3 makes the total 900.
				if(item.wheelType == WheelSubType.Multiplier) {
					multiplier += amount;
					isMultiplier = true;
				} else {
					amount = Mathf.Round(Mathf.Abs(item.amount * currentTotalBet));
					amount = Mathf.Round(Mathf.Abs(amount * tournamentConversionRate));
					totalWin += amount;
				}
				// Only the wheel with the longest spin keeps its click sound; with durations 8, 7
				// and 10 and all three results, that is wheel 2.
				float animToStopDuration = wheelsSpinAnimationDurations[itemIndex];
				if(longestAnimationToStopDuration < animToStopDuration) {
					wheelToShowWheelSpinEndSoundIndex = itemIndex;
					longestAnimationToStopDuration = animToStopDuration;
				}
			}
			// For a multiplier the popup gets the raw multiplier; for the others it gets the
			// scaled amount, and 0 when there is no result.
			winPopup.results[itemIndex] = amount;
			winPopup.multiplierResult[itemIndex] = isMultiplier;
			winPopup.linesVisibility[itemIndex] = item != null;
		}
		// No multiplier result leaves the summed win unchanged.
		if(multiplier == 0) {
			multiplier = 1;
		}
		totalWin = totalWin * multiplier;
		winPopup.totalWin = totalWin;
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
				// The end angle matches the label's resting angle used by Reset, after the wheel's
				// minimum number of full turns.
				float wantedRotationFromStart = - wheels [itemIndex].wheelLabelContainers [wheelLabelIndex]	.transform.localEulerAngles.z;
				wantedRotationFromStart += - wheelsMinimumFullRotations [itemIndex] * 360;
				wheelsStartAndDeltaRotations [itemIndex] = new Vector2 (wheelStartRotation, wantedRotationFromStart - wheelStartRotation);
			}
		}
		// Resetting the index means SetResults does not advance the sequence from here.
		currentAnimationIndex = -1;
	}
	
	protected override float PlayBonusGameWheelSpinEndSound() {
		return audioEngine.PlayTripleWheelsBonusGameWheelSpinEnd();
	}
}
