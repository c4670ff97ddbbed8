using System.Collections.Generic;

/// <summary>
/// A symbol of a machine's config: its kind, its payouts by the number of symbols in a win, and how a
/// win shows and sounds for each count.
/// </summary>
public class SymbolNGUI
{
	public int symbolIndex;
	public SymbolType type;
	public int splitSymbol;
	public Dictionary<int, float> payoutTable;
	public WinAnimation winAnimation;
	public WinAnimation[] winAnimationsPerNumberOfSymbols;
	public bool mixedAnimationTypes;
	public SymbolWinSoundType[] winSoundsPerNumberOfSymbols;
	public bool mixedSoundsTypes;
	public bool multipleImages;
	public bool hasAlternativeAnimationSprite;
}
