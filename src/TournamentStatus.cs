/// <summary>
/// A tournament's state; no member is zero, so a default value matches none.
/// </summary>
public enum TournamentStatus {
	Open				= 1,
	LockedOut			= 2,
	JoinedDidntEnter	= 3,
	Ended				= 4,
	Canceled			= 5
}
