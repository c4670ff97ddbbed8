/*
 * Parses a tournament room snapshot: entry cost, prize pool, conversion rate, nested room data,
 * the player's in-game progress, and participants keyed by each avatar's user ID. maxPlayers keeps
 * its default of 10 unless the payload carries MaxPlayers.
 */
using System;
using System.Collections.Generic;

public class TournamentRoom
{
	public float  conversionRate;
	public TournamentRoomData roomData;
	public long   entryCost;
	public string   gameCategoryName;
	public int    inProgressTournamentsCount;
	public Dictionary<String, TournamentParticipant> participants;
	public long   prizePool;
	public UserInGameProgressData userInGameProgressData;
	public int maxPlayers = 10;
	public string shareToken;
	public long startupCredit;

	/// <summary>
	/// Initializes TournamentRoom with JSON Object.
	/// </summary>
	/// <param name="obj">JSON Object.</param>
	public TournamentRoom(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		conversionRate               = data["ConversionRate"].f;
		entryCost                    = (long)data["EntryCost"].n;
		gameCategoryName             = data["GameCategoryName"].str;
		inProgressTournamentsCount   = (int)data["InProgressTournamentsCount"].n;
		prizePool                    = (long)data["PrizePool"].n;

		JSONObject roomDataObj   = data["Data"];
		roomData = new TournamentRoomData(roomDataObj);

		List<JSONObject>  participants_   = data["Participants"].list;
		// A fresh map on each call, so earlier participants are discarded.
		participants = new Dictionary<String, TournamentParticipant>();
		foreach(JSONObject participant_ in participants_) {

			TournamentParticipant participant = new TournamentParticipant(participant_);
			// Dictionary.Add throws on a repeated user ID, so two participants with the same
			// avatar userId stop parsing here.
			participants.Add(participant.avatar.userId, participant);
		}


		JSONObject uigpdObj = data["UserInGameProgressData"];
		this.userInGameProgressData = new UserInGameProgressData(uigpdObj);

		// Checked first so a payload without MaxPlayers keeps the default of 10 instead of
		// overwriting it.
		if (data.HasField("MaxPlayers"))
		{
			this.maxPlayers = (int)data["MaxPlayers"].n;
		}
	}
}
