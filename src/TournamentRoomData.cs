/*
 * Holds one tournament room's state read from a bare JSON object with no status envelope. Besides
 * the copied fields, it turns the remaining milliseconds into an absolute UTC completion time.
 */
using UnityEngine;

public class TournamentRoomData
{
	public long availableCredits;

	public System.DateTime? completionTime;

	public string gameLevelID;

	public MachineType gameTypeID;

	public string name;

	public int rank;

	public string roomID;

	public TournamentStatus status;

	public string tournamentID;

	public long millisecondsToCompleteTime;

	public bool isValid;

	public TournamentRoomData(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}
	
	public void InitWithJSONObject(JSONObject data)
	{
		isValid = false;
		bool timeParsed = false; 
		
		status = (TournamentStatus)((int)data["TournamentStatus"].n);
		availableCredits = (long)(data["AvailableCredits"].n);
		millisecondsToCompleteTime = (long)(data["MillisToCompleteTime"].n);
		// completionTime counts from the moment of parsing: with MillisToCompleteTime 90000, it is
		// the parse time plus 90 seconds.
		completionTime = System.DateTime.UtcNow + System.TimeSpan.FromMilliseconds(millisecondsToCompleteTime);
		gameLevelID = data["GameLevelID"].originalNumber;
		gameTypeID = (MachineType)((int)data["GameTypeID"].n);
		tournamentID = data["TournamentID"].originalNumber;
		name = data["Name"].str;
		rank = (int)data["Rank"].n;
		roomID = data["RoomID"].originalNumber;

		isValid = !timeParsed;
	}
	
	/// <summary>
	/// Only status, completionTime and gameTypeID appear in the text.
	/// </summary>
	public override string ToString ()
	{
		return ("[TournamentData] status:" + status + "\n" + 
						"{completeTime: " + completionTime + "}\n" +
						"{gameTypeID: " + gameTypeID + "}");
	}

	/// <summary>
	/// Passes the string to StringUtils.TryParseTournamentDate and returns its success flag
	/// together with the parsed value.
	/// </summary>
	private bool TryParseDate(string dateString, out System.DateTime result)
	{
		System.DateTime parsedDate = System.DateTime.MinValue;
		bool success = StringUtils.TryParseTournamentDate(dateString, out parsedDate);
		result = (System.DateTime)parsedDate;
		return success;
	}
}
