/*
 * Parses a tournament's results: prize pool, room and tournament ids, status and a participant
 * list, all read from a Results object nested inside Data. The outer Error and Status are checked
 * first, as in the other result types.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;
	
	public List<TournamentParticipant> participants; 
	public long prizePool;
	public string roomID;
	public TournamentStatus tournamentStatus;
	public string tournamentID;
	
	#region Initialization
	
	public TournamentResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public TournamentResult(JSONObject obj)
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
	
	public void InitWithJSONObject(JSONObject jsonObject)
	{
		isValid = false;
		// The fields sit one level below Data, under Results, so this method expects the Data
		// object and not the Results object.
		JSONObject data = jsonObject["Results"];
		prizePool = (long)(data["PrizePool"].n);
		roomID = data["RoomID"].originalNumber;
		tournamentStatus = (TournamentStatus)((int)data["TournamentStatus"].n);
		tournamentID =  data["TournamentID"].originalNumber;

		List<JSONObject> participantsData = data["Participants"].list;
		// Participants keep the server's order, one TournamentParticipant per entry; isValid is
		// set only after all of them are built.
		participants = new List<TournamentParticipant>();

		foreach (JSONObject participantData in participantsData)
		{
			participants.Add(new TournamentParticipant(participantData));
		}
		
		isValid = true;
	}
	

	#endregion
}
