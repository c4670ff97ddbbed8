using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The Royal Reels king bonus game: behind each door a multiplier of the bet is revealed in turn, then
/// the game ends through SlotEngineAnimations.RoyalReelsBonusGameEnded, which pays out the win.
/// </summary>
public class RoyalKingBonusGameController : MonoBehaviour {
	// Set at run time by SlotEngineAnimations.OnInitializationCompleted.
	[NonSerialized]
	public SlotEngineAudio audioEngine;

	private const float REVEAL_DELAY = 1.0f;

	public void Setup(int[] multipliers, bool isBigWin) {
		StartCoroutine(PlayBonusGame(multipliers, isBigWin));
	}

	private IEnumerator PlayBonusGame(int[] multipliers, bool isBigWin) {
		int total = 0;
		for (int door = 0; door < multipliers.Length; door++) {
			yield return new WaitForSeconds(audioEngine.PlayRoyalReelsKingBonusGameOpenDoorSound() + REVEAL_DELAY);
			total += multipliers[door];
			audioEngine.PlayRoyalReelsKingBonusGamePrizeSound();
			Debug.Log("King bonus: the " + (DoorPosition)(door % 4) + " door reveals x" + multipliers[door] + ", total x" + total + (isBigWin ? " (big win)" : ""));
		}
		yield return new WaitForSeconds(audioEngine.PlayRoyalReelsKingBonusGameConclusionSound() + REVEAL_DELAY);
		audioEngine.DisableRoyalReelsBgMusic();
		audioEngine.GetComponent<SlotEngineAnimations>().RoyalReelsBonusGameEnded();
	}
}
