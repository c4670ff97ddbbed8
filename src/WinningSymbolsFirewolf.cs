/// <summary>
/// How one symbol pays on a Firewolf spin, counted from each side: the reels in a row that show it,
/// the product of its counts on them, whether a reel counted by wilds alone, and which sides won.
/// </summary>
public struct WinningSymbolsFirewolf {
	public int columnsFromLeft;
	public int columnsFromRight;
	public int multiplierFromLeft;
	public int multiplierFromRight;
	public bool wilds;
	public bool wonFromLeft;
	public bool wonFromRight;
}
