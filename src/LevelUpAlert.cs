/*
 * Holds a level-up alert: its ID, new level and multiplier, max bet, descriptions of the next
 * multiplier and max bet, and a bonus Wallet. The constructor only forwards to initWithJSONObject,
 * which is public and overwrites every field when called again.
 */
using UnityEngine;

public class LevelUpAlert {
	/// <summary>
	/// These initial values (ID "-1", multiplier 1, level 1) hold only until initWithJSONObject
	/// runs.
	/// </summary>
	public string alertID = "-1";
	public int currentMultiplier = 1; 
	public int levelNumber = 1; 
	public long maxBet; 
	public string nextMaxBetDescription; 
	public string nextMultiplierDescription;
	public Wallet bonus;

	public LevelUpAlert(JSONObject jsonObj) {
		initWithJSONObject (jsonObj);
	}

	public void initWithJSONObject(JSONObject jsonObj) {
		if (jsonObj == null) {
			Debug.LogError ("LevelUpAlert initWithJSONObject: jsonObj null");
		}

		alertID = jsonObj["ID"].originalNumber;
		bonus = new Wallet(jsonObj["Bonus"]);

		currentMultiplier = (int)jsonObj["CurrentMultiplier"].n;
		levelNumber = (int)jsonObj["LevelNumber"].n;
		maxBet = (long)jsonObj["MaxBet"].n;
		nextMaxBetDescription = jsonObj["NextMaxBetDescription"].str;
		nextMultiplierDescription = jsonObj["NextMultiplierDescription"].str;
	}


	public override string ToString() {
		return "[LevelUpAlert] levelNumber:" +levelNumber +
			"\nalertID:" +alertID + 
			"\ncurrentMultiplier:" + currentMultiplier +
			"\nlevelNumber:" + levelNumber +
			"\nmaxBet:" + maxBet +
			"\nnextMaxBetDescription:" + nextMaxBetDescription +
			"\nnextMultiplierDescription:" + nextMultiplierDescription +
			"\nbonus:" + bonus;
	}
}
