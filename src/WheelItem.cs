using System;
using UnityEngine;

/// <summary>
/// Wheel item.
/// </summary>
public class WheelItem
{
	public float amount;
	public string itemID;
	public int order;
	public BonusWheelWinningType winningType;

	/// <summary>
	/// Initializes WheelItem.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public WheelItem(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			Debug.LogError("WheelItem: jsonObj null");
			return;
		}
		amount = jsonObj["Amount"].f;
		// The raw number text is kept as the ID, without parsing.
		itemID = jsonObj["ID"].originalNumber;
		order = (int)jsonObj["Order"].n;
		winningType = (BonusWheelWinningType)(int)jsonObj["WinningType"].n;
	}

	/// <summary>
	/// Returns data of wheel item for reporting purposes.
	/// </summary>
	/// <returns>Data of wheel item.</returns>
	public override string ToString()
	{
		return "itemID: " + itemID + " order: " + order + " amount: " + amount + " winningType: " + winningType;
	}
	
}
