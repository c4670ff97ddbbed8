/*
 * Parses a profile response string into the user's avatar, wallet, level number and the list of
 * games with their lock state. After the Status and Data check, the wallet, avatar and level are
 * read first, then one GameData is built per GamesData entry in the order received.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileResponse {
    public Avatar avatar;
	public int levelNumber;
	public Wallet wallet;
	public List<GameData> gamesData = new List<GameData>();
	public ProfileResponse(string jsonString) {
        JSONObject jsonObj = new JSONObject(jsonString);
        if (jsonObj == null) {
            Debug.LogError("ProfileResponse init: jsonObj null");
            return;
        }

        string error = jsonObj["Error"].str;
        StatusEnum statusCode = (StatusEnum)jsonObj["Status"].n;
        JSONObject dataJsonObj = jsonObj["Data"];
        // On failure the constructor returns after logging, leaving avatar and wallet null and
        // gamesData as the empty list from its initializer.
        if (statusCode != StatusEnum.Success || dataJsonObj == null ) {
            Debug.LogError("ProfileResponse init status-error: " +statusCode + " - " + error + "-" + dataJsonObj);
            return;
        }
        JSONObject walletJsonObj = dataJsonObj["Wallet"];
        wallet = new Wallet(walletJsonObj);

        JSONObject avatarObj = dataJsonObj["Avatar"];
        avatar = new Avatar(avatarObj);
        levelNumber = (int)dataJsonObj["LevelNumber"].n;

        gamesData = new List<GameData>();
        List<JSONObject> gamesDataObj = dataJsonObj["GamesData"].list;


        foreach (JSONObject gameObj in gamesDataObj) {
            GameData game = new GameData(gameObj);
            if (game != null)
                gamesData.Add(game);
            else
                Debug.LogError("cannot include gameData: " + game);
        }
	}

	public override string ToString() {
		return "[ProfileResponse] {games:" + gamesData.Count + "\n" + avatar + "}";
	}
}
