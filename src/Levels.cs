/*
 * Parses a levels response into a dictionary keyed by level number, building one Level per entry
 * of Data.Levels; a non-success status is logged and leaves levelsDictionary null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Levels {
	public Dictionary<int, Level> levelsDictionary;

	public Levels(string jsonString) {
		JSONObject jsonObj = new JSONObject(jsonString);
		string error = jsonObj["Error"].str;
		StatusEnum statusCode = (StatusEnum)jsonObj["Status"].n;
		if (statusCode != StatusEnum.Success) {
			Debug.LogError (statusCode + " - " + (error != null ? error : "null"));
			return;
		}

		JSONObject dataJsonObj = jsonObj ["Data"];
		if (dataJsonObj == null) {
			Debug.LogError ("Levels initWithjsonString: data null");
		}
        List<JSONObject> levelObjList = dataJsonObj["Levels"].list;
        levelsDictionary = new Dictionary<int, Level>();
		foreach (JSONObject levelUpAlertObj in levelObjList) {
			Level level = new Level(levelUpAlertObj);
			// Dictionary.Add throws ArgumentException if two levels share the same number.
			levelsDictionary.Add(level.levelNumber, level);
		}
	}

	public override string ToString() {
		return "[Levels]:"+ levelsDictionary;
	}
}
