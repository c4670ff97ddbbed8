/// <summary>
/// Told when a TournamentLine's download finishes; success says whether it worked.
/// </summary>
public interface TournamentLineDelegate {
	void TournamentLineCompletedDownload( TournamentLine line, bool success );
}
