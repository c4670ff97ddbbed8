/// <summary>
/// Completed, results and now-playing callbacks, each passing a MyTournamentLine.
/// </summary>
public interface MyTournamentLineDelegate {
	void MyTournamentLineCompletedButtonPressed( MyTournamentLine line );
	void MyTournamentLineResultsButtonPressed( MyTournamentLine line );
	void MyTournamentLineNowPlayingPressed( MyTournamentLine line );
}
