using System;

/// <summary>
/// Tournament alert.
/// </summary>
public class TournamentAlert : Alert
{
	public MachineType gameTypeID;
	public int rank;
	public string roomID;
	public string tournamentName;

	/// <summary>
	/// Initializes TournamentAlert.
	/// </summary>
	public TournamentAlert()
	{
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public override void InitWithJSONObject(JSONObject data)
	{
		base.InitWithJSONObject(data);
		this.gameTypeID = (MachineType)(int)data["GameTypeID"].n;
		this.rank = (int)data["Rank"].n;
		// The room ID is kept as raw number text.
		this.roomID = data["TournamentRoomID"].originalNumber;
		this.tournamentName = data["TournamentName"].str;
	}
}
