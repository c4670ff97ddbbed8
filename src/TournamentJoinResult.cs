/*
 * Parses the reply to joining a tournament: cash balance, startup credit, a JoinTournamentStatus,
 * a room for any status other than the three refusals, and an optional share token. Envelope
 * handling matches the other result types.
 */
using UnityEngine;

public class TournamentJoinResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;
	
	public long cashBalance;
	public long startupCredit;
	public JoinTournamentStatus joinTournamentStatus;
	public TournamentRoom room;
	public string shareToken;
	
	#region Initialization
	
	public TournamentJoinResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public TournamentJoinResult(JSONObject obj)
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
		startupCredit = (long)(data["StartupCredit"].n);
		joinTournamentStatus = (JoinTournamentStatus)((int)data["JoinTournamentStatus"].n);

		// NotEnoughCash, Locked and AlreadyJoined only log a warning and leave room null; every
		// other status reads Room.
		switch (joinTournamentStatus)
		{
		case JoinTournamentStatus.NotEnoughCash:
		case JoinTournamentStatus.Locked:
		case JoinTournamentStatus.AlreadyJoined:
			UnityEngine.Debug.LogWarning("the joinTournamentStatus is" + joinTournamentStatus);
			break;
		default:
        	JSONObject roomObject = data["Room"];
        	room = new TournamentRoom(roomObject);
			break;
		}

		// ShareToken falls back to an empty string; isValid is then set true for refusals as well.
		shareToken = Utilities.SafeStringExtraction(data, "ShareToken", string.Empty);
		
		isValid = true;
	}
	
	#endregion
}
