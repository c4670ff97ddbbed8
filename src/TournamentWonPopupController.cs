/*
 * Fills the tournament-won popup from the alert in a TournamentWonPopupModel: the machine banner
 * by zero-padded game type id, the rank with an ordinal suffix and the prize as a formatted
 * number.
 */
using UnityEngine;

public class TournamentWonPopupController : MonoBehaviour {

	public UISprite machineBanner;
	public UILabel rankLabel;
	public UILabel prizeLabel;

	public void UpdateWithModel(PopupModel model)
	{
		TournamentWonPopupModel tournamentModel = model as TournamentWonPopupModel;
		
		TournamentWonAlert tournamentWon = tournamentModel.GetTournamentWonAlert();
		
		int machineIDInt = (int)tournamentWon.gameTypeID;
		machineBanner.spriteName = machineIDInt.ToString("000")+"-GameBanner";
		
		rankLabel.text = StringUtils.AddOrdinal(tournamentWon.rank);
		prizeLabel.text = StringUtils.FormatNumberToString(tournamentWon.prize);
	}
	
	
}
