using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tournament category.
/// </summary>
public class TournamentCategory
{

	private bool isValid;
	public string tournamentCategoryID;
	public string categoryName;
	public List<Tournament> tournaments = new List<Tournament>();



	/// <summary>
	/// Initializes TournamentCategory.
	/// </summary>
	/// <param name="jsonString">JSON String.</param>
	public TournamentCategory(string jsonString)
	{
		InitWithJSONString(jsonString);
	}

	public TournamentCategory(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}
	
	/// <summary>
	/// Inits with JSON string.
	/// </summary>
	/// <param name="jsonString">JSON String.</param>
	public void InitWithJSONString(string jsonString)
	{
		isValid = false;
		JSONObject jsonObject = new JSONObject(jsonString);
		Debug.Log(jsonObject.ToString());

		// Check for global errors (network, server, etc.)
		string error = jsonObject["Error"].str;;
		StatusEnum status = (StatusEnum) (int) jsonObject["Status"].n;
		JSONObject data = jsonObject["Data"];
		// A JSON null Data passes this check and is then read as an empty object.
		if (data == null || status != StatusEnum.Success)
		{
			Debug.LogError(status + " - " + error + "-" + data);
			return;
		}

		InitWithJSONObject(data);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		tournamentCategoryID = data["ID"].originalNumber;
		categoryName        = data["Name"].str;

		// Starts true and turns false if any tournament is invalid; invalid ones are still added.
		bool pk                 = true;
		List<JSONObject> tournaments_      = data["Tournaments"].list;

		tournaments = new List<Tournament>();

		for(int i=0; i < tournaments_.Count; i++) {
			JSONObject tournamentJO  = tournaments_[i];
			Tournament tournament = new Tournament(tournamentJO);
			pk = pk && tournament.isValid;
			// Order is the index in the server list, used to keep that order.
			tournament.order = i;
			tournaments.Add(tournament);
		}
			

		isValid = pk;

	}

	/// <summary>
	/// Returns data of tournament category for reporting purposes.
	/// </summary>
	/// <returns>Data of tournament category.</returns>
	public override string ToString()
	{
		return "[TournamentCategory] tournamentCategoryID:" + tournamentCategoryID +"\n{name: " + categoryName +"\n{tournament count: " + tournaments.Count + "}";
	}

}
