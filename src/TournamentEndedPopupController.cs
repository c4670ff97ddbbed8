/*
 * Fills the tournament-ended popup from the alert in a TournamentEndedPopupModel: machine banner
 * and the rank with an ordinal suffix. The alert and machine id are kept so ShowTournamentResults
 * can open the winners popup for the alert's room.
 */
using UnityEngine;

public class TournamentEndedPopupController : MonoBehaviour {

	public UISprite machineBanner;
	public UILabel rankLabel;
	public UIButton viewResultsButton;
	
	private TournamentEndedAlert tournamentEndedAlert;
	private int gameTypeInt;
	
	public void UpdateWithModel(PopupModel model)
	{
		TournamentEndedPopupModel tournamentModel = model as TournamentEndedPopupModel;
		
		tournamentEndedAlert = tournamentModel.GetTournamentEndedAlert();
		
		gameTypeInt = (int)tournamentEndedAlert.gameTypeID;
		
		machineBanner.spriteName = gameTypeInt.ToString("000")+"-GameBanner";
		rankLabel.text = StringUtils.AddOrdinal(tournamentModel.rank);
	}
	
	public void ShowTournamentResults()
	{
		if (tournamentEndedAlert == null)
		{
			Debug.LogError("missing alert");
		}
		
		// The stored machine id is cast back to MachineType for the winners popup.
		GlobalPopups.ShowTournamentWinnersPopup(tournamentEndedAlert.roomID, (MachineType)gameTypeInt);
		
	}
	
}
