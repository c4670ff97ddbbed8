/*
 * Builds an ad timing record from a JSON object: the Timings list becomes an int array and Type
 * becomes AdType, defaulting to 0. ToString prints both, with a comma after each timing.
 */
using System;
using UnityEngine;

public class AdsTiming
{
	public int[] Timings;
	public int AdType;

	public AdsTiming(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			Debug.LogError("AdsTimings initWithJSONObject: jsonObj null");
		}

		this.Timings = Utilities.monoDimensionalIntArrayFromJSONObjectList(jsonObj["Timings"].list);

		this.AdType = Utilities.SafeIntExtraction(jsonObj, "Type", 0);
	}

	public override string ToString()
	{
		string value = "{timings: [";

		foreach(int t in Timings)
		{
			value += t + ",";
		}

		value += "], type: " + AdType + "}";

		return value;
	}
}
