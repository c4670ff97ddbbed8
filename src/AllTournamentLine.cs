/*
 * Shows one tournament in the all-tournaments list. UpdateWithTournament fills the prize, cost and
 * banner from a Tournament, and UpdateCountDown runs two countdowns: one to the lock-out time and
 * one to the completion time. Countdowns start on enable, or on each update while the row is
 * active, and stop on disable and destroy. When a countdown reaches its end, the row tells its
 * delegate and redraws itself. Button presses go to the same delegate.
 */
using UnityEngine;

public class AllTournamentLine : TournamentLine {
	
	public UISprite gameBannerSprite;
	public UILabel totalPrizeLabel;
	public UILabel timeLeftLabel;
	public UILabel entryCostLabel;
	public UIButton joinButton;
	public UIButton enterButton;
	public Countdown timeLeftCountdown;
	public Countdown completionCountdown;
	
	/// <summary>
	/// Set by UpdateWithTournament. UpdateCountDown does nothing while this is null, so enabling a
	/// row before it has data starts no countdown.
	/// </summary>
	public Tournament tournament;
	
	public AllTournamentLineDelegate CastedLineDelegate {
		get {
			return lineDelegate as AllTournamentLineDelegate;
		}
	}
	
	void OnEnable() {
		UpdateCountDown();
	}
	
	void OnDisable() {
		if (timeLeftCountdown.IsCoundownRunning()) {
			timeLeftCountdown.StopCountdown(false);
		}
		if (completionCountdown.IsCoundownRunning()) {
			completionCountdown.StopCountdown(false);
		}
	}
	
	
	public void UpdateWithTournament(Tournament t) {
	
		tournament = t;
		totalPrizeLabel.text = StringUtils.FormatNumberToString(tournament.totalPrizes);
		entryCostLabel.text = StringUtils.FormatNumberToString(tournament.entryCost);
		
				
		// The game type number is padded to three digits, so type 7 gives the sprite
		// "007-GameBanner".
		gameBannerSprite.spriteName = ((int)tournament.gameTypeID).ToString("000") + "-GameBanner";
		gameBannerSprite.Update();
		
		bool joinEnabled = true;
		bool joinShow = true;
		bool enterShow = false;
		
		// An inactive row skips the countdown here, and OnEnable starts it once the row is shown.
		if (gameObject.activeInHierarchy) {
			UpdateCountDown();
		}
		
		joinButton.isEnabled = joinEnabled;
		joinButton.gameObject.SetActive(joinShow);
		enterButton.gameObject.SetActive(enterShow);
		
		backgroundImage.Update();
		backgroundOverlayImage.Update();
	}
	
	public void UpdateCountDown() {
		
		if (tournament == null) {
			return;
		}
		
		// Milliseconds until lock-out, clamped at zero. A lock-out 90 seconds ahead gives 90000,
		// and a missing lock-out time leaves zero, so the row shows as locked.
		double timeToSetCountdown = 0;
		if (tournament.lockOutTime.HasValue) {
			timeToSetCountdown = (tournament.lockOutTime.Value - System.DateTime.UtcNow).TotalMilliseconds;
			if (timeToSetCountdown < 0) {
				timeToSetCountdown = 0;
			}
		}
		
		if (timeToSetCountdown > 0) {
			timeLeftCountdown.StartCountdown(timeToSetCountdown, OnCountdownEnded);
			
			// The completion countdown starts only while lock-out is still ahead.
			timeToSetCountdown = (tournament.completeTime.GetValueOrDefault() - System.DateTime.UtcNow).TotalMilliseconds;
			completionCountdown.StartCountdown(timeToSetCountdown, OnCountdownEnded);
			
		} else {
			timeLeftLabel.text = "LOCKED";
			bool countdownWasStarted = false;
			if (timeLeftCountdown.IsCoundownRunning()) {
				countdownWasStarted = true;
				timeLeftCountdown.StopCountdown(false);
			}
			if (completionCountdown.IsCoundownRunning()) {
				countdownWasStarted = true;
				completionCountdown.StopCountdown(false);
			}
			// OnCountdownEnded acts only when reachedTheEnd is true, so this call with false does
			// not notify the delegate.
			if (!countdownWasStarted) {
				OnCountdownEnded(false);
			}
		}
	}
	
	private new void OnDestroy() {
		if (timeLeftCountdown.IsCoundownRunning()) {
			timeLeftCountdown.StopCountdown(false);
		}	
		if (completionCountdown.IsCoundownRunning()) {
			completionCountdown.StopCountdown(false);
		}
		base.OnDestroy();
	}
	
	/// <summary>
	/// Reaching the end makes the controller reload the list, then this row redraws. Once lock-out
	/// has passed, the redraw lands in the locked branch of UpdateCountDown.
	/// </summary>
	private void OnCountdownEnded(bool reachedTheEnd) {
		if (CastedLineDelegate != null) {
			if (reachedTheEnd) {
				CastedLineDelegate.AllTournamentLineCountdownEnded(this);
				UpdateWithTournament(tournament);
			}
		}
	}
	
	public void EnterButtonPressed(){
		if (CastedLineDelegate != null) {
			CastedLineDelegate.AllTournamentLineEnterButtonPressed(this);
		}
	}
	
	public void JoinButtonPressed() {
		if (CastedLineDelegate != null) {
			CastedLineDelegate.AllTournamentLineJoinButtonPressed(this);
		}
	}
	
}
