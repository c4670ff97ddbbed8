/*
 * Parses a server response string into the bonus wheel's ID, a periodic bonus interval in
 * milliseconds and its items. After checking Status and Data, the constructor builds one WheelItem
 * per raw entry and sorts them by ascending order. Index 0 then holds the lowest order, which is
 * expected to be 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

public class BonusWheelItems {
	public List<WheelItem> orderedItems;
	public string wheelID;
	public long periodicBonusInMillisecond;
	

	public BonusWheelItems(string jsonString) {
        JSONObject jsonObj = new JSONObject(jsonString);
        Debug.Log(jsonObj.ToString());
        string error = jsonObj["Error"].str;
        StatusEnum statusCode = (StatusEnum)jsonObj["Status"].n;
        JSONObject dataJsonObj = jsonObj["Data"];
        // On failure it returns after logging, so orderedItems and wheelID stay null and
        // periodicBonusInMillisecond stays 0.
        if (dataJsonObj == null || (statusCode != StatusEnum.Success) ) {
            Debug.LogError(statusCode + " - " + error + "-" + dataJsonObj);
            return;
        }

        List<JSONObject> rawItemsList = dataJsonObj["BonusWheelItems"].list;
        // An empty list is only logged and leaves orderedItems empty.
        if(rawItemsList.Count == 0)
            Debug.LogError("no BonusWheelItems were returned from the server");
        orderedItems = new List<WheelItem>();
			
		foreach(JSONObject bonusWheelItemsObj in rawItemsList) {
            WheelItem item = new WheelItem(bonusWheelItemsObj);
            orderedItems.Add(item);
		}
        // Orders 3, 0, 2 become 0, 2, 3; equal orders compare as 0, and List.Sort is not stable,
        // so ties may end up in any relative order.
        orderedItems.Sort(delegate(WheelItem i1, WheelItem i2) {
            if (i1.order < i2.order)
                return -1;
            else if (i1.order > i2.order)
                return 1;
            return 0;
        });
        if (orderedItems.Count > 0 && orderedItems[0].order != 0)
            Debug.LogError("BonusWheelItems: the 0 element is not the rare one (order != 0): " + orderedItems[0]);

		wheelID = dataJsonObj["ID"].originalNumber;
		periodicBonusInMillisecond = (long)dataJsonObj["PeriodicBonusInMilisecond"].n;
	}
}
