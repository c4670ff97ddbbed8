/*
 * Parses the reply to a slot machine unlock: the raw JSON is wrapped and logged, and then checked
 * for a success status and a Data object. Only after that are the result status and the new wallet
 * read.
 */
using UnityEngine;

public class UnlockSlotMachineResult
{
	public StatusEnum resultStatus;
	public Wallet newWallet;

	public UnlockSlotMachineResult(string jsonString)
	{
		JSONObject initUnlockSlotMachineResult = new JSONObject(jsonString);
		Debug.Log(initUnlockSlotMachineResult.ToString());
		InitWithJsonObject(initUnlockSlotMachineResult);
	}

	public void InitWithJsonObject(JSONObject unlockResultObj)
	{
		string error = unlockResultObj["Error"].str;
		StatusEnum status = (StatusEnum) (int) unlockResultObj["Status"].n;
		JSONObject data = unlockResultObj["Data"];

		// On failure the error is logged and the method returns. resultStatus keeps its default
		// and newWallet stays null.
		if (status != StatusEnum.Success || data == null || data.IsNull)
		{
			Debug.LogError(status + " - " + (error != null ? error : "null") + " - " + (data != null ? data.ToString() : "null"));
			return;
		}

		resultStatus = (StatusEnum) (int) data["ResultStatus"].n;
		JSONObject walletJsonObj = data["ValuableItem"];
		newWallet = new Wallet(walletJsonObj);
	}

	public override string ToString()
	{
		return string.Format("[UnlockSlotMachineResult] {0} {1}", resultStatus, newWallet);
	}
}
