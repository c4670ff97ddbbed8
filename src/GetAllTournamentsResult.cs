/*
 * Turns a server reply into a list of TournamentCategory objects, one per entry of Data's
 * Categories array, in array order. Error and Status come from the outer object, and a failed
 * status or missing Data leaves isValid false.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetAllTournamentsResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public List<TournamentCategory> tournamentCategories;

	#region Initialization
	
	public GetAllTournamentsResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public GetAllTournamentsResult(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	public void InitWithJSONString(string jsonString)
	{
		isValid = false;
		JSONObject json = new JSONObject(jsonString);

		UnityEngine.Debug.Log(json.ToString());
		this.error = json["Error"].str;
		this.status = (StatusEnum)((int)(json["Status"].n));
		JSONObject data = json["Data"];
		if (data == null || status != StatusEnum.Success)
		{
			UnityEngine.Debug.LogError(this.status + " - " + this.error + "-" + data);
			return;
		}
		InitWithJSONObject(data);
	}

	public void InitWithJSONObject(JSONObject data)
	{

		// The list is rebuilt on every call, so calling again replaces earlier categories; an
		// empty Categories array gives an empty list that is still valid.
		tournamentCategories = new List<TournamentCategory>(); 

		List<JSONObject> categories = data["Categories"].list;
		foreach (JSONObject category in categories)
		{
			tournamentCategories.Add(new TournamentCategory(category));
		}

		isValid = true;
	}
	
	#endregion
}
