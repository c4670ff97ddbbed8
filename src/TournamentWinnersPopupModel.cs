using System;
using UnityEngine;

/// <summary>
/// Data for the winners popup, identified by room ID and machine type.
/// </summary>
public class TournamentWinnersPopupModel : PopupModel {
	
	public string tournamentRoomID;
	public MachineType tournamentMachine;
	
	public TournamentWinnersPopupModel(long popupID, string tournamentRoomID, MachineType machineType, PopupType type = PopupType.TournamentWinners, Action popupOpenedCallback = null, Action popupClosedCallback = null){
		this.popupID = popupID;
		pType = type;
		this.tournamentRoomID = tournamentRoomID;
		this.tournamentMachine = machineType;
		this.popupOpenedCallback = popupOpenedCallback;
		this.popupClosedCallback = popupClosedCallback;
	}
}
