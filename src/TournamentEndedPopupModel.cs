/*
 * Holds the data for the tournament-ended popup, built from a tournament and its ended alert. Rank
 * and machine are copied out of the alert, and the alert is also kept in the base field so
 * GetTournamentEndedAlert can cast it back.
 */
using System;
using UnityEngine;

public class TournamentEndedPopupModel : PopupModel {
	
	public int rank;
	public MachineType tournamentMachine;
	
	public TournamentEndedPopupModel(long popupID, Tournament tournament, TournamentEndedAlert tournamentEndedAlert, PopupType type = PopupType.TournamentEnded, Action popupOpenedCallback = null, Action popupClosedCallback = null){
		this.popupID = popupID;
		pType = type;
		this.tournament = tournament;
		this.alert = tournamentEndedAlert;
		this.rank = tournamentEndedAlert.rank;
		this.tournamentMachine = tournamentEndedAlert.gameTypeID;
		this.popupOpenedCallback = popupOpenedCallback;
		this.popupClosedCallback = popupClosedCallback;
		mustStopTime = false;
	}
	
	public TournamentEndedAlert GetTournamentEndedAlert() {
		return alert as TournamentEndedAlert;
	}

}
