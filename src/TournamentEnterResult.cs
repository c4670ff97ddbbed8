/*
 * Parses the reply to entering a tournament: a cash balance and an EnterTournamentStatus, plus a
 * TournamentRoom only when that status is OK. A non-Success status or missing Data leaves isValid
 * false.
 */
using UnityEngine;

public class TournamentEnterResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public long cashBalance;
	public EnterTournamentStatus enterTournamentStatus;
	public TournamentRoom room;

	#region Initialization
	
	public TournamentEnterResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public TournamentEnterResult(JSONObject obj)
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
		cashBalance = (long)(data["CashBalance"].n);
		enterTournamentStatus = (EnterTournamentStatus)((int)data["EnterTournamentStatus"].n);

		// For any other status, room stays null while isValid is still set true, so a valid result
		// can carry a null room.
		if (enterTournamentStatus == EnterTournamentStatus.OK)
		{
			JSONObject roomObject = data["Room"];
			room = new TournamentRoom(roomObject);
		}
		
		isValid = true;
	}
	
	#endregion
}
