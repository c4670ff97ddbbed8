/*
 * Runs the tournaments panel: it slides the container open and closed with tween groups, switches
 * between the all-tournaments and my-tournaments tabs, and fills each tab's grid from
 * TournamentsManager while reusing existing row objects. When a list is not cached, it asks the
 * manager and rebuilds the tab in the callback. Row buttons come back here through the line
 * delegates. Entering a tournament takes three steps: make sure the machine is downloaded, ask the
 * server to enter, then open the machine from the lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

public class TournamentViewController : MonoBehaviour, AllTournamentLineDelegate, MyTournamentLineDelegate, TournamentLineDelegate {
	
	public enum TournamentViewType {
		None,
		AllTournaments,
		MyTournaments
	}
	
	public TournamentViewType shownViewType;
	public UIWidget myTournamentsContainer;
	public UIWidget allTournamentsContainer;
	public UIGrid myTournamentsGrid;
	public UIGrid allTournamentsGrid;

	public GameObject allTournamentsLinePrefab;
	public GameObject myTournamentsLinePrefab;
	
	public LoadingAnimationController allTournamentsLoadingController;
	public LoadingAnimationController myTournamentsLoadingController;
		
	/// <summary>
	/// Holds the tournaments that are not locked out, sorted by order; it is rebuilt on each
	/// refresh of that tab.
	/// </summary>
	protected List<Tournament> allTournamentsOrderedList = new List<Tournament>();
	
	protected UIPlayTween containerPlayTween;
	/// <summary>
	/// While a tween runs, this holds the state being left, not the target; ContainerOpened or
	/// ContainerClosed then sets the final value.
	/// </summary>
	protected bool containerOpen;
	protected bool animatingContainer;
	
	protected int openContainerTweenGroup = 1;
	protected int closeContainerTweenGroup = 2;
	
	
	/// <summary>
	/// True only when the container is fully open and not moving.
	/// </summary>
	public bool isOpen {
		get {
			return containerOpen && !animatingContainer;
		}
	}
	
	/// <summary>
	/// Set while an enter request is pending, so further taps are ignored. It is reset on failure,
	/// on a reply, and when the machine opens.
	/// </summary>
	private bool enteringTournament;
	private TournamentEnterResult enterTournamentResult;
	
	
	
	protected Action animationEndCallback;
	
	/// <summary>
	/// The lobby element for the machine being entered; OpenTargetSlotMachine clicks it once the
	/// server accepts.
	/// </summary>
	private LobbyElement targetLobbyElement;
	
	void Start() {		
		containerPlayTween = gameObject.GetComponent<UIPlayTween>();
		if (containerPlayTween == null) {
			Debug.LogError("Missing containerPlayTween");
		}
		
		// Reset uses the tween found above, so it must run after that lookup.
		Reset();
	}
	
	public void Reset() {
		
		// Rewinds the tweens and hides both tabs. The view type is set to None first, so ShowView
		// does not treat all tournaments as already shown.
		Utilities.ResetToBeginningTweeners(containerPlayTween, 0);
		containerOpen = false;
		animatingContainer = false;
	
		allTournamentsContainer.alpha = 0;
		myTournamentsContainer.alpha = 0;
		
		shownViewType = TournamentViewController.TournamentViewType.None;
		
		ShowView(TournamentViewController.TournamentViewType.AllTournaments);

	}
	
	public void TournamentCloseButtonPressed() {
		
		CloseContainer();
	}
	
	
	public void MyTournamentButtonPressed() {
		ShowView(TournamentViewController.TournamentViewType.MyTournaments);
	}
	
	public void AllTournamentButtonPressed() {
		ShowView(TournamentViewController.TournamentViewType.AllTournaments);
	}
	
	public void ToggleContainer(){
		// During an animation, containerOpen still holds the starting state, so a toggle while
		// opening asks to open again and is ignored.
		bool targetOpenState = !containerOpen;
		
		if (targetOpenState) {
			OpenContainer();
		} else {
			CloseContainer();
		}
	}
	
	public void CloseContainer() {
		AnimateContainer(false);
	}
	
	public void OpenContainer() {
		AnimateContainer(true);
	}
	
	protected void AnimateContainer(bool open) {
		
		// Example: while opening, containerOpen is false. A close request matches it, so the
		// running tween object is switched off and the closing group starts. An open request,
		// which has the same direction, only logs.
		if (animatingContainer) {
			if (open == containerOpen) {
				containerPlayTween.gameObject.SetActive(false);
			}
			else {
				Debug.Log("the wheel container is already" + (open ? "opening" : "closing"));
				return;
			}
		}
		
		containerPlayTween.tweenGroup = open ? openContainerTweenGroup : closeContainerTweenGroup;
		animatingContainer = true;
		
		// Keeps the old state until the finish handler runs.
		containerOpen = !open;
		
		// The finish handler is looked up by method name, so the names ContainerOpened and
		// ContainerClosed must stay as written here.
		EventDelegate ed = new EventDelegate(this, open ? "ContainerOpened" : "ContainerClosed");
		containerPlayTween.onFinished = new List<EventDelegate>() {ed};
		
		containerPlayTween.gameObject.SetActive(true);
		containerPlayTween.Play(true);
	}
	
	protected void ContainerClosed() {
		containerOpen = false;
		animatingContainer = false;
		
		// The end callback runs once and is then cleared.
		if (animationEndCallback != null) {
			animationEndCallback();
			animationEndCallback = null;
		}
	}
	
	protected void ContainerOpened() {
		containerOpen = true;
		animatingContainer = false;
	}
	
	public void ShowView(TournamentViewType viewType) {
	
		if (shownViewType == viewType) {
			Debug.Log("already showing " + shownViewType);
			return;
		}
		
		
		// Hides the tab being left, then shows and refreshes the new one; None hides nothing.
		switch (shownViewType) {
			case TournamentViewType.AllTournaments:
				allTournamentsContainer.alpha = 0;
				break;
			case TournamentViewType.MyTournaments:
				myTournamentsContainer.alpha = 0;
				break;
			default:
				
				break;	
		}
		
		
		switch (viewType) {
			case TournamentViewType.AllTournaments:
				allTournamentsContainer.alpha = 1;
				UpdateAllTournamentsView(false);
				break;
			case TournamentViewType.MyTournaments:
				myTournamentsContainer.alpha = 1;
				UpdateMyTournamentsView(false);
				break;
			default:
				
				break;	
		}
		
		shownViewType = viewType;
	}
	
	/// <summary>
	/// Collects the grid's existing rows for reuse and hides them all, and removes children without
	/// a TournamentLine from the grid. Rows that are not reused stay in the grid, inactive.
	/// </summary>
	private List<TournamentLine> GetReusableLinesGridView(UIGrid grid) {
		List<Transform> children = grid.GetChildList();
		List<TournamentLine> reusableLines = new List<TournamentLine>();
		
		foreach (var child in children) {
			TournamentLine line = child.GetComponent<TournamentLine>();
			if (line != null) {
				reusableLines.Add(line);
				line.gameObject.SetActive(false);
			}
			else {
				grid.RemoveChild(child);
			}
		}
		
		return reusableLines;
	}
	
	public void UpdateAllTournamentsView(bool instant, bool forceUpdateFromServer = false) {
		UIGrid mainGrid = allTournamentsGrid;
		List<TournamentLine> reusableLines = GetReusableLinesGridView(mainGrid);
		
		GetAllTournamentsResult allTournamentsResult = TournamentsManager.Instance.allTournamentsResult;
		
		// Rows are already hidden at this point. A forced refresh with a cached list keeps the
		// loading view hidden, and the manager may answer straight from its 30-second cache by
		// calling OnAllTournamentsUpdate before this returns.
		if (allTournamentsResult == null || forceUpdateFromServer) {
			Debug.Log("updating allTournamentsResult");
			if (allTournamentsResult == null) {
				// The loading view appears only when nothing is cached, and it animates unless
				// instant is set.
				allTournamentsLoadingController.ShowLoadingContainer(!instant);
			}
			
			TournamentsManager.Instance.UpdateAllTournaments(OnAllTournamentsUpdate);
		}
		else {
			allTournamentsLoadingController.HideLoadingContainer(!instant);
						
			GetMyTournamentsResult myTournamentsResult = TournamentsManager.Instance.myTournamentsResult;
			
			allTournamentsOrderedList.Clear();
			foreach (TournamentCategory cat in allTournamentsResult.tournamentCategories) {
	
				foreach (Tournament t in cat.tournaments) {
					// Locked-out tournaments are left out of this tab.
					if (!t.isLockedOut()) {
						allTournamentsOrderedList.Add(t);
					}
				}
			}
			allTournamentsOrderedList.Sort(
				(x, y) => {
					return x.order.CompareTo(y.order);
				});
			
			for (int i = 0; i < allTournamentsOrderedList.Count; ++i) {
					Tournament allTournament = allTournamentsOrderedList[i];
					
					AllTournamentLine line = null;
					
					// Existing rows are reused in grid order before new ones are made from the
					// prefab.
					if (reusableLines.Count > 0) {
						line = reusableLines[0] as AllTournamentLine;
						reusableLines.RemoveAt(0);
						mainGrid.AddChild(line.transform);
					}
					else {
						line = NGUITools.AddChild(mainGrid.gameObject, allTournamentsLinePrefab).GetComponent<AllTournamentLine>();
					}
					
					line.UpdateWithTournament(allTournament);
					line.lineDelegate = this;
					line.gameObject.SetActive(true);
					// Names carry the sorted position, e.g. index 3 gives "003 - TournamentLine".
					line.gameObject.transform.name = (i).ToString("000") + " - TournamentLine";
				}
				// Asks the grid to lay out the rows again.
				mainGrid.repositionNow = true;
			
		}
	}
	
	public void UpdateMyTournamentsView(bool instant, bool forceUpdateFromServer = false) {
		
		UIGrid mainGrid = myTournamentsGrid;
		
		List<TournamentLine> reusableLines = GetReusableLinesGridView(mainGrid);
		GetMyTournamentsResult myTournamentsResult = TournamentsManager.Instance.myTournamentsResult;
		
		if (myTournamentsResult == null || forceUpdateFromServer) {
			
			Debug.Log("updating myTournamentsResult");
			if (myTournamentsResult == null) {
				myTournamentsLoadingController.ShowLoadingContainer(!instant);
			}
			
			TournamentsManager.Instance.UpdateMyTournaments(OnMyTournamentsUpdate);
		}
		else {
			
			myTournamentsLoadingController.HideLoadingContainer(!instant);
			List<MyTournament> tournaments = myTournamentsResult.userTournaments;
			for (int i = 0; i < tournaments.Count; ++i) {
				MyTournament t = tournaments[i];
				
				
				MyTournamentLine line = null;
				
				if (reusableLines.Count > 0) {
					line = reusableLines[0] as MyTournamentLine;
					reusableLines.RemoveAt(0);
					mainGrid.AddChild(line.transform);
				}
				else {
					line = NGUITools.AddChild(mainGrid.gameObject, myTournamentsLinePrefab).GetComponent<MyTournamentLine>();
				}
				
				line.UpdateWithMyTournament(t);
				line.gameObject.SetActive(true);
				// Named by the tournament's own order value rather than its position in the list.
				line.gameObject.transform.name = (t.order).ToString("000") + " - MyTournamentLine";
				line.lineDelegate = this;
			}
			
			mainGrid.repositionNow = true;
			
			// The all-tournaments tab is refreshed too, so its rows are built even while that tab
			// is hidden.
			UpdateAllTournamentsView(false);
		}
		
	}
	
	
	
	// UPDATE MY TOURNAMENTS CALLBACK
	
	public void OnAllTournamentsUpdate(bool success) {
		if (!success) {
			Debug.LogError("failed to update allTournaments");
		}
		else {
			UpdateAllTournamentsView(false);
		}
		
	}
	
	public void OnMyTournamentsUpdate(bool success) {
		if (!success) {
			Debug.LogError("failed to update allTournaments");
		}
		else {
			UpdateMyTournamentsView(false);
		}
		
	}
	
	
	// AllTournamentLine CALLBACKS
	
	public void AllTournamentLineJoinButtonPressed(AllTournamentLine line) {	
		Debug.LogWarning("JoinButtonPressed for line tournament: " + line.tournament);
		
		GlobalPopups.ShowJoinTournamentPopup(line.tournament);
	}
	
	public void AllTournamentLineEnterButtonPressed(AllTournamentLine line) {
		Debug.LogWarning("EnterButtonPressed for line tournament: " + line.tournament);
		// Entering from this tab uses the user's entry attached to the tournament.
		EnterTournamentAndDownloadIfNeeded(line.tournament.myTournament.tournamentID, line.tournament.myTournament.roomID, line.tournament.myTournament.gameTypeID, line);
		
	}
	
	public void AllTournamentLineCountdownEnded(AllTournamentLine line) {
		Debug.LogWarning("countdown ended for line tournament: " + line.tournament);
		// Forces a server refresh so the list can drop the tournament that just locked out,
		// subject to the manager's 30-second cache.
		UpdateAllTournamentsView(false, true);
	}
	
	
	// MyTournamentLine callbacks
	public void MyTournamentLineCompletedButtonPressed(MyTournamentLine line) {
		Debug.LogWarning("CompletedButtonPressed for line tournament: " + line.myTournament);	
		EnterTournamentAndDownloadIfNeeded(line.myTournament.tournamentID, line.myTournament.roomID, line.myTournament.gameTypeID, line);
	}
	
	public void MyTournamentLineResultsButtonPressed(MyTournamentLine line) {
		Debug.LogWarning("ResultsButtonPressed for line tournament: " + line.myTournament);
		
		GlobalPopups.ShowTournamentWinnersPopup(line.myTournament.roomID, line.myTournament.gameTypeID);
	}
	
	public void MyTournamentLineNowPlayingPressed(MyTournamentLine line) {
		Debug.LogWarning("NowPlayingPressed for line tournament: " + line.myTournament);
		EnterTournamentAndDownloadIfNeeded(line.myTournament.tournamentID, line.myTournament.roomID, line.myTournament.gameTypeID, line);
		
	}
	
	//TournamentLine callbacks
	public void TournamentLineCompletedDownload(TournamentLine line, bool success) {
		
		// Called once the row's machine download ends; it enters the tournament only when the
		// download succeeded.
		if (!success) {
			return;
		}
		// The row type decides where the tournament and room IDs are read from.
		if (line is MyTournamentLine) {
			MyTournamentLine myLine = line as MyTournamentLine;
			EnterTournament(myLine.myTournament.tournamentID, myLine.myTournament.roomID, myLine.myTournament.gameTypeID);
		}
		else if (line is AllTournamentLine) {
			AllTournamentLine allLine = line as AllTournamentLine;
			
			if (allLine.tournament.myTournament != null) {	//safety check
				EnterTournament(allLine.tournament.myTournament.tournamentID, allLine.tournament.myTournament.roomID, allLine.tournament.myTournament.gameTypeID);
			}
			else {
				GlobalPopups.ShowJoinTournamentPopup(allLine.tournament);	//fallback	
			}
		}	
		else {
			Debug.LogError("unrecognized type for line" + line);
		}
	}
	
	// EnterTournament
	
	public void EnterTournamentAndDownloadIfNeeded(string tournamentID, string tournamentRoomID, MachineType gameTypeID, TournamentLine line = null ) {
		
		if (tournamentID == null || tournamentRoomID == null) {
			Debug.LogError("missing tournament data");
			return;
		}
		
		LobbySceneController lsc = GameObject.Find("LobbySceneController").GetComponent<LobbySceneController>();
		if (lsc == null) {
			Debug.LogError("LobbySceneController not found");
			return;
		}
		
		LobbyElement lobbyElement = lsc.lobbyDepthManager.LobbyElementForMachineType(gameTypeID);
		
		if (lobbyElement == null) {
			Debug.LogError("targetLobbyElement not found");
			return;
		}
		
		if (!lobbyElement.IsDownloadedMachine()) {
			Debug.LogWarning ("the machine is not downloaded");
			// The row is the download delegate: its OnDownloadEnded leads to
			// TournamentLineCompletedDownload, which then calls EnterTournament, so entering waits
			// for the download.
			lobbyElement.DownloadAndCacheNotifiyingDelegate(line);
		} else {
			
			EnterTournament(tournamentID, tournamentRoomID, gameTypeID);
		}
	}
	
	private void EnterTournament(string tournamentID, string tournamentRoomID, MachineType gameTypeID) {
		// Only one enter request runs at a time; taps while it is waiting are dropped.
		if (enteringTournament) {
			Debug.LogWarning("already enteringTournament");
			return;
		}
		
		if (tournamentID == null || tournamentRoomID == null) {
			Debug.LogError("missing tournament data");
			return;
		}
		
		enteringTournament = true;
		enterTournamentResult = null;
		// Set past the guard, so a tap while a request is pending keeps the machine its reply opens.
		targetLobbyElement = GameObject.Find("LobbySceneController").GetComponent<LobbySceneController>().lobbyDepthManager.LobbyElementForMachineType(gameTypeID);
		
		// The reply goes to EnterTournamentSuccess or EnterTournamentFailure, and both clear
		// enteringTournament.
		Connection.Instance.EnterTournament(EnterTournamentSuccess, EnterTournamentFailure, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId, tournamentRoomID);
	}
	
	private void EnterTournamentSuccess(WWW www) {
		enteringTournament = false;
		
		string result = Encoding.UTF8.GetString(www.bytes);
		TournamentEnterResult tournamentEnterResult = new TournamentEnterResult(result);
		
		// A reply that fails to parse, or one without a room, goes through the failure path with
		// error 0, which shows the generic error popup.
		if (!tournamentEnterResult.isValid || tournamentEnterResult.room == null) {
			
			Debug.LogError("Invalid Enter result: " + tournamentEnterResult);
			EnterTournamentFailure(www, 0);
			return;
		}
		
		enterTournamentResult = tournamentEnterResult;
		
		bool ok = false;
		
		// Only OK opens the machine. The other known statuses show their own popup, and an unknown
		// status only logs.
		switch (tournamentEnterResult.enterTournamentStatus) {

			   case EnterTournamentStatus.NotEnoughCash:
			{
			      GlobalPopups.ShowOutOfCoinsPopup(null);
			}
			break;
			case EnterTournamentStatus.Ended:
			{
			      GlobalPopups.ShowGenericErrorPopup(StringUtils.TournamentEnded, false, null, true);
			}
			break;
			
			case EnterTournamentStatus.OK:
			{
			      ok = true;
			}
			break;
			default:
			{
			      Debug.LogError("Unrecognized EnterTournamentStatus: " + tournamentEnterResult.enterTournamentStatus);
			      return;
			}
		}
		
		if (ok) {
			// The room is handed to the slot selection controller before the machine opens.
			IZSingleton<SlotSelectionController>.Instance.tournamentRoom = tournamentEnterResult.room;
			
			OpenTargetSlotMachine();
		}		
	}

	
	private void EnterTournamentFailure(WWW www, int parsedError) {
		Debug.LogError("EnterTournamentFailure" + www.error);
		Debug.LogError("EnterTournamentFailure err" + parsedError);
		enteringTournament = false;
		
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, false, null, true);
	}
	
	private void OpenTargetSlotMachine() {
		// Clicks the stored lobby element's button, then closes all popups and clears the popup
		// queue.
		targetLobbyElement.ClickButton();
		enteringTournament = false;
		PopupManager.Instance.CloseAllAndCleanQueue();
	}
	
}
