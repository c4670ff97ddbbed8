/*
 * Parses a wheel spin-and-collect response and turns each entry of Data.SelectedItems into a
 * SlotWheelItem, in response order.
 */
using System.Collections.Generic;
public class SlotWheelSpinAndCollectResult
{
	public List<SlotWheelItem> resultList;
	public SlotWheelSpinAndCollectResult(string jsonString)
	{
		JSONObject data = new JSONObject (jsonString, -2, false, false);
		UnityEngine.Debug.Log (data.ToString());
		string error = data ["Error"].str;
		StatusEnum status = (StatusEnum)(int)data ["Status"].n;
		JSONObject myData = data ["Data"];
		
		// When Data is missing or the status is not success, the error is logged and resultList
		// stays null.
		if (myData == null || status != StatusEnum.Success) 
		{
			UnityEngine.Debug.LogError (status + " - " + error + "-" + myData);
			return;
		}

		List<JSONObject> itemsList = myData ["SelectedItems"].list;
		resultList = new List<SlotWheelItem> ();
		foreach (JSONObject item in itemsList) {
			SlotWheelItem wheelItem = new SlotWheelItem (item);
			resultList.Add (wheelItem);
		}
	}

	public override string ToString()
	{
		// Joins each item's text with a separator; it needs a successful parse, since resultList
		// is set only then.
		string s = "SlotWheelSpinAndCollectResult: ";
		foreach (SlotWheelItem item in resultList) {
			s+= item.ToString();
			s+= " ----- ";
		}
		return s;
	}
}
