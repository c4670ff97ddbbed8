/// <summary>
/// Extends TournamentLineDelegate with join, enter and countdown-ended callbacks, each passing the
/// AllTournamentLine involved.
/// </summary>
public interface AllTournamentLineDelegate : TournamentLineDelegate {
	void AllTournamentLineJoinButtonPressed( AllTournamentLine line );
	void AllTournamentLineEnterButtonPressed( AllTournamentLine line );
	void AllTournamentLineCountdownEnded( AllTournamentLine line );
}
