/// <summary>
/// Download callbacks for a start, float progress updates, and an end carrying a success flag.
/// </summary>
public interface LobbyElementDownloadDelegate {
	void OnDownloadUpdatedProgress( float newProgress );
	void OnDownloadStarted();
	void OnDownloadEnded( bool success );
}
