using System;

/// <summary>
/// Alert.
/// </summary>
public class Alert
{
	public string alertID;
	public AlertType alertType;

	/// <summary>
	/// Initializes Alert.
	/// </summary>
	public Alert()
	{
	}

	/// <summary>
	/// Gets the alert ID as a number, or -1 if it can't be parsed.
	/// </summary>
	public long AlertIDLong
	{
		get
		{
			// Stays -1 when the ID is null or not a number.
			long id = -1;
			if (alertID != null && !long.TryParse(alertID, out id))
			{
				id = -1;
			}
			return id;
		}
	}

	/// <summary>
	/// Inits with JSON Object.
	/// </summary>
	/// <param name="data">JSON Object.</param>
	public virtual void InitWithJSONObject(JSONObject data)
	{
		// Kept as the raw number text so long IDs are not rounded.
		this.alertID = data["ID"].originalNumber;
	}
}
