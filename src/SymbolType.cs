/// <summary>
/// A symbol's kind, from the config's "type" string; Normal is 0, the value an unrecognised string leaves.
/// </summary>
public enum SymbolType {
	Normal				= 0,
	Wild				= 1,
	Scatter				= 2,
	Bonus				= 3,
	Split				= 4,
	ScatterSplit		= 5,
	RoyalReelsBonus		= 6,
	Placeholder			= 7
}
