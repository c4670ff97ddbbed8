/*
 * Shows the final standings of a tournament room. UpdateWithModel sets the banner and room id and
 * requests the results. On a valid response, UpdateWinnersView fills the grid with one
 * TournamentWinnersLine per participant. loadingResults lets only one request run at a time, and
 * is cleared on success, failure and destroy. Before filling, the grid's existing lines are hidden
 * and reused, other children are removed, and new lines come from the prefab only when reuse runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentWinnersPopupController : MonoBehaviour
{
	public UISprite machineBanner;
	public UIGrid winnersGrid;

	public LoadingAnimationController loadingController;
	public GameObject winnersLinePrefab;
	
	public TournamentResult tournamentResults;
	
	private bool loadingResults;
	
	private string targetRoomID;
	
	void OnDestroy()
	{
		loadingController.StopAnimation();
		
		targetRoomID = null;
		
		loadingResults = false;
	}
	
	public void UpdateWithModel(PopupModel model)
	{
		TournamentWinnersPopupModel tournamentModel = model as TournamentWinnersPopupModel;
		
		int machineIDInt = (int)tournamentModel.tournamentMachine;
		machineBanner.spriteName = machineIDInt.ToString("000")+"-GameBanner";
		
		targetRoomID = tournamentModel.tournamentRoomID;
		
		GetTournamentResults();
	}
	
	#region GetTournamentResults
	private void GetTournamentResults()
	{
		// Without a room id no request is made.
		if ( targetRoomID==null )
		{
			Debug.LogError("Missing roomID");
			return;
		}
		
		if (!loadingResults)
		{
			loadingResults = true;
			
			User user = UserManager.Instance.currentUser;
			
			Connection.Instance.GetTournamentResult(UpdateTournamentResultsSuccess, UpdateTournamentResultsFailure, user.appToken, user.userId, targetRoomID);
		}
	}
	
	public void UpdateTournamentResultsSuccess(WWW www)
	{
		string responseString = System.Text.Encoding.UTF8.GetString(www.bytes);
		TournamentResult tournamentResult = new TournamentResult(responseString);
		
		// An invalid response goes to the failure path with error -1, which clears the loading
		// flag and leaves earlier results untouched.
		if (tournamentResult.isValid == false)
		{
			Debug.LogError("Invalid response for GetTournamentResult");
			UpdateTournamentResultsFailure(www, -1);
			return;
		}
		
		this.tournamentResults = tournamentResult;
		this.loadingResults = false;
		
		UpdateWinnersView();
	}
	
	public void UpdateTournamentResultsFailure(WWW www, int parsedError)
	{
		Debug.LogError("UpdateTournamentResultsFailure" + www.error);
		Debug.LogError("UpdateTournamentResultsFailure err" + parsedError);
		
		loadingResults = false;
	}
	#endregion
	
	#region UpdateView
	public void UpdateWinnersView(bool instant = false)
	{
		UIGrid grid = winnersGrid;
		
		// Existing lines are gathered and hidden first, so while results are missing the old lines
		// stay hidden behind the loading view.
		List<TournamentWinnersLine> reusableLines = GetReusableLinesFromGridView(grid);
		
		// With no results yet, the loading view is shown and a fetch is started. The success
		// callback then calls this method again.
		if (tournamentResults == null)
		{
			Debug.Log("The tournamentResults is null");
			
			loadingController.ShowLoadingContainer(!instant);
			
			GetTournamentResults();
			
			return;
		}
		
		loadingController.HideLoadingContainer(!instant);
		
		for (int i = 0; i < tournamentResults.participants.Count; ++i)
		{
			TournamentParticipant participant = tournamentResults.participants[i];
			
			TournamentWinnersLine nextChild;
			
			if (reusableLines.Count > 0)
			{
				nextChild = reusableLines[0];
				reusableLines.RemoveAt(0);
				
				// Reused lines are added back to the grid before being filled and shown.
				grid.AddChild (nextChild.transform);
			}
			else
			{
				GameObject go = NGUITools.AddChild(grid.gameObject, winnersLinePrefab);
				nextChild = go.GetComponent<TournamentWinnersLine>();
			}
			
			nextChild.UpdateWithParticipant(participant);
			nextChild.gameObject.SetActive(true);
			// Named by zero-padded rank, e.g. rank 3 becomes "003 - TournamentParticipant".
			nextChild.gameObject.transform.name = participant.rank.ToString ("000") + " - TournamentParticipant";
		}
		
		// Reusable lines left over stay hidden. The grid lays out its children again.
		grid.repositionNow = true;
	}
	#endregion
	
	#region Utils
	/// <summary>
	/// Every child with a TournamentWinnersLine is hidden and returned for reuse. Children without
	/// one are removed from the grid.
	/// </summary>
	private List<TournamentWinnersLine> GetReusableLinesFromGridView(UIGrid grid)
	{
		List<Transform> children = grid.GetChildList();
		List<TournamentWinnersLine> reusableLines = new List<TournamentWinnersLine>();
			
		foreach (Transform tieChild in children)
		{
			TournamentWinnersLine nextChild = tieChild.GetComponent<TournamentWinnersLine>();
			
			if (nextChild != null)
			{
				reusableLines.Add (nextChild);
				nextChild.gameObject.SetActive(false);
			}
			else
			{
				grid.RemoveChild(tieChild);
			}
		}		
		
		return reusableLines;
	}
	#endregion
}
