using System;

public class TournamentParticipantShort
{
	public Avatar avatar;
	public int totalScore;
	public int rank;

	/// <summary>
	/// Initializes TournamentParticipantShort with JSON Object.
	/// </summary>
	/// <param name="obj">JSON Object.</param>
	public TournamentParticipantShort(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public void InitWithJSONObject(JSONObject data)
	{
		JSONObject avatarObj = data["Avatar"];
		this.avatar = new Avatar(avatarObj);
		// TotalScore is an int here but a long in TournamentParticipant.
		totalScore = (int)data["TotalScore"].n;
		rank = (int)data["Rank"].n;
	}

	/// <summary>
	/// Returns data of tournament participant for reporting purposes.
	/// </summary>
	/// <returns>Data of tournament participant.</returns>
	public override string ToString()
	{
		// Throws if avatar is null.
		return "[TournamentPartecipantShort] avatar:" + this.avatar.name + "\n{ totalScore: " + this.totalScore + " }" ;
	}
}
