/// <summary>
/// Results of joining a tournament, numbered one to four with no member at zero.
/// </summary>
public enum JoinTournamentStatus {
	OK				= 1,
	NotEnoughCash	= 2,
	Locked			= 3,
	AlreadyJoined	= 4
}
