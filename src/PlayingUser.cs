/*
 * Builds the logged-in user's state from a server response: avatar, wallet, progress, welcome
 * bonus, paywall metadata, ad timings and alerts. The string constructor checks Status and Data
 * before calling InitWithJSONObject, which the JSONObject constructor calls directly. Besides
 * filling its own fields, InitWithJSONObject writes the ad config types into the AdManager
 * singleton, so building a PlayingUser changes global ad settings. IsValid reports whether avatar
 * and wallet were created, which tells callers whether initialization got past the early returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayingUser {
	public Avatar avatar;
	public Wallet wallet;
	public UserAppProgressData appProgress;
	public long welcomeBonusChips;
	public PaywallMetaData paywallMetaData;
	public List<AdsTiming> adsTimings;
	public AlertsContainer alerts;

	public PlayingUser(string jsonString) {
        JSONObject jsonObj = new JSONObject(jsonString);
        Debug.Log(jsonObj.ToString());
        string error = jsonObj["Error"].str;
        StatusEnum statusCode = (StatusEnum)jsonObj["Status"].n;
        JSONObject dataJsonObj = jsonObj["Data"];
        // IsNull also catches a Data key that is present but holds JSON null.
        if (statusCode != StatusEnum.Success || dataJsonObj == null || dataJsonObj.IsNull) {
			Debug.LogError (statusCode + " - " + (error != null ? error : "null") + " - " + (dataJsonObj != null ? dataJsonObj.ToString() : "null"));
            return;
        }

		InitWithJSONObject (dataJsonObj);
	}

    public PlayingUser(JSONObject jsonObj)
    {
        InitWithJSONObject(jsonObj);
    }

    public bool IsValid()
    {
        return avatar != null && wallet != null;
    }

    public void InitWithJSONObject(JSONObject jsonObj) {
        if (jsonObj == null) {
			Debug.LogError("PlayingUser initWithJSONObject: jsonObj null");
            return;
  		}

        JSONObject avatarObj = jsonObj["Avatar"];
        avatar = new Avatar(avatarObj);

        JSONObject paywallMetaJsonObj = jsonObj["PaywallMetaData"];
        paywallMetaData = new PaywallMetaData(paywallMetaJsonObj);

        JSONObject walletObj = jsonObj["Wallet"];
        wallet = new Wallet(walletObj);

        JSONObject progressObj = jsonObj["UserAppProgressData"];
        appProgress = new UserAppProgressData(progressObj);

        welcomeBonusChips = (long)jsonObj["WelcomeBonusChips"].n;

        JSONObject adsTimingsObj = jsonObj["AdsDetails"];
        adsTimings = new List<AdsTiming>();
        foreach (JSONObject adsTimingObj in adsTimingsObj["AdsTimings"].list) {
            AdsTiming adsTiming = new AdsTiming(adsTimingObj);
            adsTimings.Add(adsTiming);
        }

        IZSingleton<AdManager>.Instance.AD_CONFIG_TYPES = Utilities.monoDimensionalIntArrayFromJSONObjectList(adsTimingsObj["AdConfigBehaviours"].list);

        // AlertsContainer receives the whole user object rather than one sub-field.
        alerts = new AlertsContainer(jsonObj);
    }

	public override string ToString() {
		return "[PlayingUser] {name:" + (avatar != null ? avatar.name : "null") + "\n" + avatar+ "\n" + wallet + "}";
	}
}
