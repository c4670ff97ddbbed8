/*
 * Stores sound clips as public fields on a Unity component, so each clip is assigned in the editor
 * rather than loaded in code; the class has no methods and only holds these references.
 */
using UnityEngine;

/// <summary>
/// As a MonoBehaviour its public fields are serialized with the object, so renaming a field loses
/// the clip already assigned to it.
/// </summary>
public class SlotAudioReferences : MonoBehaviour 
{
	/// <summary>
	/// Array lengths are set in the editor, so any index used to pick a clip must stay below that
	/// length.
	/// </summary>
	public AudioClip[] UIButtonSounds;
	public AudioClip[] UISpinSounds;

	public AudioClip[] spinSounds;
	public AudioClip[] spinStopSounds;
	public AudioClip[] winSounds;
	/// <summary>
	/// A single clip, kept apart from the winSounds array.
	/// </summary>
	public AudioClip winDefaultSound;
	public AudioClip freeSpinsLoop;
	public AudioClip freeSpinsWinSound;
	public AudioClip bigWinLoopSound;
	public AudioClip bigWinEndLoopSound;
	public AudioClip[] singleScatterModeSounds;

	public AudioClip firewolfMixedSymbolsSound;
	public AudioClip [] firewolfBonusMarkerSounds;
	public AudioClip firewolfFreeSpinsRetrigger;
	public AudioClip firewolfFreeSpinsSummary;
	public AudioClip [] firewolfFreeSpinsTransition;
	
	//Royal Reels Bonus Game
	public AudioClip royalReelsBonusGameBgMusic;
	public AudioClip royalReelsBonusGameIntroSound;
	public AudioClip royalReelsBonusGameIntroSound2;
	public AudioClip royalReelsBonusGameOutro;
	public AudioClip royalReelsBonusGamePrizeSound;
	public AudioClip royalReelsBonusGameWindowReveal;
	
	//Triple Wheels Bonus Game
	public AudioClip tripleWheelsBonusGameWheelShow;
	public AudioClip tripleWheelsBonusGameWheelSpinEnd;
	public AudioClip tripleWheelsBonusGameHeaderWheelOff;
	public AudioClip tripleWheelsBonusGameHeaderWheelOn;
	public AudioClip tripleWheelsBonusGameHeaderWheelSpin_1;
	public AudioClip tripleWheelsBonusGameHeaderWheelSpin_2;
	public AudioClip tripleWheelsBonusGameHeaderWheelSpin_3;
	/// <summary>
	/// Each named wheel combination has its own field rather than an array entry.
	/// </summary>
	public AudioClip tripleWheelsBonusGameSpinningWheels_1_2_3;
	public AudioClip tripleWheelsBonusGameSpinningWheels_1_2;
	public AudioClip tripleWheelsBonusGameSpinningWheels_1_3;
	public AudioClip tripleWheelsBonusGameSpinningWheels_1;
	public AudioClip tripleWheelsBonusGameSpinningWheels_2_3;
	public AudioClip tripleWheelsBonusGameSpinningWheels_2;
	public AudioClip tripleWheelsBonusGameSpinsComplete;
	
	//Single Wheel Bonus Game
	public AudioClip singleWheelBonusGameWheelShow;
	public AudioClip singleWheelBonusGameWheelSpinEnd;
}
