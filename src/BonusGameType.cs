/// <summary>
/// Bonus game kinds, where NotConfigured is an alias of None and both equal zero.
/// </summary>
public enum BonusGameType {
	None				= 0,
	NotConfigured		= None,
	RoyalReelsBonusGame	= 1,
	TripleWheelsBonusGame 	= 2,
	SingleWheelsBonusGame 	= 3
}
