using System;

public class TournamentParticipant
{
	public string alertID;
	public Avatar avatar;
	public int   credits;
	public bool  isWinning;
	public long  totalScore;
	public int   rank;
	public long  wonPrize;

	private TournamentParticipantShort shortParticipant;

	/// <summary>
	/// Initializes TournamentParticipant with JSON Object.
	/// </summary>
	/// <param name="obj">JSON Object.</param>
	public TournamentParticipant(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		JSONObject avatarObj = data["Avatar"];
		this.avatar          = new Avatar(avatarObj);
		alertID              = data["AlertID"].originalNumber;
		credits              = (int)data["Credits"].n;
		isWinning            = data["IsWinning"].b;
		totalScore           = (long)data["TotalScore"].n;
		rank                 = (int)data["Rank"].n;
		wonPrize             = (long)data["WonPrize"].n;
		// The short form is built from the same JSON, so its score is read separately as an int.
		shortParticipant     = new TournamentParticipantShort(data);
	}

	public TournamentParticipantShort GetTournamentParticipantShort()
	{
		return this.shortParticipant;
	}

	/// <summary>
	/// Returns data of tournament participant for reporting purposes.
	/// </summary>
	/// <returns>Data of tournament participant.</returns>
	public override string ToString()
	{
		return "[TournamentPartecipant] AlertID:" + alertID +"\n{ avatar: " + avatar +" }";
	}
}
