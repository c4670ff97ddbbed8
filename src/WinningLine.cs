using System;

/// <summary>
/// A paying line of a spin: the symbol it pays for, how many symbols count, the line's index in the
/// lines rules, how many reels from the left it covers and the symbols it shows. Lines sort by their
/// index, the order they are found in, so the indexes kept into the list stay valid after a sort.
/// </summary>
public class WinningLine : IComparable<WinningLine> {
	public int symbolIndex;
	public int symbolCounter;
	public int lineIndex;
	public int positionCounter;
	public int[] actualLineSymbols;

	public WinningLine(int symbolIndex, int symbolCounter, int lineIndex, int positionCounter, int[] actualLineSymbols) {
		this.symbolIndex = symbolIndex;
		this.symbolCounter = symbolCounter;
		this.lineIndex = lineIndex;
		this.positionCounter = positionCounter;
		this.actualLineSymbols = actualLineSymbols;
	}

	public int CompareTo(WinningLine other) {
		return lineIndex.CompareTo(other.lineIndex);
	}
}
