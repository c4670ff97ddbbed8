/*
 * Static helpers that build popup models and queue them with PopupManager.AddPopup. Most popups
 * get a random id unless an alert or room id supplies one, and a few use fixed ids. The generic
 * error, forced update and tournament winners popups are queued with true as the second argument;
 * the others use false. Confirm actions are attached either through constructor arguments or
 * through popupConfirmedCallback.
 */
using UnityEngine;
using System;

public static class GlobalPopups
{
    private static Action tempConfirmedOperations;
    private static Action tempCancelledOperations;
    private static Action tempWhateverOperations;
    private static Action tempClosedOperations;
    
    #region ERROR POPUPS
    public static void ShowGenericErrorPopup(string message = "", bool forceRestart = false,
        Action onPopupClose = null, bool forceAsFirst = true)
    {
        // An empty message falls back to StringUtils.ErrorOpsMessage.
        string text = message.Equals (string.Empty)? StringUtils.ErrorOpsMessage : message;
        Action confirmedOperation;

        // With forceRestart, the restart replaces onPopupClose, so that callback is not run.
        if(forceRestart)
        {
            confirmedOperation = delegate {
                Utilities.RestartApplication();
            };
        }
        else
        {
            confirmedOperation = onPopupClose;
        }

		long errorId = 4538;
        // A fixed id is used here, so every generic error popup shares one id.
        PopupModel popup = new PopupModel(errorId,text, "OK", "defaultPopupImage", null, PopupType.Default, null, confirmedOperation);
        IZSingleton<PopupManager>.Instance.AddPopup(popup, forceAsFirst);
    }

    #endregion

    #region OUT OF COIN POPUPS

    public static void ShowOutOfCoinsPopup(Action popupConfirmedCallback = null)
    {
        // Random.Range with int bounds excludes the upper bound, so ids fall in 100 to 99998.
        long id = UnityEngine.Random.Range(100, 99999);
        PopupModel popup = new PopupModel(id, StringUtils.OutOfCoins, PopupType.Default, IZSingleton<PopupManager>.Instance.outOfCoinsSound, null, null);
        popup.popupConfirmedCallback = popupConfirmedCallback;
        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
    }

    public static void ShowOutOfGoldsPopup(Action popupConfirmedCallback = null)
    {
        long id = UnityEngine.Random.Range(100, 99999);
        PopupModel popup = new PopupModel(id, StringUtils.NotEnoughGold, PopupType.Default, IZSingleton<PopupManager>.Instance.needGoldSound, null, null);
        popup.popupConfirmedCallback = popupConfirmedCallback;
        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);        
    }
    
    #endregion
    
    #region UPDATE APP POPUPS
    


    
     
    public static void ShowForceUpdatePopup() 
    {
        // Chooses the store by running platform: the iPhone player opens the App Store link built
        // from itunesID, and every other platform opens the market link built from androidPackage.
        Action confirmedCallback = delegate {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                Application.OpenURL("itms-apps://itunes.apple.com/app/id" + GlobalConfig.itunesID);
            else
                Application.OpenURL("market://details?id=" + GlobalConfig.androidPackage);
        };
         
        PopupModel popupModel = new PopupModel(8128374, PopupType.ForcedUpdate, null, null, null);    
        popupModel.popupConfirmedCallback = confirmedCallback;
        IZSingleton<PopupManager>.Instance.AddPopup(popupModel, true);        
    }

    public static void ShowRateAppPopupIfNecessary()
    {
        // Only forwards to RatePopupManager, which decides whether to show anything.
        RatePopupManager.ShowRateAppPopupIfNecessary();            
    }
    
    #endregion

    #region Tournament Popups

    public static void ShowJoinTournamentPopup(Tournament tournament) 
    {
        long id = UnityEngine.Random.Range(100, 99999);
        PopupModel popup = new PopupModel(id, tournament, PopupType.TournamentJoin, null, null);
        popup.mustStopTime = false;
        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
    }

    public static void ShowTournamentEndedPopup(TournamentEndedAlert alert) 
    {
        long id = UnityEngine.Random.Range(100, 99999);
        
        // When present, the alert's id replaces the random one, so the popup carries the alert's
        // id.
        if(alert != null) {
            id = alert.AlertIDLong;
        }

        // The last delegate sends the "tournament.ended" analytics event; when it runs depends on
        // the popup model.
        TournamentEndedPopupModel popup = new TournamentEndedPopupModel(id, null, alert, PopupType.TournamentEnded, null,
                                                                        delegate {
                                                                            Analytics.SendGenericEvent("tournament.ended");
                                                                        });
        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
    }

    public static void ShowTournamentWonPopup(TournamentWonAlert alert) 
    {
        long id = UnityEngine.Random.Range(100, 99999);

        if(alert != null) {
            id = alert.AlertIDLong;
        }

        // Same pattern as the ended popup, adding PopupManager's tournamentWonSound and a
        // "tournament.won" event.
        TournamentWonPopupModel popup = new TournamentWonPopupModel(id, null, alert,IZSingleton<PopupManager>.Instance.tournamentWonSound, PopupType.TournamentWon, null,
                                                                    delegate {
                                                                            Analytics.SendGenericEvent("tournament.won");
                                                                        });
        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
    }

    public static void ShowTournamentWinnersPopup(string roomID, MachineType machineType) 
    {
        // A null room id is logged and no popup is queued.
        if(roomID == null) {
            Debug.LogError("invalid roomID");
            return;
        }

        long id = UnityEngine.Random.Range(100, 99999);
        
        if(roomID != null) {
            // A numeric room id such as "12345" becomes the popup id; if parsing fails, TryParse
            // sets id to 0 and the random value is lost.
            long.TryParse(roomID, out id);
        }
        
        TournamentWinnersPopupModel popup = new TournamentWinnersPopupModel(id, roomID, machineType, PopupType.TournamentWinners, null, null);
        IZSingleton<PopupManager>.Instance.AddPopup(popup, true);
    }

    public static void ShowTournamentCompletedPopup(MachineType machineType, long totalScore, Action popupConfirmedCallback) 
    {
        // A fixed id is used, so every completed popup shares one id.
        long id = 666666L;
        TournamentCompletedPopupModel popup = new TournamentCompletedPopupModel(id, machineType, totalScore, PopupType.TournamentCompleted, null, null);
        popup.popupConfirmedCallback = popupConfirmedCallback;

        IZSingleton<PopupManager>.Instance.AddPopup(popup, false);

    }

    #endregion
}
