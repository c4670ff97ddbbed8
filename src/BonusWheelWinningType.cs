/// <summary>
/// Bonus wheel win kinds whose values start at one, so zero matches neither.
/// </summary>
public enum BonusWheelWinningType {
	Regular		= 1,
	BigWin		= 2,
}
