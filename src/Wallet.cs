using System;
using UnityEngine;

/// <summary>
/// Wallet.
/// </summary>
public class Wallet
{
	public bool    valid ;
	/// <summary>
	/// Amounts are floats, so very large chip counts lose precision.
	/// </summary>
	public float 	chips ;
	public float 	golds ;
	public float 	spins ;
		
	/// <summary>
	/// Initializes Wallet.
	/// </summary>
	/// <param name="jsonString">JSON String.</param>
	public Wallet(string jsonString)
	{
		JSONObject walletJsonObject = new JSONObject(jsonString);

		// Check for global errors (network, server, etc.)
		string error = walletJsonObject["Error"].str;;
		StatusEnum status = (StatusEnum) (int) walletJsonObject["Status"].n;
		JSONObject data = walletJsonObject["Data"];
		// On error the wallet stays invalid with all amounts zero.
		if (status != StatusEnum.Success || data == null || data.IsNull)
		{
			Debug.LogError(status + " - " + (error != null ? error : "null") + " - " + (data != null ? data.ToString() : "null"));
			return;
		}

		InitWithJsonObject(data);
	}

	/// <summary>
	/// Initializes Wallet.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public Wallet(JSONObject jsonObj)
	{	
		InitWithJsonObject(jsonObj);
	}

	/// <summary>
	/// Inits with JSON object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public void InitWithJsonObject(JSONObject jsonObj)
	{

		if (jsonObj == null)
		{
			Debug.LogError("Wallet initWithJSONObject: jsonObj null");
			return;
		}
		chips = jsonObj ["Chips"].f;
		golds =  jsonObj ["Gold"].f;
		spins = jsonObj ["Spins"].f;
		// Set only after all three amounts are read, so valid means the JSON object was not null.
		valid = true;
	}

	/// <summary>
	/// Returns data of wallet for reporting purposes.
	/// </summary>
	/// <returns>Data of wallet.</returns>
	public override string ToString()
	{
		return "[Wallet] chips:" + chips + " golds:" + golds + " spins:" + spins;
	}
}
