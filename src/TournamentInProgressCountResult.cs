/*
 * Reads the number of tournaments in progress from a server reply. The outer Error and Status are
 * kept, and a missing Data or non-Success status leaves tournamentsCount at 0 and isValid false.
 */
using UnityEngine;

public class TournamentInProgressCountResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public int tournamentsCount;

	#region Initialization
	
	public TournamentInProgressCountResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public TournamentInProgressCountResult(JSONObject obj)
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
	
	/// <summary>
	/// Only this method sets tournamentsCount, and it sets isValid once the count is read.
	/// </summary>
	public void InitWithJSONObject(JSONObject data)
	{
		// The number is cast to int, so 3.0 gives 3.
		tournamentsCount = (int)data["TournamentsCount"].n;
		isValid = true;
	}
	
	#endregion
}
