/// <summary>
/// Results of entering a tournament; OK is one, so a default zero names no member.
/// </summary>
public enum EnterTournamentStatus {
	OK				= 1,
	NotEnoughCash	= 2,
	Ended			= 3		
}
