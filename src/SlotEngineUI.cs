using System.Collections;
using UnityEngine;

/// <summary>
/// The slot scene's HUD, the engine's UIEngine: the coins, gold, bet, lines and win boxes, the spin
/// button, the tournament score and the labels of the overlays. A number box counts up to its new value
/// unless it is told to show it at once.
/// </summary>
public class SlotEngineUI : MonoBehaviour {
	public SlotEngineNGUI slotEngine;
	public SlotBonusWheelsController slotBonusWheels;
	public UIButton spinButton;

	public UILabel coinsBox;
	public UILabel goldBox;
	public UILabel betBox;
	public UILabel linesBox;
	public UILabel lastWinBox;
	public UILabel goodLuckLabel;
	public UILabel bigWinCounterBox;
	public UILabel tournamentTotalScoreBox;
	public UILabel gameLevelUpAnimationGoldBarsLabel;
	public UILabel gameLevelUpAnimationNewLevelLabel;

	public UILabel freeSpinsStartAnimationColumnsMultiplierFirewolf;
	public UILabel freeSpinsStartAnimationCombinationAmountFirewolf;
	public UILabel freeSpinsStartAnimationTotalFreeSpinsAmountFirewolf;
	public UILabel freeSpinsRetriggerAnimationColumnsMultiplierFirewolf;
	public UILabel freeSpinsRetriggerAnimationCombinationAmountFirewolf;
	public UILabel freeSpinsRetriggerAnimationTotalFreeSpinsAmountFirewolf;
	public UILabel freeSpinsSummaryAnimationTotalFreeSpinsFirewolf;
	public UILabel freeSpinsSummaryAnimationTotalFreeSpinsCoinsFirewolf;

	public LabelAnimationParams coinsAnimation = new LabelAnimationParams();
	public LabelAnimationParams lastWinAnimation = new LabelAnimationParams();
	public LabelAnimationParams tournamentTotalScoreAnimation = new LabelAnimationParams();

	/// <summary>
	/// While the reels turn the button stays on for a quick stop.
	/// </summary>
	public void UpdateSpinButton() {
		spinButton.isEnabled = slotEngine.isSpinning || !slotEngine.IsSpinBlocked();
	}

	/// <summary>
	/// In free spins the bet box shows the spins left instead of the bet.
	/// </summary>
	public void UpdateBetContainer(bool freeSpins) {
		betBox.text = freeSpins ? slotEngine.freeSpinsAmount + " FREE SPINS" : StringUtils.FormatNumberToString(slotEngine.engineExtension.GetTotalBet());
		linesBox.text = slotEngine.selectedLinesAmount.ToString();
	}

	/// <summary>
	/// Shows the wallet's coins, and its gold with includeGolds; the gold box is left alone while a
	/// game level-up counts it up.
	/// </summary>
	public void UpdateUserCoins(bool instant, bool includeGolds) {
		Wallet wallet = IZSingleton<UserManager>.Instance.currentUser.wallet;
		ShowNumber(coinsBox, coinsAnimation, wallet.chips, instant);
		if (includeGolds) {
			goldBox.text = StringUtils.FormatNumberToString(wallet.golds);
		}
	}

	/// <summary>
	/// showGoodLuck swaps the win box for the good luck label, as while the reels turn.
	/// </summary>
	public void UpdateWin(float win, bool instant, bool showGoodLuck) {
		goodLuckLabel.gameObject.SetActive(showGoodLuck);
		lastWinBox.enabled = !showGoodLuck;
		ShowNumber(lastWinBox, lastWinAnimation, win, instant);
	}

	public void UpdateLastWin() {
		UpdateWin(slotEngine.freeSpinsModeActive ? slotEngine.freeSpinsCoins : slotEngine.lastWin, false, false);
	}

	public void UpdateTournamentTotalScore(bool instant) {
		ShowNumber(tournamentTotalScoreBox, tournamentTotalScoreAnimation, slotEngine.tournamentTotalScore, instant);
	}

	public void UpdateLeaderboardAfterSpin() {
		FindObjectOfType<TournamentLeaderboardController>().UpdateWithSpinResult(slotEngine.lastSpinResult as SpinResultTournament);
		UpdateTournamentTotalScore(false);
	}

	/// <summary>
	/// A player whose credits no longer cover the bet has finished the tournament.
	/// </summary>
	public void CheckForTournamentCompleted() {
		if (!slotEngine.engineExtension.IsBetAllowed()) {
			GlobalPopups.ShowTournamentCompletedPopup(slotEngine.slotMachineSettings.machineType, slotEngine.tournamentTotalScore, slotEngine.TournamentCompletedPopupConfirmed);
		}
	}

	public void ActivateCoinsBox() {
		coinsBox.enabled = true;
		UpdateUserCoins(true, true);
	}

	/// <summary>
	/// Started by the game level-up overlay's tween when its gold bars have come in.
	/// </summary>
	public void StartGameLevelUpGoldCountup() {
		SlotEngineAnimations animations = slotEngine.animationsEngine;
		animations.StartCoroutine(animations.GameLevelUpGoldCountupCoroutine(slotEngine.gameLevelUpBonusGoldAmount));
	}

	private void ShowNumber(UILabel label, LabelAnimationParams values, float target, bool instant) {
		values.targetValue = target;
		if (instant || values.shownValue < 0) {
			values.shownValue = target;
			label.text = StringUtils.FormatNumberToString(target);
		} else {
			StartCoroutine(CountTo(label, values, target, Mathf.Min(Mathf.Abs(target - values.shownValue) * values.animationSpeed, values.animationMaxTime)));
		}
	}

	/// <summary>
	/// Gives way to a later count on the same box, which has changed the target.
	/// </summary>
	private IEnumerator CountTo(UILabel label, LabelAnimationParams values, float target, float duration) {
		float from = values.shownValue;
		for (float t = 0f; t < duration; t += Time.deltaTime) {
			if (values.targetValue != target) {
				yield break;
			}
			values.shownValue = from + (target - from) * t / duration;
			label.text = StringUtils.FormatNumberToString(values.shownValue);
			yield return null;
		}
		if (values.targetValue == target) {
			values.shownValue = target;
			label.text = StringUtils.FormatNumberToString(target);
		}
	}
}
