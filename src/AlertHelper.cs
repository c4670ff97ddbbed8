/*
 * Queues alert acceptances and sends them to the server one at a time, and fetches the alert list
 * at most once per 60 seconds to turn alerts not yet accepted into popups. AcceptAlert queues a
 * request and records its ID, and AcceptNextAlert dequeues only when no request is in flight. Each
 * success or failure handler clears the working flag and pulls the next item, so the queue drains
 * in order. UpdateAlertsAndShowPopups either fetches fresh alerts or reuses the cached container,
 * and both paths end in AddAlertsToPopupQueue. Reset restores all shared state, and the
 * constructor relies on it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AlertHelper
{
	// queues
	Queue<AcceptAlertParameters> toBeAcceptedAlerts;			// queue to keep track of alerts to be accepted
	HashSet<string> acceptedAlertsIDs;							// all the alertIDs accepted this session - cleared on Reset

	// update and accept alerts
	DateTime lastAlertsUpdate = DateTime.MinValue;				// initially it forces a first update
	TimeSpan alertUpdateTimeSpan = new TimeSpan(0, 0, 60);		// at every 60 seconds...

	// delegates
	public List<AlertAcceptResponseDelegate> acceptedAlertDelegates;

	// local alerts
	AlertsContainer newAlerts;

	// other
	public bool canShowAlertPopups;
	/// <summary>
	/// True from sending an accept request until its success or failure handler runs, so only one
	/// accept is ever in flight.
	/// </summary>
	bool working;
	/// <summary>
	/// Blocks a second fetch while one is pending; both GetAlerts handlers clear it.
	/// </summary>
	bool updatingAlerts;

	// ======================================
	// Constructor and accessors			
	// ======================================
	public AlertHelper()
	{
		// Reset creates every collection, so the instance is usable right after construction.
		Reset();
	}

	// returns if a given alertID has been accepted this session
	public bool IsAcceptedAlertDuringCurrentSession(string alertID)
	{
		return acceptedAlertsIDs.Contains(alertID);
	}

	// ======================================
	// Interface methods
	// ======================================
	public void AcceptAlert(string token = "VFTestUser", string appUserID = "1", string alertID = "1", Action<AcceptAlertResult, bool> acceptCallback = null)
	{
		// A repeated ID is still queued, so it reaches the server again and its callback still
		// runs.
		toBeAcceptedAlerts.Enqueue( new AcceptAlertParameters(token, appUserID, alertID, acceptCallback) );

		if(acceptedAlertsIDs.Contains(alertID))
		{
			Debug.LogWarning("Accepting alert " + alertID + " multiple times");	// just for debug purpose
		}
		else
		{
			// The ID is recorded when the request is queued, not when the server replies;
			// AddAlertsToPopupQueue and IsAcceptedAlertDuringCurrentSession read this set.
			acceptedAlertsIDs.Add(alertID);
		}

		// If a request is already in flight this does nothing, and the new item waits until that
		// request's handler calls AcceptNextAlert.
		AcceptNextAlert();
	}

	/// <summary>
	/// Replacing acceptedAlertDelegates drops every registered listener, so listeners must register
	/// again after a Reset; lastAlertsUpdate at MinValue makes the next UpdateAlerts fetch from the
	/// server.
	/// </summary>
	public void Reset()
	{
		acceptedAlertsIDs = new HashSet<string>();
		toBeAcceptedAlerts = new Queue<AcceptAlertParameters>();
		acceptedAlertDelegates = new List<AlertAcceptResponseDelegate>();
		newAlerts = new AlertsContainer();
		lastAlertsUpdate = DateTime.MinValue;	// Initially it forces a first update
		currentAlertParams = null;
		working = false;
		updatingAlerts = false;
		canShowAlertPopups = false;
	}

	public void UpdateWithPlayingUser(PlayingUser playingUser)
	{
		// A user with no alerts leaves the cache and its timestamp unchanged, so the old 60-second
		// window still applies.
		if(playingUser.alerts != null)
		{
			newAlerts = playingUser.alerts;
			// Stamping the time lets UpdateAlerts reuse these alerts for the next 60 seconds
			// instead of fetching.
			lastAlertsUpdate = DateTime.Now;
			Debug.Log("updated alerts using the playing user");
		}
	}

	// ======================================
	// Alert accepting						
	// ======================================
	void AcceptNextAlert()
	{
		if(! working)	// we work only on one alert at a time
		{
			if(toBeAcceptedAlerts.Count > 0)
			{
				AcceptAlertParameters alertParams = toBeAcceptedAlerts.Dequeue();
				AcceptAlertOnServer(alertParams);
			}
			else // no more alerts to be accepted
			{
				Debug.Log("End of alerts that need to be accepted");
				currentAlertParams = null;
			}
		}
	}

	// ======================================
	// Alert accept server communication						
	// ======================================
	AcceptAlertParameters currentAlertParams;

	void AcceptAlertOnServer(AcceptAlertParameters alertParams)
	{
		working = true;
		// The response handlers read the active request from currentAlertParams, which is why only
		// one request may run at a time.
		currentAlertParams = alertParams;

		Connection.Instance.AcceptAlert(AcceptAlertSuccess, AcceptAlertFailure, alertParams.token, alertParams.appUserID, alertParams.alertID);
	}

	void AcceptAlertSuccess(WWW www)
	{
		string jsonString = System.Text.Encoding.UTF8.GetString(www.bytes);
		
		AcceptAlertResult acceptAlertResult = new AcceptAlertResult(jsonString);
		
		// The wallet from the reply is applied before any callback runs, so callbacks see the new
		// balance.
		IZSingleton<UserManager>.Instance.currentUser.UpdateWithWallet(acceptAlertResult.newWallet, false);
		
		// Success is taken from the parsed reply's isValid, so a reply that arrives but does not
		// parse is reported to the callback as a failure.
		CallAcceptedCallbackAndDelegates(acceptAlertResult, acceptAlertResult.isValid);
		
		// working is cleared only after the callbacks return. An AcceptAlert made inside a
		// callback is therefore queued without being sent, and the AcceptNextAlert below picks it
		// up.
		working = false;
		AcceptNextAlert();
	}

	void AcceptAlertFailure(WWW www, int parsedError)
	{
		Debug.LogError("AcceptAlertFailure" + www.error);
		Debug.LogError("AcceptAlertFailure err" + parsedError);
		// A transport failure gives the caller a null result and false; the listeners in
		// acceptedAlertDelegates hear only about successes.
		CallAcceptedCallbackAndDelegates(null, false);

		working = false;
		AcceptNextAlert();
	}

	void CallAcceptedCallbackAndDelegates(AcceptAlertResult result, bool success)
	{
		if(  currentAlertParams.callback != null)
		{
			currentAlertParams.callback(result, success);	// this is the callback defined by who called acceptAlert
		}

		if(success)
		{
			foreach(AlertAcceptResponseDelegate ardel in acceptedAlertDelegates)
			{
				// Null entries in the listener list are skipped, not removed.
				if(ardel != null)
				{
					ardel.OnAlertAcceptedSuccess(result);
				}
			}
		}
	}

	// ======================================
	// show alert stuffs								
	// ======================================
	public void UpdateAlertsAndShowPopups()
	{
		canShowAlertPopups = true;
		UpdateAlerts();
	}

	void UpdateAlerts()
	{
		TimeSpan timeDif = DateTime.Now - lastAlertsUpdate;
		// If at least 60 seconds have passed, a fetch starts; this is always the case after Reset,
		// because lastAlertsUpdate is MinValue. At 30 seconds the cached alerts are shown instead.
		if ( alertUpdateTimeSpan.CompareTo(timeDif) <= 0 )
		{
			// When a fetch is already pending this call does nothing, and that fetch's success
			// path shows the popups.
			if ( ! updatingAlerts )
				GetAlerts();
		}
		else
		{
			Debug.Log("no need to update alerts, last update: "+lastAlertsUpdate);
			AddAlertsToPopupQueue();
		}
	}

	void AddAlertsToPopupQueue()
	{
		if ( newAlerts == null )
		{
			Debug.LogError("no newAlerts obj");
			return;
		}

		// Convert NEW alerts into popups
		// ADDING TOURNAMENTS ALERTS
		foreach(TournamentWonAlert tw_alert in newAlerts.tournamentWonAlerts)
		{
			// Each list is filtered the same way: an ID already in acceptedAlertsIDs gets no
			// popup, so a cached list still holding an accepted alert does not show it again.
			if( ! acceptedAlertsIDs.Contains(tw_alert.alertID) )
			{
				GlobalPopups.ShowTournamentWonPopup(tw_alert);
			}
			else
			{
				Debug.LogWarning("Avoiding to show alert: "+tw_alert+"\nbecause already acceptedAlertsIDs IsAcceptedAlertDuringCurrentSession this session");
			}
		}
		
		foreach(TournamentEndedAlert te_alert in newAlerts.tournamentEndedAlerts)
		{
			if( ! acceptedAlertsIDs.Contains(te_alert.alertID) )
			{
				GlobalPopups.ShowTournamentEndedPopup(te_alert);
			}
			else
			{
				Debug.LogWarning("Avoiding to show alert: "+te_alert+"\nbecause already acceptedAlertsIDs IsAcceptedAlertDuringCurrentSession this session");
			}
		}
		
		foreach(UserNewGameLevelAlert ngl_alert in newAlerts.userNewGameLevelAlerts)
		{
			if( ! acceptedAlertsIDs.Contains(ngl_alert.alertID) )
			{
				Debug.LogError("missing implementation");
			}
			else
			{
				Debug.LogWarning("Avoiding to show alert: "+ngl_alert+"\nbecause already acceptedAlertsIDs IsAcceptedAlertDuringCurrentSession this session");
			}
		}
	}

	// ======================================
	// alert loading stuffs
	// ======================================
	void GetAlerts()
	{
		updatingAlerts = true;
		User user = IZSingleton<UserManager>.Instance.currentUser;
		// Uses the current user's token and ID and asks for every alert type.
		Connection.Instance.GetAlerts(GetAlertsSuccess, GetAlertsFailure, user.appToken, user.userId, AlertType.All);
	}
	
	void GetAlertsSuccess(WWW www)
	{
		string jsonString = System.Text.Encoding.UTF8.GetString(www.bytes);
		
		GetAlertsResult getAlertsResult = new GetAlertsResult(jsonString);
		
		// check if the result is valid
		if(! getAlertsResult.isValid)
		{
			Debug.LogError("invalid getAlertsResult");
			// A reply that does not parse takes the failure path with code 0, which clears
			// updatingAlerts and keeps the old cache and timestamp.
			GetAlertsFailure(www, 0);
			return;
		}

		// cache alerts data
		lastAlertsUpdate = DateTime.Now;
		newAlerts = getAlertsResult.alerts;
		
		updatingAlerts = false;
		AddAlertsToPopupQueue();
	}
	
	void GetAlertsFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetAlertsFailure" + www.error);
		Debug.LogError("GetAlertsFailure err" + parsedError);
		// No retry is scheduled and the timestamp is unchanged, so the next UpdateAlerts call
		// tries again.
		updatingAlerts = false;
	}
}
