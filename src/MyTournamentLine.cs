/*
 * Shows one of the user's tournaments. UpdateWithMyTournament stores the entry, then chooses which
 * of the completed, now-playing and results buttons is enabled, sets the matching description, and
 * fills in the rank and banner. Button presses go to the line delegate, which the controller sets.
 */
using System;
using UnityEngine;

public class MyTournamentLine : TournamentLine {
	
	public MyTournament myTournament;
	public UISprite gameBannerSprite;
	public UILabel rankLabel;
	public UILabel descriptionLabel;
	public UIButton completedButton;
	public UIButton nowPlayingButton;
	public UIButton resultsButton;
	
	public MyTournamentLineDelegate CastedLineDelegate {
		get {
			return lineDelegate as MyTournamentLineDelegate;
		}
	}

	public void UpdateWithMyTournament(MyTournament t) {
		// Stored before the null check, so a null argument also clears the previous entry.
		myTournament = t;
		if (t == null) {
			Debug.LogError("missing My tournament obj");
			return;
		}
		UpdateButtonsVisibilityAndDescription();
		
		rankLabel.text = StringUtils.AddOrdinal(myTournament.rank, string.Empty);
	
		// Same three-digit banner naming as the all-tournaments row, e.g. type 12 gives
		// "012-GameBanner".
		gameBannerSprite.spriteName = ((int)t.gameTypeID).ToString("000") + "-GameBanner";
		gameBannerSprite.Update();
		
		backgroundImage.Update();
		backgroundOverlayImage.Update();

	}
	
	private void UpdateButtonsVisibilityAndDescription() {
		string descriptionLabelText = string.Empty;
				
		TournamentStatus tStatus = TournamentStatus.Open;
		
		// With no entry, these defaults describe an open tournament with unlimited credits, which
		// enables only the now-playing button.
		long availableCreditsValue = long.MaxValue;
		if (myTournament != null) {
			tStatus = myTournament.status;
			availableCreditsValue = myTournament.availableCredits;
		}
		
		bool completedButtonEnabled = false;
		bool nowPlayingButtonEnabled = true;
		bool resultsButtonEnabled = false;
		switch (tStatus) {
			case TournamentStatus.Ended:
			case TournamentStatus.Canceled:
				completedButtonEnabled = false;
				nowPlayingButtonEnabled = false;
				resultsButtonEnabled = true;
				break;
			
			case TournamentStatus.Open:
			case TournamentStatus.LockedOut:
			case TournamentStatus.JoinedDidntEnter:
				// Credits decide between the two buttons: 0 credits enables completed and shows
				// "completed", while 5 credits enables now playing and shows "now playing".
				completedButtonEnabled = availableCreditsValue <= 0;
				nowPlayingButtonEnabled =  availableCreditsValue > 0;
				resultsButtonEnabled = false;
				
				break;
			// Unknown statuses keep the starting values, so only now playing stays enabled.
			default:
				Debug.LogWarning("unhandled case for TournamentStatus: " + tStatus);
			break;
		}	
		
		completedButton.isEnabled = completedButtonEnabled;
		nowPlayingButton.isEnabled = nowPlayingButtonEnabled;
		resultsButton.isEnabled = resultsButtonEnabled;	
		
			// The description follows the button chosen above: the local completion date for
			// results, otherwise the completed or now-playing text.
			if (resultsButtonEnabled) {
				if (myTournament != null && myTournament.completeTime.HasValue ) {
					DateTime dt = myTournament.completeTime.Value.ToLocalTime();
					// Jul 14th
				    descriptionLabelText = dt.ToString ("MMM") + " " + StringUtils.AddOrdinal(dt.Day,string.Empty);
				} 
				else {
					// With no completion time, the description stays empty.
					Debug.LogWarning("missing mytournament");
				}
			}
			else {
				if (completedButtonEnabled) {
					descriptionLabelText = "completed";
				}
				else {
					descriptionLabelText = "now playing";
				}

			}
		
		descriptionLabel.text = descriptionLabelText;
		
		// Called after the enabled flags are set, so the button colours follow the new state.
		completedButton.UpdateColor(true);
		nowPlayingButton.UpdateColor(true);
		resultsButton.UpdateColor(true);
	}
	
	public void CompletedButtonPressed() {
		if (CastedLineDelegate != null) {
			CastedLineDelegate.MyTournamentLineCompletedButtonPressed(this);
		}
	}
	
	public void ResultsButtonPressed() {
		if (CastedLineDelegate != null) {
			CastedLineDelegate.MyTournamentLineResultsButtonPressed(this);
		}
	}
	
	public void NowPlayingPressed() {
		if (CastedLineDelegate != null) {
			CastedLineDelegate.MyTournamentLineNowPlayingPressed(this);
		}
	}
	
	
}
