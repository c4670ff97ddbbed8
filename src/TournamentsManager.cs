/*
 * Fetches and caches the all-tournaments and my-tournaments lists for the screens. Each Update
 * call queues its callback. A request is sent only when none is in flight and the cached list is
 * missing or older than 30 seconds; otherwise the queue is answered at once from the cache.
 * Replies store the parsed result and run every queued callback with the outcome. Loading a new
 * level drops the pending callbacks and flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Prefab("TournamentsManager")]
public class TournamentsManager : IZSingleton<TournamentsManager> {
	
	private bool updatingAllTournaments;
	/// <summary>
	/// Callbacks waiting for the next all-tournaments answer; each time it is served, the list is
	/// replaced rather than cleared.
	/// </summary>
	private List<Action<bool>> updateAllTournamentsCallbacks;
	private bool updatingMyTournaments;
	private List<Action<bool>> updateMyTournamentsCallbacks;
	
	public GetAllTournamentsResult allTournamentsResult;
	public GetMyTournamentsResult myTournamentsResult;
	
	/// <summary>
	/// Set when a request starts, not when it returns. Its default value is far in the past, so the
	/// first call always sends a request.
	/// </summary>
	private DateTime lastAllTournamentUpdateTime;
	private DateTime lastMyTournamentUpdateTime;
	private double minTimeBetweenUpdatesInSeconds = 30;
	
	public override void Init() {
		updateAllTournamentsCallbacks = new List<Action<bool>>();
		updateMyTournamentsCallbacks = new List<Action<bool>>();
	}
	
	/// <summary>
	/// After a level load, a request still in flight may later store its result, but the callbacks
	/// queued before the load are gone.
	/// </summary>
	private void OnLevelWasLoaded(int level) {
		Reset();
	}
	
	private void Reset() {
		updatingAllTournaments = false;
		updatingMyTournaments = false;
		updateAllTournamentsCallbacks.Clear();
		updateMyTournamentsCallbacks.Clear();
	}
	
	public void UpdateAllTournaments(Action<bool> callback) {
		if (callback != null) {
			updateAllTournamentsCallbacks.Add(callback);
		}
		
		TimeSpan timeDiff = System.DateTime.Now - lastAllTournamentUpdateTime;
		// Example: with a result fetched at 0 s, a call at 12 s is answered from the cache, and a
		// call at 31 s sends a new request. A call made while a request is in flight only queues
		// its callback.
		if (!updatingAllTournaments && allTournamentsResult != null && timeDiff.TotalSeconds < minTimeBetweenUpdatesInSeconds) {
			CallUpdateAllTournamentsCallbacks(true);
		}
		else if (!updatingAllTournaments) {
			updatingAllTournaments = true;
			lastAllTournamentUpdateTime = DateTime.Now;
			Connection.Instance.GetAllTournaments(UpdateAllTournamentsSuccess, UpdateAllTournamentsFailure, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId);
		}
	}
	
	private void UpdateAllTournamentsSuccess(WWW www) {
		updatingAllTournaments = false;
		string result = Encoding.UTF8.GetString(www.bytes);
		allTournamentsResult = new GetAllTournamentsResult(result);
		CallUpdateAllTournamentsCallbacks(true);
	}
	
	/// <summary>
	/// The previous result is kept. If there was none, the next call requests again; otherwise
	/// calls are served from the old cache until 30 seconds have passed.
	/// </summary>
	private void UpdateAllTournamentsFailure(WWW www, int parsedError) {
		Debug.LogError("UpdateAllTournamentsFailure" + www.error);
		Debug.LogError("UpdateAllTournamentsFailure err" + parsedError);
		updatingAllTournaments = false;
		CallUpdateAllTournamentsCallbacks(false);
	}
	
	private void CallUpdateAllTournamentsCallbacks(bool success) {
		// The waiting callbacks are taken out first, so a callback that calls UpdateAllTournaments
		// again is queued in a new list and served by its own update.
		List<Action<bool>> callbacks = updateAllTournamentsCallbacks;
		updateAllTournamentsCallbacks = new List<Action<bool>>();
		foreach (var callback in callbacks) {
			if (callback != null) {
				callback(success);
			}
		}
	}
	
	public void UpdateMyTournaments(Action<bool> callback){
		if (callback != null) {
			updateMyTournamentsCallbacks.Add(callback);
		}
		
		TimeSpan timeDiff = System.DateTime.Now - lastMyTournamentUpdateTime;
		// Same rules as for all tournaments, using the my-tournaments queue, flag and timestamp.
		if (!updatingMyTournaments && myTournamentsResult != null && timeDiff.TotalSeconds < minTimeBetweenUpdatesInSeconds) {
			CallUpdateMyTournamentsCallbacks(true);
		}
		else if (!updatingMyTournaments) {
			updatingMyTournaments = true;
			lastMyTournamentUpdateTime = DateTime.Now;
			Connection.Instance.GetMyTournaments(UpdateMyTournamentsSuccess, UpdateMyTournamentsFailure, UserManager.Instance.currentUser.appToken, UserManager.Instance.currentUser.userId);
		}
	}
	
	private void UpdateMyTournamentsSuccess(WWW www) {
		updatingMyTournaments = false;
		string result = Encoding.UTF8.GetString(www.bytes);
		myTournamentsResult = new GetMyTournamentsResult(result);
		CallUpdateMyTournamentsCallbacks(true);
	}
	
	private void UpdateMyTournamentsFailure(WWW www, int parsedError) {
		Debug.LogError("UpdateMyTournamentsFailure" + www.error);
		Debug.LogError("UpdateMyTournamentsFailure err" + parsedError);
		updatingMyTournaments = false;
		CallUpdateMyTournamentsCallbacks(false);
	}	
	
	private void CallUpdateMyTournamentsCallbacks(bool success) {
		List<Action<bool>> callbacks = updateMyTournamentsCallbacks;
		updateMyTournamentsCallbacks = new List<Action<bool>>();
		foreach (var callback in callbacks) {
			if (callback != null) {
				callback(success);
			}
		}
	}
	
}
