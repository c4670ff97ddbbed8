/*
 * Fills the tournament-completed popup from a TournamentCompletedPopupModel, showing the machine
 * banner by zero-padded machine id and the player's formatted total score.
 */
using UnityEngine;

public class TournamentCompletedPopupController : MonoBehaviour
{
	public UISprite machineBanner;
	public UILabel scoreLabel;

	public void UpdateWithModel(PopupModel model)
	{
		TournamentCompletedPopupModel tournamentModel = model as TournamentCompletedPopupModel;
		
		int machineIDInt = (int)tournamentModel.tournamentMachine;
		machineBanner.spriteName = machineIDInt.ToString("000")+"-GameBanner";
		
		scoreLabel.text = StringUtils.FormatNumberToString(tournamentModel.totalScore);
	}	
}
