/*
 * Holds one game's entry from a profile response, with its decoration URL, game type, lock state
 * and level number read from JSON in the constructor; the order field is not assigned in this
 * class.
 */
using UnityEngine;

public class GameData {
    public string decorationURL;
    public bool isLocked = true;
    public int levelNumber;
    public int gameTypeID;
    public int order;

		public GameData(JSONObject jsonObj) 
		{
			if (jsonObj == null) 
			{
				Debug.LogError("Avatar initWithJSONObject: jsonObj null");
			}


            decorationURL = jsonObj["DecorationURL"].str;
            gameTypeID = (int)jsonObj["GameTypeID"].n;
            isLocked =   jsonObj["IsLocked"].b;
            levelNumber = (int)jsonObj["LevelNumber"].n;
		}

		public override string ToString() {
            return "[GameData] gameTypeID:" + gameTypeID+ " isLocked:" + isLocked + " levelNumber: " + levelNumber + " decorationURL:" + decorationURL;
		}
}
