/*
 * Base for both tournament rows. As a lobby element's download delegate, it shows progress in an
 * optional bar and, when the download ends, reports the outcome to lineDelegate, which the
 * controller uses to enter the tournament.
 */
using UnityEngine;

public class TournamentLine : MonoBehaviour, LobbyElementDownloadDelegate {
	
	private bool isDownloading;
	
	public 	UIProgressBar downloadProgress;
	public UISprite backgroundImage;
	public UISprite backgroundOverlayImage;
	
	public TournamentLineDelegate lineDelegate;
	
	public void OnDestroy() {
		// Cleared on destroy, so a late download end finds no delegate to call.
		lineDelegate = null;
	}

		
	public void OnDownloadUpdatedProgress(float newProgress) {
		if (downloadProgress != null) {
			downloadProgress.value = newProgress;		
		} 
	}
	
	public void OnDownloadStarted(){
		isDownloading = true;
		if (downloadProgress != null) {
			downloadProgress.gameObject.SetActive(true);
		} 
	}
	
	public void OnDownloadEnded(bool success) {
		isDownloading = false;
		if (success) {
			Debug.Log("successfully downloaded machine for line ", this);
		}else {
			Debug.LogError ("error downloading slot machine");
		}
		if (lineDelegate != null) {
			lineDelegate.TournamentLineCompletedDownload(this, success);
		}

	}
}
