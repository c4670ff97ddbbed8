/*
 * Builds three typed alert lists from a server payload whose "Alerts" array holds key/value
 * groups. Each key is a numeric alert type and each value is a list of alert objects of that type.
 * Each object goes to the matching alert class's constructor, which parses its own fields.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Alerts containers.
/// </summary>
public class AlertsContainer
{
	public List<TournamentEndedAlert> tournamentEndedAlerts;
	public List<TournamentWonAlert> tournamentWonAlerts;
	public List<UserNewGameLevelAlert> userNewGameLevelAlerts;

	/// <summary>
	/// Initializes AlertsContainer.
	/// </summary>
	public AlertsContainer()
	{
		this.tournamentEndedAlerts = new List<TournamentEndedAlert>();
		this.tournamentWonAlerts = new List<TournamentWonAlert>();
		this.userNewGameLevelAlerts = new List<UserNewGameLevelAlert>();
	}

	/// <summary>
	/// Initializes AlertsContainer with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public AlertsContainer(JSONObject data)
	{
		// This constructor skips the parameterless one; InitWithJSONObject creates the lists
		// itself.
		InitWithJSONObject(data);
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		// The lists are rebuilt here, so calling this again replaces earlier alerts instead of
		// appending to them.
		this.tournamentEndedAlerts = new List<TournamentEndedAlert>();
		this.tournamentWonAlerts = new List<TournamentWonAlert>();
		this.userNewGameLevelAlerts = new List<UserNewGameLevelAlert>();

		List<JSONObject> alertsList = data["Alerts"].list;
		foreach (JSONObject alertJSON in alertsList)
		{
			// Any key without a matching case reaches the default branch, and that group's entries
			// are dropped after a warning.
			AlertType alertType = (AlertType)(int)alertJSON["Key"].n;
			List<JSONObject> alertValueList = alertJSON["Value"].list;
			switch (alertType)
			{
				case AlertType.TournamentEnded:
					foreach (JSONObject tourEndJSON in alertValueList)
					{
						this.tournamentEndedAlerts.Add(new TournamentEndedAlert(tourEndJSON));
					}
					break;
				case AlertType.TournamentWon:
					foreach (JSONObject tourWonJSON in alertValueList)
					{
						this.tournamentWonAlerts.Add(new TournamentWonAlert(tourWonJSON));
					}
					break;
				case AlertType.UserNewGameLevel:
					foreach (JSONObject tourNewGameLevelJSON in alertValueList)
					{
						this.userNewGameLevelAlerts.Add(new UserNewGameLevelAlert(tourNewGameLevelJSON));
					}
					break;
				default:
					UnityEngine.Debug.LogWarning("Unhandled alert type: " + alertType);
					break;
			}
		}
	}
}
