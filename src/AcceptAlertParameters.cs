using System;

/// <summary>
/// One alert waiting in AlertHelper's queue to be accepted on the server.
/// </summary>
public class AcceptAlertParameters
{
	public string token;
	public string appUserID;
	public string alertID;
	public Action<AcceptAlertResult, bool> callback;

	public AcceptAlertParameters(string token, string appUserID, string alertID, Action<AcceptAlertResult, bool> callback)
	{
		this.token = token;
		this.appUserID = appUserID;
		this.alertID = alertID;
		this.callback = callback;
	}
}
