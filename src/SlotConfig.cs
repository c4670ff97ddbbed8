/*
 * Plain data with no behaviour of its own: SlotEngineNGUI.Start copies many fields into itself,
 * its audio and its animations, and reads the lookup tables, symbol sets, bet steps and spin
 * timings from here.
 */
using System.Collections.Generic;

/// <summary>
/// A machine's config, filled by SlotMachine from the decrypted EncryptedConfig and the plain settings.
/// </summary>
public class SlotConfig
{
	public List<FreeSpinMultiplier> freeSpinsMultipliers;
	public int[][] progressiveJackpotMultipliers;
	public int progressiveJackpotBaseValue;
	public int engineMode;
	public int engineLayout;
	/// <summary>
	/// StopTime gives reel i this minus (reels.Length - 1 - i) times spinProcessSingleReelDelay:
	/// with 3.0, 0.25 and 5 reels, reel 0 stops at 2.0.
	/// </summary>
	public float spinProcessDuration;
	public float spinProcessSingleReelDelay;
	/// <summary>
	/// Each virtual reel holds the reel's tile count plus this many entries, so 5 tiles and 20 give
	/// 25.
	/// </summary>
	public int spinSymbolsAmount;
	public float winAnimationAllLinesTime;
	public float winAnimationScatterBonusTime;
	public float winAnimationSingleLineTime;
	public int[][] lookUpTableSymbolsDefault;
	public int[][] lookUpTableSymbolsFreeSpinsMode;
	public SymbolNGUI[] symbolsDataDefault;
	public SymbolNGUI[] symbolsDataFreeSpinsMode;
	public int freeSpinsColumnsMultiplier;
	public float autoSpinWinDelay;
	public float autoSpinDelay;
	public int[] placeholderSymbolPossibleIndexes;
	public List<PlaceholderSymbolProbabilityDistribution> placeholderSymbolDistributionDefault;
	public List<PlaceholderSymbolProbabilityDistribution> placeholderSymbolDistributionFreeSpinsMode;
	public float jackpotPaytableMultiplier;
	/// <summary>
	/// One row per user level, with the level clamped to 1 through the row count.
	/// </summary>
	public int[][] allBetSteps;
	public int freeSpinsEventStandardTrigger;
	public int freeSpinsEventStandardAmount;
	public bool freeSpinsPairing;
	public int[] freeSpinsPairingTable;
	public float freeSpinsEventDelayTime;
	public int freeSpinsAnimationCountdownStartsFrom;
	public int freeSpinsMaxAmountPerSession;
	public float bigWinWinMultiplier;
	public float bigWinDelayAnimationTime;
	public float bigWinCountupMinTime;
	public float bigWinCountupMaxTime;
	public float bigWinCountupSpeed;
	public bool loopSpinSound;
	public float timeBeforeFadingSpinSoundLoop;
	public float fadeTimeSpinSoundLoop;
	public int bonusGameAllReelsSymbolIndex;
	public int bonusGameEventStandardTrigger;
	public int[][] linesRules;
	public float winSoundAudioDelay;
}
