using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A symbol of a machine's config: its kind, its payouts by the number of symbols in a win, and how a
/// win shows and sounds for each count. The sprites are the theme's art, which the engine loads.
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
	public Sprite[] idleSprite;
	public Sprite[][] animationSprite;
	public Sprite[] alternativeAnimationSprite;
}
