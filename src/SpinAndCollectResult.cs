/*
 * Parses a wheel spin-and-collect response into the new balance, the won wheel item, the
 * multipliers and the time until the next free wheel spin.
 */
using UnityEngine;

public class SpinAndCollectResult
{
	public Wallet currentBalance;
	public float multipliedWinAmount;
	public WheelItem resultWheelItem;
	public StatusEnum resultStatus;
	public long multiplier;
	public string multiplierDescription = string.Empty;
	/// <summary>
	/// Starts at 1 and keeps that value when the parse fails.
	/// </summary>
	public long specialMultiplier = 1;
	public long timeInMilisecondsUntilWheelFreeSpin;

	public SpinAndCollectResult(string jsonString)
	{
		JSONObject data = new JSONObject (jsonString, -2, false, false);
		UnityEngine.Debug.Log (data.ToString());
		string error = data ["Error"].str;
		StatusEnum status = (StatusEnum)(int)data ["Status"].n;
		JSONObject myData = data ["Data"];
		// On failure, every field keeps its initializer and resultWheelItem stays null.
		if (myData == null || status != StatusEnum.Success) 
		{
			UnityEngine.Debug.LogError (status + " - " + error + "-" + myData);
			return;
		}
		resultStatus = (StatusEnum)(int)myData ["ResultStatus"].n;
		multipliedWinAmount = (float)myData ["MultipliedAmount"].n;
		multiplier = (long)myData ["Multiplier"].n;
		multiplierDescription = myData ["MultiplierDescription"].str;
		specialMultiplier = (long)myData ["SpecialMultiplier"].n;					
		timeInMilisecondsUntilWheelFreeSpin = (long)myData ["TimeInMilisecondsUntilWheelFreeSpin"].n;

		JSONObject currentBalanceJsonObj = myData["CurrentBalance"];
		currentBalance = new Wallet (currentBalanceJsonObj);

		JSONObject resultWheelItemJson = myData ["SelectedWheelItem"];
		resultWheelItem = new WheelItem (resultWheelItemJson);
	}

	/// <summary>
	/// Reads the winning type from resultWheelItem, so it is only usable after a successful parse.
	/// </summary>
	public BonusWheelWinningType WinningType {
		get {
			return resultWheelItem.winningType;
		}
	}

}
