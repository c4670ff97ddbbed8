using System;
using UnityEngine;

public class MyTournament
{
	/// <summary>
	/// The tournament ID.
	/// </summary>
	public string tournamentID;
	public string roomID;
	/// <summary>
	/// The status.
	/// </summary>
	public TournamentStatus status;
	/// <summary>
	/// Null when CompletionTime fails to parse; a positive countdown replaces it anyway.
	/// </summary>
	public DateTime? completeTime = null;
	/// <summary>
	/// The game level ID.
	/// </summary>
	public string gameLevelID;
	/// <summary>
	/// The game type ID.
	/// </summary>
	public MachineType gameTypeID;
	public string displayName;
	public long availableCredits;
	public int rank;
	public long millisecondsToCompleteTime;

	public bool isValid;
	public int order;

	/// <summary>
	/// Initializes MyTournament with JSON Object.
	/// </summary>
	/// <param name="obj">JSON Object.</param>
	public MyTournament(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		isValid = false;
		bool pk   = false;

		status   = (TournamentStatus) (int) data["TournamentStatus"].n;

		DateTime completeTime1;
		string   date   = data["CompletionTime"].str;
		if (!TryParseDate(date, out completeTime1))
		{
			completeTime = null;
			// The instance is marked invalid when the date fails to parse, even if the countdown
			// later supplies a time.
			pk   = true;
			Debug.LogError("couldn't parse CompletionTime: " + date);
		}
		else
		{
			completeTime = completeTime1;
		}

		millisecondsToCompleteTime = (long)data["MillisToCompleteTime"].n;
		// A positive countdown wins over the parsed date and counts from local UTC now, for
		// example 60000 gives now plus one minute.
		if (millisecondsToCompleteTime > 0)
		{
			completeTime = System.DateTime.UtcNow + System.TimeSpan.FromMilliseconds(millisecondsToCompleteTime);
		}

		gameLevelID        = data["GameLevelID"].originalNumber;
		gameTypeID         = (MachineType) (int) data["GameTypeID"].n;

		tournamentID       = data["TournamentID"].originalNumber;
		roomID             = data["RoomID"].originalNumber;
		
		displayName        = data["Name"].str;
		availableCredits   = (long)data["AvailableCredits"].n;
		rank               = (int)data["Rank"].n;

		// Valid only when CompletionTime parsed.
		this.isValid       = !pk;
	}

	/// <summary>
	/// Returns data of my tournament for reporting purposes.
	/// </summary>
	/// <returns>Data of my tournament.</returns>
	public override string ToString()
	{
		return "[MyTournament] status:" + status + "\n{rank: " + this.rank + "}\n{gameTypeID: " + this.gameTypeID + "}";
	}

	private bool TryParseDate(string dateString, out DateTime result)
	{
		DateTime res = DateTime.MinValue;
		bool parsed  = StringUtils.TryParseTournamentDate(dateString, out res);
		result = res;
		return parsed;
	}
}
