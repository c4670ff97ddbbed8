/*
 * Parses a server reply listing alerts. The outer Error and Status are read first, and only a Data
 * part that is present with Success status is passed on to AlertsContainer, after which isValid is
 * set.
 */
using UnityEngine;

public class GetAlertsResult
{
	public bool isValid;
	public string error;
	public StatusEnum status;

	public AlertsContainer alerts;

	#region Initialization
	
	public GetAlertsResult(string jsonString)
	{
		InitWithJSONString(jsonString);
	}
	
	public GetAlertsResult(JSONObject obj)
	{
		InitWithJSONObject(obj);
	}
	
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
	
	/// <summary>
	/// The JSONObject constructor passes the Data part straight here; isValid is true once
	/// AlertsContainer is built.
	/// </summary>
	public void InitWithJSONObject(JSONObject data)
	{
		alerts = new AlertsContainer(data);
		isValid = true;
	}
	#endregion
}
