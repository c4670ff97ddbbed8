using System;

/// <summary>
/// Tournament won alert.
/// </summary>
public class TournamentWonAlert : TournamentAlert
{
	public long prize;

	/// <summary>
	/// Initializes TournamentWonAlert.
	/// </summary>
	public TournamentWonAlert(JSONObject jsonObj)
	{
		// Set before parsing, as in the other alert types.
		alertType = AlertType.TournamentWon;
		InitWithJSONObject(jsonObj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public override void InitWithJSONObject(JSONObject data)
	{
		base.InitWithJSONObject(data);
		this.prize = (long)data["Prize"].n;
	}
}
