/*
 * Builds the popup model shown for a tournament-won alert. The constructor copies rank, machine
 * and prize out of the alert and chains lobby music fades onto the popup's open and close
 * callbacks, so the lobby music dips while the popup is open.
 */
using UnityEngine;
using System;

public class TournamentWonPopupModel: PopupModel
{
	public int rank;
	public long prize;
	public MachineType tournamentMachine;
	public LobbySceneController lobbySceneController;

	public TournamentWonPopupModel(long popupID, Tournament tournament, TournamentWonAlert tournamentWonAlert, AudioClip openingSound, PopupType type = PopupType.TournamentWon, Action popupOpenedCallback = null, Action popupClosedCallback = null)
	{
		this.popupID = popupID;
		pType = type;
		this.tournament = tournament;
        alert = tournamentWonAlert;

		rank = tournamentWonAlert.rank;
		tournamentMachine = tournamentWonAlert.gameTypeID;
		prize = tournamentWonAlert.prize;

		this.popupOpenedCallback = popupOpenedCallback;
		this.popupClosedCallback = popupClosedCallback;
		mustStopTime = false;
		this.openingSound = openingSound;

		// The fades are appended with +=, so they run after any callbacks the caller passed in;
		// with null callbacks they become the only ones.
		this.popupOpenedCallback += FadeOutLobbyMusic;
		this.popupClosedCallback += FadeInLobbyMusic;

		// The controller is looked up once, at construction; if no object with that name exists,
		// the field stays null.
		GameObject lobbySceneControllerGameobject =  GameObject.Find("LobbySceneController");

		if(lobbySceneControllerGameobject != null)
		{
			lobbySceneController = lobbySceneControllerGameobject.GetComponent<LobbySceneController>();
		}
	}

	#region helpers
	public void FadeOutLobbyMusic()
	{
		// Tweens over 1 second to the controller's reduced volume, and only when music is enabled
		// in the profile settings.
		if (ProfileSettingsManager.MusicActive)
			TweenVolume.Begin(lobbySceneController.gameObject, 1, lobbySceneController.backgroundMusicVolumeReduced);
	}

	public void FadeInLobbyMusic()
	{
		if (ProfileSettingsManager.MusicActive)
			TweenVolume.Begin(lobbySceneController.gameObject, 1, lobbySceneController.backgroundMusicVolumeNormal);
	}

	public TournamentWonAlert GetTournamentWonAlert()
	{
		return this.alert as TournamentWonAlert;
	}
	#endregion
}
