/*
 * Parses the server's reply to accepting an alert into an alert id, experience points and a new
 * Wallet, with isValid telling whether the data part was read.
 */
using UnityEngine;

public class AcceptAlertResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public string alertID;
	public Wallet newWallet;
	public int experiencePoints;

	#region Initialization
	
	public AcceptAlertResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public AcceptAlertResult(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}

	/// <summary>
	/// Error and Status are read from the outer object first, so they are set even when parsing
	/// stops; a missing Data or any non-Success status leaves isValid false.
	/// </summary>
	public void InitWithJSONString(string jsonString)
	{
		isValid = false;
		JSONObject json = new JSONObject(jsonString);

		UnityEngine.Debug.Log(json.ToString());
		this.error = json["Error"].str;
		this.status = (StatusEnum)((int)(json["Status"].n));
		JSONObject data = json["Data"];
		if (data == null || status != StatusEnum.Success)
		{
			UnityEngine.Debug.LogError(this.status + " - " + this.error + "-" + data);
			return;
		}
		InitWithJSONObject(data);
	}

	public void InitWithJSONObject(JSONObject data)
	{

		isValid = false;
		alertID = data["AlertID"].originalNumber;
		experiencePoints = (int)data["ExperiencePoints"].n;
		newWallet = new Wallet(data["Wallet"]);
		// isValid turns true only after all three fields are read.
		isValid = true;
	}
	
	#endregion
}
