/*
 * Holds the data for the tournament-completed popup: the constructor fills the base popup fields,
 * the total score and the machine, and leaves mustStopTime false.
 */
using System;
using UnityEngine;

public class TournamentCompletedPopupModel : PopupModel {
	
	public long totalScore;
	public MachineType tournamentMachine;
	
	public TournamentCompletedPopupModel(long popupID, MachineType machineType, long totalScore, PopupType type = PopupType.TournamentCompleted, Action popupOpenedCallback = null, Action popupClosedCallback = null){
		this.popupID = popupID;
		pType = type;
		this.totalScore = totalScore;
		this.tournamentMachine = machineType;
		this.popupOpenedCallback = popupOpenedCallback;
		this.popupClosedCallback = popupClosedCallback;
		mustStopTime = false;
	}
}
