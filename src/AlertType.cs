/// <summary>
/// Alert categories with explicit int values, where All takes zero.
/// </summary>
public enum AlertType {
	All					= 0,
	TournamentWon		= 1,
	TournamentEnded		= 2,
	UserNewGameLevel	= 3,
	Bonus				= 4,
}
