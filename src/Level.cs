/*
 * Describes one player level: its XP span, name, number, wheel multiplier, allowed bet steps and a
 * level-up bonus wallet. It can be built from a full response string, which checks Status before
 * reading Data, or straight from a level JSON object. Both paths end in initWithJSONObject, which
 * does all the field reading.
 */
using System;
using UnityEngine;

public class Level {
	public string decorationUrl;
    public long fromXP;
    public long toXP;
    public string name;
    public int levelNumber;
    public float wheelMultiplier;
    public float[] betSteps;
	public Wallet levelUpBonus;

		public Level(string jsonString) {
			JSONObject jsonObj = new JSONObject(jsonString);
			string error = jsonObj["Error"].str;
			StatusEnum statusCode = (StatusEnum)jsonObj["Status"].n;
			// A non-success status returns after logging, so every field keeps its default.
			if (statusCode != StatusEnum.Success) {
				Debug.LogError (statusCode + " - " + error);
				return;
			}

			JSONObject dataJsonObj = jsonObj ["Data"];
			if (dataJsonObj == null) {
				Debug.LogError ("Level initWithjsonString: data null");
			}


			initWithJSONObject (dataJsonObj);
		}

    public Level(JSONObject jsonObj) {
        initWithJSONObject(jsonObj);
    }

    public void initWithJSONObject(JSONObject jsonObj) {
        name = jsonObj["Name"].str;
        fromXP = (long)jsonObj["FromXP"].n;
        // The JSON key UpToXP is stored as toXP.
        toXP = (long)jsonObj["UpToXP"].n;
        levelNumber = Utilities.SafeIntExtraction(jsonObj, "Number", 0);
        wheelMultiplier = (float)jsonObj["WheelMultiplier"].n;
        
        // BetSteps arrives as one comma-separated string; for example "1,5,10" gives {1, 5, 10}.
        // Parsing uses the invariant culture, and an empty string throws.
        betSteps = Array.ConvertAll(jsonObj["BetSteps"].str.Split(','), step => Convert.ToSingle(step, System.Globalization.CultureInfo.InvariantCulture));
    }

    public override string ToString() {
        return "[Level] " + levelNumber + ": fromXP:" + fromXP + "toXP:" + toXP;
    }
}
