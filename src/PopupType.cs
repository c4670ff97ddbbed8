/// <summary>
/// Popup kinds with explicit ints, where Normal aliases Default at zero and the others run from one
/// to thirteen.
/// </summary>
public enum PopupType {
	Default 				= 0,
	Normal					= Default,
	WelcomeBonus			= 1,
	Paywall					= 2,
	ProfileSettings			= 3,
	ForcedUpdate			= 4,
	RateApp					= 5,
	LevelUp					= 6,
	CanUnlock				= 7,
	NoInteraction			= 8,
	TournamentJoin			= 9,
	TournamentEnded			= 10,
	TournamentWon			= 11,
	TournamentWinners		= 12,
	TournamentCompleted		= 13
}
