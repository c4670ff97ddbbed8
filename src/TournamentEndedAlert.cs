using System;

/// <summary>
/// Tournament ended alert.
/// </summary>
public class TournamentEndedAlert : TournamentAlert
{
	/// <summary>
	/// Initializes TournamentEndedAlert.
	/// </summary>
	public TournamentEndedAlert(JSONObject jsonObj)
	{
		// The type is set before parsing so it is in place even if parsing throws.
		alertType = AlertType.TournamentEnded;
		InitWithJSONObject(jsonObj);
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public override void InitWithJSONObject(JSONObject data)
	{
		base.InitWithJSONObject(data);
	}
}
