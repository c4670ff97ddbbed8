using System;
using UnityEngine;

/// <summary>
/// Validate Payment Response.
/// </summary>
public class ValidatePaymentResult
{
	public bool success;
	public Wallet newWallet;

	/// <summary>
	/// Initializes ValidatePaymentResult.
	/// </summary>
	/// <param name="jsonString">JSON String.</param>
	public ValidatePaymentResult(string jsonString)
	{
		JSONObject initvalidatePaymentResultObj = new JSONObject(jsonString);
		Debug.Log("ValidatePaymentResult" + initvalidatePaymentResultObj.ToString());
		InitWithJsonObject(initvalidatePaymentResultObj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public void InitWithJsonObject(JSONObject jsonObj)
	{
		string error = jsonObj["Error"].str;;
		StatusEnum status = (StatusEnum) (int) jsonObj["Status"].n;
		JSONObject data = jsonObj["Data"];
		// On failure success stays false and newWallet stays null.
		if (status != StatusEnum.Success || data == null || data.IsNull)
		{
			Debug.LogError("InitWithJsonObject error: " + status + " - " + (error != null ? error : "null") + " - " + (data != null ? data.ToString() : "null"));
			return;
		}

		// Success comes from the inner Data, separate from the outer status.
		success =  data["Success"].b;
		JSONObject walletJsonObj = data["Wallet"];
		newWallet = new Wallet(walletJsonObj);
	}

	/// <summary>
	/// Returns data of validate payment response for reporting purposes.
	/// </summary>
	/// <returns>Data of validate payment response.</returns>
	public override string ToString()
	{
		return string.Format("[ValidatePaymentResult] {0} {1}", success, newWallet);
	}
}
