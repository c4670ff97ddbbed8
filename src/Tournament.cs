/*
 * Holds one tournament listing parsed from a JSON object: status, entry cost, game, rules, prize
 * list and two deadlines, completion and lockout. Each deadline is set to now plus a positive
 * millisecond countdown, or else parsed from a date string. A failed parse clears that deadline
 * and marks the tournament invalid. isLockedOut then compares the status and the lockout deadline
 * with the current UTC time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tournament
{
	/// <summary>
	/// The tournament ID.
	/// </summary>
	public string tournamentID;

	public long entryCost;
	/// <summary>
	/// The game level ID.
	/// </summary>
	public string gameLevelID;
	public MachineType gameTypeID;
	public int maxPlayers;
	/// <summary>
	/// The rules.
	/// </summary>
	public List<string> rules = new List<string>();
	public string settingsName;
	/// <summary>
	/// The status.
	/// </summary>
	public TournamentStatus status;
	public long totalPrizes;
	public DateTime? completeTime = null;
	public long millisecondsToCompleteTime;
	public long millisecondsToLockoutTime;
	public DateTime? lockOutTime = null;
	/// <summary>
	/// The winnings.
	/// </summary>
	public List<long> winnings = new List<long>();

	/// <summary>
	/// False only when a date string needed for a deadline fails to parse. It is cleared at the
	/// start of InitWithJSONObject and set at the end.
	/// </summary>
	public bool isValid;
	public MyTournament    myTournament;
	/// <summary>
	/// Position within the owning category's list; TournamentCategory sets it from the list index.
	/// </summary>
	public int order;
	/// <summary>
	/// Initializes Tournament with JSON Object.
	/// </summary>
	/// <param name="obj">JSON Object.</param>
	public Tournament(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		this.isValid = false;
		// Collects a parse failure from either deadline. It is only ever set to true, so one
		// failure is enough to make the tournament invalid.
		bool pk   = false;

		status   = (TournamentStatus) (int) data["TournamentStatus"].n;
		millisecondsToCompleteTime = (long)data["MillisToCompleteTime"].n;
		millisecondsToLockoutTime = (long)data["MillisToLockOutTime"].n;

		// The countdown wins over the date string. For example, MillisToCompleteTime 90000 gives
		// UtcNow plus 90 s. A value of 0 or below falls back to CompletionTime.
		if (millisecondsToCompleteTime > 0)
		{
			this.completeTime = System.DateTime.UtcNow + System.TimeSpan.FromMilliseconds(millisecondsToCompleteTime);
		}
		else
		{
			DateTime completeTime1;
			string   date   = data["CompletionTime"].str;
			if (!TryParseDate(date, out completeTime1))
			{
				this.completeTime = null;
				pk   = true;
				Debug.LogError("couldn't parse CompletionTime: " + date);
			}
			else
			{
				this.completeTime = completeTime1;
			}
		}

		// Same rule as the completion time, using MillisToLockOutTime or the LockOutTime string.
		if (millisecondsToLockoutTime > 0)
		{
			this.lockOutTime = System.DateTime.UtcNow + System.TimeSpan.FromMilliseconds(millisecondsToLockoutTime);
		}
		else
		{
			DateTime lockOutTime1;
			string   lockOutDate   = data["LockOutTime"].str;
			if (!TryParseDate(lockOutDate, out lockOutTime1))
			{
				this.lockOutTime = null;
				pk   = true;
				Debug.LogError("couldn't parse lockoutTime: " + lockOutDate);
			}
			else
			{
				this.lockOutTime = lockOutTime1;
			}
		}

		entryCost        = (long)data["EntryCost"].n;
		gameLevelID      = data["GameLevelID"].originalNumber;
		gameTypeID       = (MachineType) (int) data["GameTypeID"].n;

		tournamentID     = data["ID"].originalNumber;

		maxPlayers       = (int)data["MaxPlayers"].n;

        List<JSONObject> rules_       = data["Rules"].list;
		// Rules and winnings are rebuilt on each call rather than appended to.
		rules            = new List<string>();
		foreach(JSONObject rule  in rules_)
		{
			rules.Add(rule.str);
		}

		settingsName     = data["SettingsName"].str;
		totalPrizes      = (long)data["TotalPrizes"].n;

        List<JSONObject> winnings_      = data["Winnings"].list;
		this.winnings = new List<long>();
		foreach(JSONObject winning in winnings_)
		{
			// Each winning is read as a number and truncated to long.
			this.winnings.Add((long)winning.n);
		}

		this.isValid = !pk;
	}

	/// <summary>
	/// Returns data of tournament for reporting purposes.
	/// </summary>
	/// <returns>Data of tournament.</returns>
	public override string ToString()
	{
		return "[Tournament] status:" + status + "\n{completeTime: " + this.completeTime + "\n{LockoutTime: " + this.lockOutTime + "}\n{gameTypeID: " + this.gameTypeID + "} Locked: " + this.isLockedOut();
	}

	private bool TryParseDate(string dateString, out DateTime result)
	{
		DateTime res = DateTime.MinValue;
		bool parsed  = StringUtils.TryParseTournamentDate(dateString, out res);
		result = res;
		return parsed;
	}

	/// <summary>
	/// Determines whether this instance is locked out.
	/// </summary>
	/// <returns><c>true</c> if this instance is locked out; otherwise, <c>false</c>.</returns>
	public bool isLockedOut()
	{
		// Starts at 0, so a missing lockout time counts as locked out below, after an error is
		// logged.
		double remainingSeconds = 0.0;
		if (this.lockOutTime != null)
		{
			remainingSeconds = ((DateTime)this.lockOutTime - DateTime.UtcNow).TotalSeconds;
		}
		else
		{
			Debug.LogError("no lockout time");
		}
		// Locked when the status says so or the deadline has passed. A lockout 5 s in the past
		// gives -5, which is true; exactly now gives 0, which is also true.
		return this.status == TournamentStatus.LockedOut || remainingSeconds <= 0;
	}
}
