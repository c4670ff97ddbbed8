using System;
using UnityEngine;

/// <summary>
/// New game level alert.
/// </summary>
public class UserNewGameLevelAlert : TournamentAlert
{
	/// <summary>
	/// Initializes UserNewGameLevelAlert.
	/// </summary>
	public UserNewGameLevelAlert(JSONObject jsonObj)
	{
		// Shares the tournament alert fields; nothing of its own is read.
		alertType = AlertType.UserNewGameLevel;
		InitWithJSONObject(jsonObj);
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public override void InitWithJSONObject(JSONObject data)
	{
		base.InitWithJSONObject(data);
		// Logs an error on every parse while the class reads no fields of its own.
		Debug.LogError("missing implementation");
	}
}
