using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Spin result tournament.
/// </summary>
public class SpinResultTournament : SpinResult
{
	/// <summary>
	/// The tournament credits.
	/// </summary>
	public long credits;

	/// <summary>
	/// The tournament total score.
	/// </summary>
	public long totalScore;

	/// <summary>
	/// The tournament win.
	/// </summary>
	public long win;

	/// <summary>
	/// The tournament play result.
	/// </summary>
	public TournamentPlayResultStatus playResult;

	/// <summary>
	/// The orderedParticipantsByUserID.
	/// </summary>
	public Dictionary<string, TournamentParticipantShort> orderedParticipantsByUserID;

	/// <summary>
	/// The tournamentResultStatus
	/// </summary>
	public TournamentPlayResultStatus tournamentResultStatus;

	/// <summary>
	/// Initializes SpinResultTournament.
	/// </summary>
	/// <param name="jsonString">JSON String.</param>
	public SpinResultTournament(string jsonString)
	{
		InitWithJSONString(jsonString);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public override void InitWithJSONObject(JSONObject data)
	{
		// The base parse sets isValid; a failure is only logged here and the tournament fields are
		// still read.
		base.InitWithJSONObject(data);
		if (!isValid)
			Debug.LogError("Invalid format for spinresult in spinresulttournament");

		// isValid is cleared while the tournament fields are read and set again only at the end,
		// so a throw part way leaves it false.
		isValid = false;
		credits = (long)data["Credits"].n;
		// playResult and tournamentResultStatus read the same key; the second falls back to 999
		// when the key can't be read.
		playResult = (TournamentPlayResultStatus)(int)data["TournamentPlayResultStatus"].n;
		totalScore = (long)data["TotalScore"].n;
		win = (long)data["Win"].n;
		tournamentResultStatus = (TournamentPlayResultStatus)Utilities.SafeIntExtraction(data, "TournamentPlayResultStatus", 999);

		// Keyed by avatar user ID, so two ranking entries with the same user make Add throw.
		orderedParticipantsByUserID = new Dictionary<string, TournamentParticipantShort>();
		List<JSONObject> orderedListPk = data["ParticipantsRanking"].list;
		foreach(JSONObject orderedPk in orderedListPk)
		{
			TournamentParticipantShort participant = new TournamentParticipantShort(orderedPk);
			orderedParticipantsByUserID.Add(participant.avatar.userId, participant);
		}
		isValid = true;
	}

	/// <summary>
	/// Returns data of tournament spin result for reporting purposes.
	/// </summary>
	/// <returns>Data of tournament spin result.</returns>
	public override string ToString()
	{
		// Reports only the base spin fields, not the tournament credits, score or ranking.
		return "[SpinResultTournament] resultStatus:" + resultStatus + "\n{" + valuableItem + "}\n{" + userInGameProgressData + "}\n{" + userAppProgressData + "}\n{" + levelUpAlert + "}";
	}
}
