/// <summary>
/// Only OK is named, as 1, so zero or any other value matches no member.
/// </summary>
public enum TournamentPlayResultStatus {
	OK					= 1
}
