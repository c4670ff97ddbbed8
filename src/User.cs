using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using Debug = UnityEngine.Debug;

/// <summary>
/// Facebook Login and Play Response.
/// </summary>
public class User
{
	public string authType;
	public string anonymousToken;
	public string appToken;
	public string fbUserId;
	public string fbAccessToken;
	public Texture2D userAvatarTexture;

	public bool  verified;
	/// <summary>
	/// "-1" marks no user yet; HasValidCredentials also rejects "0".
	/// </summary>
	public string userId = "-1";
	public int lastLobbyFocusElement = -1;
	public Wallet wallet;
	public Avatar avatar;
	public PaywallMetaData paywallMetaData;
	public UserAppProgressData appProgress;
	public Dictionary<string, UserInGameProgressData> gameProgressDictionary;
	public BonusWheelItems bonusWheelItems;
	public long welcomeBonusChips = 0;
	public bool isFirstTimeLogin;

	/// <summary>
	/// Keyed by game type ID and rebuilt on each profile response.
	/// </summary>
	public Dictionary<int, GameData> gamesData = new Dictionary<int, GameData>();
	/// <summary>
	/// The default time in miliseconds until wheel free spin.
	/// </summary>
	[HideInInspector]
	public long defaultTimeInMilisecondsUntilWheelFreeSpin = 120000; //120 seconds
	/// <summary>
	/// The start time of free spin timer.
	/// </summary>
	public DateTime? freeSpinTimerStartTime = null;

	/// <summary>
	/// The time in miliseconds until wheel free spin.
	/// </summary>
	private long _timeInMilisecondsUntilWheelFreeSpin;
	/// <summary>
	/// Setting this also raises the default wait so it is never below the longest wait seen, for
	/// example 120000 then 300000 gives a default of 300000.
	/// </summary>
	public long TimeInMilisecondsUntilWheelFreeSpin
	{
		get 
		{
			return _timeInMilisecondsUntilWheelFreeSpin;
		} 
		set 
		{
			_timeInMilisecondsUntilWheelFreeSpin = value;
			defaultTimeInMilisecondsUntilWheelFreeSpin = (long)Mathf.Max(defaultTimeInMilisecondsUntilWheelFreeSpin, _timeInMilisecondsUntilWheelFreeSpin);
		}
	}

	/// <summary>
	/// Determines whether it set the dirty spin.
	/// </summary>
	public bool dirtySpinNumber;


	public List<AdsTiming> adsTimings;


	/// <summary>
	/// Gets a value indicating whether the free spin is granted.
	/// </summary>
	public bool FreeSpinGranted
	{
		get{ return isFreeSpinGranted;}
	}

	/// <summary>
	/// Is the free spin granted.
	/// </summary>
	private bool isFreeSpinGranted;
	/// <summary>
	/// Grants a free spin if it's available for the user.
	/// </summary>
	public bool GrantFreeSpin()
	{
		// Adds at most one spin per grant; ResetFreeSpinGranted must run before the next one can
		// be given.
		if (!isFreeSpinGranted)
		{
			this.wallet.spins++;
			isFreeSpinGranted = true;
			return true;
		}
		return false;
	}


	/// <summary>
	/// Resets the free spin granted.
	/// </summary>
	public void ResetFreeSpinGranted()
	{
		isFreeSpinGranted = false;
	}

	/// <summary>
	/// Gets the user level.
	/// </summary>
	public int GetUserLevel()
	{
		return appProgress.levelNumber;
	}

	/// <summary>
	/// The total experince gained by reaching a certain % in a level.
	/// Range [0,100].
	/// </summary>
	public long GetUserExperience(Level level, float percentage)
	{
		// Linear between the level's XP bounds, for example fromXP 1000, toXP 2000 and 25 percent
		// gives 1250.
		return (long)Mathf.Round((level.toXP - level.fromXP) * percentage / 100f + level.fromXP);
	}

	/// <summary>
	/// Gets the user experience percentage.
	/// </summary>
	public float GetUserExperiencePercentage()
	{
		return appProgress.levelProgressPercent;
	}

	public bool HasValidCredentials ()
	{
		// A token alone is not enough; the user ID must also be set to a real value.
		return  appToken != null && !userId.Equals("-1") && !userId.Equals("0");
	}

	/// <summary>
	/// Initialize User with the /Facebook/Login(Play) response string.
	/// </summary>
	/// <param name="jsonString">Json String.</param>
	public void initWithAuthenticationResponse(string jsonString, bool initialize = true)
	{
		// The response status is checked before any field is read; on failure the user keeps its
		// old credentials.
		JSONObject authenticationResponse = new JSONObject(jsonString, -2, false, false);

		// Check for global errors (network, server, etc.)
		string error = authenticationResponse["Error"].str;
		StatusEnum status = (StatusEnum)(int)authenticationResponse["Status"].n;
		if (status != StatusEnum.Success)
		{
			Debug.LogError(status + " - " + error);
			return;
		}

		JSONObject data = authenticationResponse["Data"];
		authType = data["__type"].str;

		// Facebook logins keep the Facebook ID and token, all other types keep the anonymous
		// token.
		if (authType.Contains("Facebook"))
		{
			fbUserId = data["FacebookUserId"].str;
			fbAccessToken = FacebookManager.Instance.GetFBAccessToken();
		}
		else
		{
			anonymousToken = data["AnonymousToken"].str;
		}

		appToken = data["AppToken"].str.Replace("\\", string.Empty);
		// The raw number text is kept so IDs beyond the range of long are not changed by parsing.
		userId = data["UserId"].originalNumber; //no need to parse the user id as number in case it is >maxlong .. in this case we'll get an error
		verified = data["Verified"].b;

		// Create default app progress data
		if (initialize)
		{
			// Only with initialize set is the level reset to 1 and zero percent.
			appProgress = new UserAppProgressData();
		}
	}

	/// <summary>
	/// Updates the user with the newly updated user.
	/// </summary>
	/// <param name="user">User.</param>
	public void UpdateWithUser(User user)
	{
		// Only credentials are copied, and only between objects for the same user.
		if (userId != user.userId)
		{
			Debug.LogError("Users do not match, can't update");
			return;
		}

		authType = user.authType;
		fbUserId = user.fbUserId;
		fbAccessToken = user.fbAccessToken;
		anonymousToken = user.anonymousToken;
		appToken = user.appToken;
		userId = user.userId;
		verified = user.verified;
	}

	/// <summary>
	/// Gets the UserInGameProgressData using slot ID.
	/// If no data exists with given slot ID a new instance will be created.
	/// </summary>
	/// <returns>UserInGameProgressData.</returns>
	/// <param name="slotID">Slot ID.</param>
	public UserInGameProgressData GetGameProgressData(string slotID)
	{
		// Throws if gameProgressDictionary has not been created yet by AddOrUpdateGameProgress.
		if (!gameProgressDictionary.ContainsKey(slotID))
		{
			gameProgressDictionary.Add(slotID, new UserInGameProgressData());
		}
		return gameProgressDictionary[slotID];
	}

	/// <summary>
	/// Updates the user object with playing user info.
	/// </summary>
	/// <param name="playingUser">Playing user.</param>
	public void UpdateWithPlayingUser(PlayingUser playingUser)
	{
		// Goes through UpdateWithWallet so a granted free spin is carried into the new wallet.
		UpdateWithWallet(playingUser.wallet);
		avatar = playingUser.avatar;
		paywallMetaData = playingUser.paywallMetaData;
		appProgress = playingUser.appProgress;
		welcomeBonusChips = playingUser.welcomeBonusChips;
		adsTimings = playingUser.adsTimings;
	}

	/// <summary>
	/// Updates the user object with /Profile response.
	/// </summary>
	/// <param name="profileResponse">Profile response.</param>
	public void UpdateWithProfileResponse(ProfileResponse profileResponse)
	{
		UpdateWithWallet(profileResponse.wallet);
		avatar = profileResponse.avatar;

		gamesData.Clear();
		for (int i = 0; i < profileResponse.gamesData.Count; i++)
		{
			GameData gameData = profileResponse.gamesData[i];
			// The first entry for a game type wins, and its order is its index in the server list.
			if (gamesData.ContainsKey(gameData.gameTypeID)){
				Debug.LogWarning("duplicated games in profileResponse's gamedata for gametypeid: " + gameData.gameTypeID);
				continue; // do no overwrite to preserve the order given by the server
			}
			gameData.order = i;
			gamesData.Add(gameData.gameTypeID, gameData);
		}
	}

	/// <summary>
	/// Updates the user with purchased package.
	/// </summary>
	/// <param name="pkg">Purchased package.</param>
	public void UpdateWithPurchasedPackage(Package pkg)
	{
		Debug.Log("adding (" + pkg.finalpurchaseCredit + ") to the user's wallet");
		// Adds to the local wallet without a server balance, so a later wallet update replaces
		// these values.
		this.wallet.chips += pkg.finalpurchaseCredit.chips;
		this.wallet.golds += pkg.finalpurchaseCredit.golds;
		this.wallet.spins += pkg.finalpurchaseCredit.spins;
	
	}

	/// <summary>
	/// Updates the user with spin and collect result.
	/// </summary>
	/// <param name="spinResult">Spin result.</param>
	public void UpdateWithSpinAndCollectResult(SpinAndCollectResult spinResult)
	{
		if (spinResult == null)
		{
			Debug.LogWarning("UpdateWithSpinAndCollectResult called with null value");
			return;
		}
		if (spinResult.currentBalance != null)
		{
			UpdateWithWallet(spinResult.currentBalance);
		}
		// Goes through the property so the default wait can rise as well.
		TimeInMilisecondsUntilWheelFreeSpin = spinResult.timeInMilisecondsUntilWheelFreeSpin;
		Debug.Log("TimeInMilisecondsUntilWheelFreeSpin updated to" + spinResult.timeInMilisecondsUntilWheelFreeSpin);
	}

	/// <summary>
	/// Updates the user with spin result.
	/// </summary>
	/// <param name="spinResult">Spin result.</param>
	/// <param name="slotID">Slot ID.</param>
	public void UpdateWithSpinResult(SpinResult spinResult, string slotID, MachineType machineType)
	{
		// Invalid results are skipped entirely, so the wallet and progress stay as they were.
		if (spinResult == null || !spinResult.isValid)
		{
			Debug.LogError("SPIN RESULT NULL");
			return;
		}

		UpdateWithWallet(spinResult.valuableItem);
		appProgress = spinResult.userAppProgressData;
		AddOrUpdateGameProgress(slotID, machineType, spinResult.userInGameProgressData);
	}

	/// <summary>
	/// Collects the reward and update the user's wallet.
	/// </summary>
	public void CollectRewardAndUpdateWallet()
	{
		Connection.Instance.CollectReward(CollectRewardSuccess, null, appToken, userId);
	}

	/// <summary>
	/// Callback for successful request of CollectReward.
	/// </summary>
	/// <param name="www">W.</param>
	public void CollectRewardSuccess(WWW www)
	{
		// The reply is read as UTF-8 before it is parsed into a wallet.
		string collectRewardResultStr = Encoding.UTF8.GetString(www.bytes);
		Wallet collectedWalletRes = new Wallet(collectRewardResultStr);
		UpdateWithWallet(collectedWalletRes);

		// Find returns null if the object is missing, e.g. in a slot scene; the lobby is then not
		// updated.
		GameObject lobbyObject = GameObject.Find ("LobbySceneController");
		LobbySceneController lobbyController = lobbyObject != null ? lobbyObject.GetComponent<LobbySceneController> () : null;
		if (lobbyController != null) {
			lobbyController.UpdateUserCoins(false);
		}
	}


	/// <summary>
	/// Updates the user with wallet.
	/// </summary>
	/// <param name="newWallet">New wallet.</param>
	public void UpdateWithWallet(Wallet newWallet, bool containsDirtySpinsNumber = false)
	{
		// The old wallet is kept to compare spin counts with the one the server sent.
		var oldWallet = wallet;
		wallet = newWallet;
		dirtySpinNumber = containsDirtySpinsNumber;

		// A server wallet may not yet include the locally granted spin, so it is added again
		// whenever the grant is still marked.
		if (oldWallet != null && oldWallet.spins > wallet.spins && isFreeSpinGranted &&  TimeInMilisecondsUntilWheelFreeSpin < 0.001)
		{
			isFreeSpinGranted = false;
			GrantFreeSpin();
			Debug.LogWarning("recovering the freespin for the user, oldWallet: " + oldWallet + " new: " + wallet);
		}
		else if (oldWallet != null && oldWallet.spins <= wallet.spins && isFreeSpinGranted)
		{
			isFreeSpinGranted = false;
			GrantFreeSpin();
			Debug.LogWarning("recovering the freespin for the user on buy, oldWallet: " + oldWallet + " new: " + wallet);
		}
	}

	/// <summary>
	/// Updates the user with slot auto config.
	/// </summary>
	/// <param name="slotSettings">Slot settings.</param>
	public void UpdateWithSlotSettings(SlotMachinesSettings slotSettings)
	{
		foreach (SlotMachine slotConfig in slotSettings.slotConfigurations.Values) {
			AddOrUpdateGameProgress(slotConfig.slotID, slotConfig.machineType, slotConfig.userInGameProgress);
		}
	}

	/// <summary>
	/// Adds or updates in-game progress data.
	/// </summary>
	/// <param name="slotID">Slot ID.</param>
	/// <param name="userInGameProgressData">User in game progress data.</param>
	public void AddOrUpdateGameProgress(string slotID, MachineType machineType, UserInGameProgressData userInGameProgressData)
	{
		if (gameProgressDictionary == null)
		{
			gameProgressDictionary = new Dictionary<string, UserInGameProgressData>();
		}

		// Server data always replaces the stored progress; the level is also copied into the
		// matching game entry.
		if (!gameProgressDictionary.ContainsKey(slotID)) {
			gameProgressDictionary.Add(slotID, userInGameProgressData);
		} else {
			gameProgressDictionary[slotID] = userInGameProgressData;
		}

		if (gamesData.ContainsKey((int)machineType))
		{
			GameData gd = gamesData[(int)machineType];
			gd.levelNumber = userInGameProgressData.gameLevelNumber;
		}

	}

	public override string ToString()
	{
		// The output includes the app token.
		return "[User] userId:" + userId + " verified:" + verified + " anonymousToken:" + anonymousToken + " appToken:" + appToken;
	}

}

/// <summary>
/// User app progress data.
/// </summary>
public class UserAppProgressData
{
	public int levelNumber;
	public float levelProgressPercent;

	/// <summary>
	/// Initializes UserAppProgressData.
	/// </summary>
	public UserAppProgressData()
	{
		levelNumber = 1;
		levelProgressPercent = 0;
	}

	/// <summary>
	/// Initializes UserAppProgressData with JSON Object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public UserAppProgressData(JSONObject jsonObj)
	{
		initWithJSONObject(jsonObj);
	}

	/// <summary>
	/// Initializes UserAppProgressData with JSON Object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public void initWithJSONObject(JSONObject jsonObj)
	{
		if (jsonObj == null)
		{
			Debug.LogError("UserAppProgressData initWithJSONObject: jsonObj null");
			return;
		}

		// Missing fields read as zero, so a partial reply can set level 0.
		levelNumber = (int)jsonObj["LevelNumber"].f;
		levelProgressPercent = jsonObj["LevelProgressPercent"].f;
	}

	/// <summary>
	/// Returns data of user in-app progress for reporting purposes.
	/// </summary>
	/// <returns>Data of user in-app progress.</returns>
	public override string ToString()
	{
		return "[UserAppProgressData] levelNumber:" + levelNumber + "\nlevelProgressPercent:" + levelProgressPercent;
	}
}

/// <summary>
/// User in-game progress data.
/// </summary>
public class UserInGameProgressData
{
	public float gameLevelProgressPercent;
	public int gameLevelNumber;
	public int gameLevelGoldBonus;

	/// <summary>
	/// Initializes UserInGameProgressData.
	/// </summary>
	public UserInGameProgressData()
	{
		gameLevelProgressPercent = 0;
		gameLevelNumber = 1;
		gameLevelGoldBonus = 0;
	}

	/// <summary>
	/// Initializes UserInGameProgressData with JSON Object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public UserInGameProgressData(JSONObject jsonObj)
	{
		// Defaults are set first so a null object still leaves level 1.
		this.gameLevelProgressPercent = 0;
		this.gameLevelNumber = 1;
		this.gameLevelGoldBonus = 0;

		initWithJSONObject(jsonObj);
	}

	/// <summary>
	/// Initializes UserInGameProgressData with JSON Object.
	/// </summary>
	/// <param name="jsonObj">JSON Object.</param>
	public void initWithJSONObject(JSONObject jsonObj)
	{
		if (jsonObj == null || jsonObj.IsNull)
		{
			Debug.LogError("UserInGameProgressData initWithJSONObject: jsonObj null");
			return;
		}

		gameLevelNumber = (int)jsonObj["GameLevelNumber"].f;
		gameLevelProgressPercent = jsonObj["GameLevelProgressPercent"].f;
		// GoldBonus is cut to an integer.
		gameLevelGoldBonus = (int)jsonObj["GoldBonus"].f;
	}

	/// <summary>
	/// Returns data of user in-game progress for reporting purposes.
	/// </summary>
	/// <returns>Data of user in-game progress.</returns>
	public override string ToString()
	{
		return "[UserInGameProgressData] gameLevelNumber:" + gameLevelNumber + "\ngameLevelProgressPercent:" + gameLevelProgressPercent;
	}
}
