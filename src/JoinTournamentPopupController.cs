/*
 * Drives the popup for joining a tournament. UpdateWithModel fills the banner, countdown, prize
 * figures and rules from the model's Tournament, and the two tab methods switch between the prizes
 * view and the rules view. When join is pressed, the player's chips are checked against the entry
 * cost. If the machine's lobby element is not yet downloaded, it is downloaded with this
 * controller as its download delegate, and only then is the server join request sent. A successful
 * join stores the returned room on SlotSelectionController and opens the machine through the lobby
 * element. The isDownloading, joiningTournament and enteringTournament flags block repeated
 * requests and keep the close button disabled while any of them is set.
 */
using UnityEngine;
using System;
using UnityEngineExtensions;

public class JoinTournamentPopupController : MonoBehaviour, LobbyElementDownloadDelegate
{
	public UIButton closeButton;
	public UISprite machineBanner;
	public UILabel timeLeftLabel;
	public UILabel entryCostLabel;
	
	public UIButton prizesTabButton;
	public UIButton rulesTabButton;
	public GameObject prizesViewContainer;
	public GameObject rulesViewContainer;
	
	public UILabel prizePoolLabel;
	public UILabel firstPrizeLabel;
	public UILabel secondPrizeLabel;
	public UILabel moreWinnersLabel;
	public UIWidget moreWinnersContainer;
	
	public UILabel rulesLabel;
	
	public Countdown timeLeftCountdown;
	
	/// <summary>
	/// 0 means the prizes tab and 1 the rules tab. It starts at 0, so SelectPrizesTab does nothing
	/// until the rules tab has been chosen once.
	/// </summary>
	private int selectedTab;
	private Tournament displayedTournament;
	
	public UIProgressBar downloadProgress;
	/// <summary>
	/// Set in JoinButtonPressed. It reports download progress back to this controller and is
	/// clicked to open the machine once the player is in a room.
	/// </summary>
	private LobbyElement targetLobbyElement;
	
	private bool isDownloading;
	private bool joiningTournament = false;
	private bool enteringTournament = false;

	/// <summary>
	/// Unregisters as download delegate only if this popup is still the registered one, so a
	/// destroyed popup gets no more callbacks and any other delegate is left in place.
	/// </summary>
	void OnDestroy()
	{
		if ( targetLobbyElement != null && targetLobbyElement.downloadDelegate==this )
		{
			targetLobbyElement.downloadDelegate = null;
		}
		targetLobbyElement = null;
	}

	void Update()
	{
		// Recomputed every frame, so the close button follows the three flags without each path
		// having to toggle it.
		closeButton.isEnabled = !isDownloading && !joiningTournament && !enteringTournament;
	}
	
	public void UpdateWithModel(PopupModel model)
	{
		Tournament tournament = model.tournament;
		if (tournament==null)
		{
			Debug.LogError("missing tournament in the model");
			return;
		}
		
		displayedTournament = tournament;
		
		// Hides the progress bar at zero and clears the download and join flags, so a reused popup
		// shows no earlier download or join state.
		downloadProgress.gameObject.SetActive(false);
		downloadProgress.value = 0.0f;
		
		isDownloading = false;
		joiningTournament = false;
		
		int machineIDInt = (int)tournament.gameTypeID;
		// Zero-pads the machine id to three digits, e.g. id 7 gives "007-GameBanner".
		machineBanner.spriteName = machineIDInt.ToString("000")+"-GameBanner";
		
		if (tournament.completeTime.HasValue)
		{
			// Remaining time in milliseconds, clamped so a tournament already past completeTime
			// passes 0 instead of a negative value.
			double countdownMS = (tournament.completeTime.Value - DateTime.UtcNow).TotalMilliseconds;
			if (countdownMS < 0)
			{
				countdownMS = 0;
			}
			timeLeftCountdown.StartCountdown(countdownMS, OnCountdownEnded);
		}
		else
		{
			timeLeftLabel.text = "-";
		}
		
		prizePoolLabel.text = StringUtils.FormatNumberToString(tournament.totalPrizes);
		entryCostLabel.text = StringUtils.FormatNumberToString(tournament.entryCost);
		
		// Needs at least two winnings entries. The extra label shows how many winners remain, e.g.
		// five entries give 3, and its container is hidden when there are two or fewer.
		firstPrizeLabel.text = StringUtils.FormatNumberToString(tournament.winnings[0]);
		secondPrizeLabel.text = StringUtils.FormatNumberToString(tournament.winnings[1]);
		moreWinnersLabel.text = (tournament.winnings.Count-2).ToString();
		moreWinnersContainer.gameObject.SetActive(tournament.winnings.Count > 2);

		// All rules go into the single rules label, joined by the extension helper with a newline
		// string.
		rulesLabel.text = (tournament.rules.ToArray()).ConcatenateArrayOfStrings(String.Empty, "\n");
	}
	
	/// <summary>
	/// Does nothing if prizes is already selected. After each sprite name change, UpdateAtlas is
	/// called on that button so the new on/off sprite is picked up.
	/// </summary>
	public void SelectPrizesTab()
	{
		if (selectedTab == 0)
		{
			return;
		}
		
		prizesViewContainer.SetActive(true);
		prizesTabButton.normalSprite = "join_prizes_on";
		prizesTabButton.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		rulesTabButton.normalSprite = "join_rules_off";
		rulesTabButton.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		rulesViewContainer.SetActive(false);

		selectedTab = 0;
	}
	
	/// <summary>
	/// Mirror of SelectPrizesTab: shows the rules view and swaps both tab sprites the other way.
	/// </summary>
	public void SelectRulesTab()
	{
		if (selectedTab == 1)
		{
			return;
		}
		
		prizesViewContainer.SetActive(false);
		prizesTabButton.normalSprite = "join_prizes_off";
		prizesTabButton.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		rulesTabButton.normalSprite = "join_rules_on";
		rulesTabButton.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		rulesViewContainer.SetActive(true);

		selectedTab = 1;
	}
	
	/// <summary>
	/// Closes the popup when the tournament time runs out, whatever reachedEnd says.
	/// </summary>
	public void OnCountdownEnded(bool reachedEnd)
	{
		PopupManager.Instance.CloseCurrentPopup();
	}

	/// <summary>
	/// Checks run in order. Too few chips shows the out-of-coins popup and closes this one. A
	/// machine that is not downloaded starts a download, and OnDownloadEnded continues the join.
	/// Otherwise the join request goes out at once.
	/// </summary>
	public void JoinButtonPressed()
	{
		if ( displayedTournament==null )
		{
			Debug.LogError("missing tournament");
			return;
		}

		LobbySceneController lobbyController = GameObject.Find("LobbySceneController").GetComponent<LobbySceneController>();
		if ( lobbyController == null )
		{
			Debug.LogError("LobbySceneController not found");
			return;
		}
		
		targetLobbyElement = lobbyController.lobbyDepthManager.LobbyElementForMachineType(displayedTournament.gameTypeID);
		if (targetLobbyElement == null)
		{
			Debug.LogError("targetLobbyElement not found");
			return;
		}
		
		// E.g. 500 chips against an entry cost of 1000 takes the out-of-coins branch, while
		// exactly 1000 goes on to join.
		if ( UserManager.Instance.currentUser.wallet.chips < displayedTournament.entryCost )
		{
			GlobalPopups.ShowOutOfCoinsPopup(OutOfCoinsConfirmedCallback);
			PopupManager.Instance.CloseCurrentPopup();
		}
		else if ( !targetLobbyElement.IsDownloadedMachine() )
		{
			// start download.
			targetLobbyElement.DownloadAndCacheNotifiyingDelegate(this);
		}
		else
		{
			JoinTournament();
		}
	}

	/// <summary>
	/// Confirming the out-of-coins popup opens the paywall.
	/// </summary>
	private void OutOfCoinsConfirmedCallback()
	{
		PaywallManager.Instance.ShowPaywallPopup();
	}
	
	private void JoinTournament()
	{
		// Allows one join request at a time. The flag is cleared again by both the success and the
		// failure callback.
		if (joiningTournament)
		{
			Debug.LogWarning("already joining");
			return;
		}
		
		if (displayedTournament == null)
		{
			Debug.LogError("missing tournament");
			return;
		}

		joiningTournament = true;
		Connection.Instance.JoinTournament(JoinTournamentSuccess, JoinTournamentFailure, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId, displayedTournament.tournamentID);
	}

	private void JoinTournamentSuccess(WWW www)
	{
		joiningTournament = false;
		
		// The response body is decoded as UTF-8 and parsed into a TournamentJoinResult.
		string responseString = System.Text.Encoding.UTF8.GetString(www.bytes);

		TournamentJoinResult joinResult = new TournamentJoinResult(responseString);
		// Locked and NotEnoughCash results are accepted even when isValid is false, so they still
		// reach their popups. Any other invalid result goes to the failure path with error 0.
		if (joinResult.joinTournamentStatus != JoinTournamentStatus.Locked &&
		    joinResult.joinTournamentStatus != JoinTournamentStatus.NotEnoughCash &&
		    !joinResult.isValid)
		{
			Debug.LogError("Invalid join result: " + joinResult);
			JoinTournamentFailure(www, 0);
			return;
		}
		
		bool joinSucceeded = false;
		
		switch (joinResult.joinTournamentStatus)
		{
			case JoinTournamentStatus.AlreadyJoined:
				Debug.Log("Tournament already joined");
				// AlreadyJoined and NotEnoughCash close this popup, while Locked shows its error
				// and leaves the popup open.
				GlobalPopups.ShowGenericErrorPopup(StringUtils.TournamentAlreadyJoined, false, null, false);
				PopupManager.Instance.CloseCurrentPopup();
				break;
			case JoinTournamentStatus.Locked:
				GlobalPopups.ShowGenericErrorPopup(StringUtils.TournamentLocked, false, null, true);
				break;
			case JoinTournamentStatus.NotEnoughCash:
				GlobalPopups.ShowOutOfCoinsPopup(OutOfCoinsConfirmedCallback);
				PopupManager.Instance.CloseCurrentPopup();
				break;
			case JoinTournamentStatus.OK:
				joinSucceeded = true;
				break;
				
			default:
				Debug.LogError("Unrecognized JoinTournamentStatus: " + joinResult.joinTournamentStatus);
				break;
		}
		
		// Only an OK status gets here. The joined room is stored on SlotSelectionController before
		// OpenTargetSlotMachine clicks the lobby element.
		if ( joinSucceeded )
		{
			// All went fine
			SlotSelectionController.Instance.tournamentRoom = joinResult.room;
			OpenTargetSlotMachine();
		}
	}

	/// <summary>
	/// Clears the join flag so join can be pressed again, and shows a try-again error.
	/// </summary>
	private void JoinTournamentFailure(WWW www, int parsedError)
	{
		Debug.LogError("JoinTournamentFailure" + www.error);
		Debug.LogError("JoinTournamentFailure err" + parsedError);	

		joiningTournament = false;
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, false, null, true);
	}

	/// <summary>
	/// Opens the machine by clicking its lobby element, then closes every popup and empties the
	/// popup queue.
	/// </summary>
	private void OpenTargetSlotMachine()
	{
		targetLobbyElement.ClickButton();
		joiningTournament = false;
		PopupManager.Instance.CloseAllAndCleanQueue();
	}
	
	// LobbyElementDownloadDelegate methods
	public void OnDownloadUpdatedProgress(float newProgress)
	{
		// Download progress is passed straight to the bar.
		downloadProgress.value = newProgress;
	}
	
	public void OnDownloadStarted()
	{
		// Setting isDownloading keeps the close button disabled through Update until
		// OnDownloadEnded.
		isDownloading = true;
		downloadProgress.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// A successful download continues straight into the join request. A failed one is only logged
	/// and leaves the popup open.
	/// </summary>
	public void OnDownloadEnded(bool success)
	{
		isDownloading = false;
		
		if (success)
		{
			JoinTournament();
		}
		else
		{
			Debug.LogError("error downloading slot machine");
		}
	}
	
	#region EnterTournament
	/// <summary>
	/// Enters a room by its id, with the same one-request guard as JoinTournament but using
	/// enteringTournament. Both ids must be non-null, but only the room id is sent, with the user's
	/// token and id.
	/// </summary>
	private void EnterTournament(string tournamentID, string tournamentRoomID, MachineType gameTypeID)
	{
		if (enteringTournament)
		{
			Debug.LogWarning("already enteringTournament");
			return;
		}
		
		if (tournamentID == null || tournamentRoomID == null)
		{
			Debug.LogError("missing tournament data");
			return;
		}

		enteringTournament = true;
		Connection.Instance.EnterTournament(EnterTournamentSuccess, EnterTournamentFailure, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId, tournamentRoomID);
	}
	
	private void EnterTournamentSuccess(WWW www)
	{
		enteringTournament = false;

		string responseString = System.Text.Encoding.UTF8.GetString(www.bytes);
		
		TournamentEnterResult enterResult = new TournamentEnterResult(responseString);
		// An invalid result, or one without a room, always goes to the failure path. So
		// NotEnoughCash and Ended are only seen with a valid room.
		if (enterResult.isValid == false || enterResult.room == null)
		{
			Debug.LogError("Invalid join result: " + enterResult);
			EnterTournamentFailure(www, 0);
			return;
		}
		
		bool enterSucceeded = false;
		
		switch (enterResult.enterTournamentStatus)
		{
			case EnterTournamentStatus.NotEnoughCash:
				// This out-of-coins popup has no confirm callback, so no paywall follows, and this
				// popup stays open.
				GlobalPopups.ShowOutOfCoinsPopup(null);
				break;
			case EnterTournamentStatus.Ended:
				GlobalPopups.ShowGenericErrorPopup(StringUtils.TournamentEnded, false, null, true);
				break;
			case EnterTournamentStatus.OK:
				enterSucceeded = true;
				break;
				
			default:
				Debug.LogError("Unrecognized EnterTournamentStatus: " + enterResult.enterTournamentStatus);
				break;
		}
		
		if ( enterSucceeded )
		{
			// All went fine
			SlotSelectionController.Instance.tournamentRoom = enterResult.room;
			OpenTargetSlotMachine();
		}
	}
	
	/// <summary>
	/// Clears enteringTournament and shows the same try-again error as the join failure path.
	/// </summary>
	private void EnterTournamentFailure(WWW www, int parsedError)
	{
		Debug.LogError("JoinTournamentFailure" + www.error);
		Debug.LogError("JoinTournamentFailure err" + parsedError);	

		enteringTournament = false;
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, false, null, true);
	}
	
	#endregion

    
}
