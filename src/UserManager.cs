/*
 * Keeps the signed-in user and runs the login and startup data loads; each load is a Connection
 * request whose success callback decodes the UTF-8 body, updates currentUser and notifies
 * userSelectionController when one is set. Login is anonymous or through Facebook, and credentials
 * are stored in PlayerPrefs under a primary key set and a BK_ backup set. After login,
 * GetPaywallData starts a chain: paywall success stores the list, slot settings then load and hand
 * that list to IAPManager, and the profile response is fetched and broadcast to registered
 * listeners. Most failures log and show the generic retry popup. The session counter advances at
 * most once per run through a static flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Prefab]
public class UserManager : IZSingleton<UserManager>
{
	public UserSelectionController userSelectionController;
    /// <summary>
    /// Listeners told about every profile fetch result, in list order; null entries are skipped
    /// rather than removed.
    /// </summary>
    public List<ProfileResponseChangeDelegate> profileResponseChangeDelegates = new List<ProfileResponseChangeDelegate>();
	public User currentUser;
	public Levels XPLevels;
	public List<PaywallData> paywallDataList;
    /// <summary>
    /// Used when Facebook login runs without userSelectionController; it receives
    /// FacebookLoginResultEnum.SUCCESS cast to int.
    /// </summary>
    public Action<int> facebookSeamlessLoginSuccessCB;
    /// <summary>
    /// Receives ErrorTypes.FBTokenExpired when the server reports an OAuth exception, or the parsed
    /// error code when the request fails, and only when userSelectionController is null.
    /// </summary>
    public Action<int> facebookSeamlessLoginFailureCB;

	//Debug
	public SlotMachinesSettings slotSettings;
	public TextAsset defaultSlotConfiguration;
	public bool slotConfigurationDebugMode;

	/// <summary>
	/// Set before each login request from whether any primary or backup user id key exists, copied
	/// onto currentUser.isFirstTimeLogin on success, then cleared.
	/// </summary>
	public bool isFirstAutentication;
    public bool shouldAutomaticlyConnectFB = false;

    //temp music save
    public float lobbyMusicSavedTime;

    //Alert
    public AlertHelper alertHelper;
    
    public override void Init() 
    {
		// ClearSavedUser and GetPlayingUserSuccess call into alertHelper, so Init must run before
		// either.
		alertHelper = new AlertHelper();
    }
    #region SlotMachines

	//will be called when an alert has been received and one slot will be unlocked
	public void UnlockedSlotMachine(int machineType)
	{
		// With no user loaded the unlock is dropped silently; an unknown machine id is only
		// logged.
		if (currentUser != null)
		{
			if (currentUser.gamesData.ContainsKey(machineType))
			{
				currentUser.gamesData[machineType].isLocked = false;
			}
			else 
			{
				Debug.LogError("the unlocked machine is not present in the gamesData");
			}
		}
	}
    #endregion

    #region login
    public void GetAuthenticatedAnonymousUser()
    {
	    PersistentUser savedUser = this.GetSavedUser();
      	PersistentUser backupUser = this.GetBackupAnonymousUser();
	    // Facebook user id written by the last successful Facebook login, or empty; it is sent
	    // with the anonymous login request.
	    string facebookUserId = PlayerPrefs.GetString("LatestFacebookUserId", String.Empty);
        string savedToken = String.Empty;

	    // A user counts as returning if either the primary or the backup user id key exists, and
	    // the primary anonymous token wins over the backup one. With neither, savedToken stays
	    // empty when the request is sent.
	    if (this.IsPersistentUserValid() || this.IsBackupUserValid()) {
			Debug.Log("IS PERSISTENT USER VALID TRUE");
			this.isFirstAutentication = false;
			savedToken = this.IsPersistentUserValid() ? savedUser.anonymousToken : backupUser.anonymousToken;
		} else {
			Debug.Log("IS PERSISTENT USER VALID FALSE");
			this.isFirstAutentication = true;
		}

        IZSingleton<Connection>.Instance.GetAuthenticatedAnonymousUser(this.GetAuthenticatedAnonymousUserSuccess, this.GetAuthenticatedAnonymousUserFailure, savedToken, facebookUserId);
    }
    
    private void GetAuthenticatedAnonymousUserSuccess(WWW www)
    {
        string userResponse = System.Text.Encoding.UTF8.GetString(www.bytes);
		currentUser = new User();
        currentUser.initWithAuthenticationResponse(userResponse, true);
        Debug.Log("Loaded User:" + currentUser);
	    // The flag is read and reset here, so only the first successful login after the check
	    // reports a first-time login.
	    currentUser.isFirstTimeLogin = this.isFirstAutentication;
		this.isFirstAutentication = false;

	    Analytics.SetUserId(this.currentUser.userId);
		PlayerPrefs.SetString("LatestAnonymousUserId", this.currentUser.userId);
		PlayerPrefs.Save();

        // The backup keys are refreshed on every anonymous login, while the primary keys are
        // written only for a verified user with valid credentials, so the backup can outlive a
        // cleared primary set.
        this.SaveBackupAnonymousUser(this.currentUser.anonymousToken, this.currentUser.appToken, this.currentUser.userId);
        this.SaveCurrentUserAsPersistent();

	    // Advances the session counter only if this run has not already done so.
	    UserManager.IncrementCurrentUserSessionNumber();

	    if (this.userSelectionController != null)
		{
			this.userSelectionController.UserManagerLoadedUser(this.currentUser);
		}
    }
    
    private void GetAuthenticatedAnonymousUserFailure(WWW www, int parsedError)
    {
        Debug.LogError("GetAuthenticatedAnonymousUserFailure" + www.error);
        Debug.LogError("GetAuthenticatedAnonymousUserFailure" + parsedError);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
    }

    public void GetAuthenticatedFacebookUser(Facebook.Unity.ILoginResult fbResult = null)
    {
        Debug.Log("GetAuthenticatedFacebookUser");

        // A null seamless success callback is treated as an interactive login, where the selection
        // screen shows its loading state.
        if (this.facebookSeamlessLoginSuccessCB == null)
        {
            this.userSelectionController.SetLoading(true);
        }

        // Despite its name this holds the user id saved by the last anonymous login; it is sent as
        // the last argument, after the Facebook access token.
        string facebookToken = PlayerPrefs.GetString("LatestAnonymousUserId", String.Empty);
        PersistentUser savedUser = this.GetSavedUser();
        PersistentUser backupUser = this.GetBackupAnonymousUser();

        if (this.IsPersistentUserValid() || this.IsBackupUserValid())
        {
            this.isFirstAutentication = false;
        }
        else
        {
            this.isFirstAutentication = true;
        }

        string accessToken = IZSingleton<FacebookManager>.Instance.GetFBAccessToken();
        
        // An empty token is still sent; this check only decides the log line.
        if (!string.IsNullOrEmpty(accessToken))
        {
            Debug.Log("GetAuthenticatedFacebookUser token found");
        }

        IZSingleton<Connection>.Instance.GetAuthenticatedFacebookUser(
            GetAuthenticatedFacebookUserSuccess,
            GetAuthenticatedFacebookUserFailure,
            accessToken,
            facebookToken);
    }

    private void GetAuthenticatedFacebookUserSuccess(WWW www)
    {
        string userResponse = System.Text.Encoding.UTF8.GetString(www.bytes);
        Debug.Log("GetAuthenticatedFacebookUserSuccess: " + userResponse);
        
        // Handle Facebook Exception lost token
        if (userResponse.Contains("FacebookOAuthException"))
        {
            // The server reports an expired Facebook token inside a successful HTTP response, so
            // the body text is searched. The saved token is deleted, and the interactive
            // controller takes precedence over the seamless failure callback.
            IZSingleton<FacebookManager>.Instance.DeleteFBAccessToken(true);
            Debug.Log("GetAuthenticatedFacebookUserSuccess - FacebookOAuthException");
            if (this.userSelectionController != null)
            {
                this.userSelectionController.HandleFacebookExceptionFromServer();
            }
            else if (this.facebookSeamlessLoginFailureCB != null)
            {
                this.facebookSeamlessLoginFailureCB(ErrorTypes.FBTokenExpired);
            }
            return;
        }
        
        User newUser = new User();
        newUser.initWithAuthenticationResponse(userResponse, true);

        // When the same user logs in again, the loaded data is merged into the existing object
        // through UpdateWithUser, so references already held to currentUser keep seeing it.
        if (this.currentUser != null && this.currentUser.userId == newUser.userId)
        {
            currentUser.UpdateWithUser(newUser);
        }
        else
        {
            currentUser = newUser;
        }

        currentUser.isFirstTimeLogin = this.isFirstAutentication;
        this.isFirstAutentication = false;
        
        string userID = currentUser.userId;
        Analytics.SetUserId(userID);
        
        // Stored so the next anonymous login sends this id as facebookUserId.
        PlayerPrefs.SetString("LatestFacebookUserId", currentUser.userId);
        PlayerPrefs.Save();
        
        // Unlike the anonymous path, the BK_ backup keys are not written here.
        this.SaveCurrentUserAsPersistent();

        UserManager.IncrementCurrentUserSessionNumber();
        
        // The interactive controller wins; the seamless success callback is used only when there
        // is no controller.
        if (this.userSelectionController != null)
        {
            this.userSelectionController.UserManagerLoadedUser(currentUser);
        }
        else if (this.facebookSeamlessLoginSuccessCB != null)
        {
            this.facebookSeamlessLoginSuccessCB((int)FacebookLoginResultEnum.SUCCESS);
        }

    }

    private void GetAuthenticatedFacebookUserFailure(WWW www, int parsedError)
    {
        Debug.LogError("GetAuthenticatedFacebookUserFailure" + www.error);
        Debug.LogError("GetAuthenticatedFacebookUserFailure" + parsedError);
		// The Facebook token is dropped on any failure. The seamless callback fires only without a
		// controller, but the retry popup appears in both cases.
		IZSingleton<FacebookManager>.Instance.DeleteFBAccessToken(true);
		if (this.userSelectionController == null && this.facebookSeamlessLoginFailureCB != null)
			this.facebookSeamlessLoginFailureCB(parsedError);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
    }
    #endregion

    #region profile
    public void GetSlotSettings()
	{
		// Debug mode reads the bundled TextAsset as ASCII and skips the network; both paths
		// continue through LoadSlotSettings and then GetProfileResponse.
		if (slotConfigurationDebugMode)
		{
			Debug.LogWarning("GetSlotSettings: Warning DEBUG MODE ACTIVE");
			string slotConfigurationString = System.Text.Encoding.ASCII.GetString(defaultSlotConfiguration.bytes);
			LoadSlotSettings(slotConfigurationString);
			GetProfileResponse();
		}
		else
		{
			IZSingleton<Connection>.Instance.GetSlotMachinesSettings(GetSlotSettingsSuccess, GetSlotSettingsFailure, 
				currentUser.appToken, currentUser.userId);
		}
	}

	#region callbacks
	void GetSlotSettingsSuccess(WWW www)
	{
		Debug.Log("AAA: GetSlotSettings - Success");
		string slotConfigurationString = System.Text.Encoding.UTF8.GetString(www.bytes);
		LoadSlotSettings(slotConfigurationString);

		GetProfileResponse();
	}

	void GetSlotSettingsFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetSlotSettings - Failure error: " + www.error + "parsedError: " + parsedError);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
	#endregion

	private void LoadSlotSettings(string jsonString)
	{
		Debug.Log("AAA: LoadSlotSettings");
		// The server nests JSON objects as escaped strings, and these three replacements unwrap
		// them. Traced on "a":"{\"b\":1}", the first gives "a":{\"b\":1}", the second
		// "a":{\"b\":1}, and the third, which removes every backslash, "a":{"b":1},.
		jsonString = jsonString.Replace(@":""{", @":{");
		jsonString = jsonString.Replace(@"}"",", @"},");
		jsonString = jsonString.Replace(@"\", string.Empty);
		
		slotSettings = new SlotMachinesSettings();
		slotSettings.initWithJSON (jsonString);

		//sort by order
		slotSettings.slotConfigurations = slotSettings.slotConfigurations.OrderBy(x => x.Value.order).ToDictionary(x => x.Key, x => x.Value);

		// Needs currentUser and, for the IAP setup, paywallDataList, which is why slot settings
		// load only after LoadedPaywallData has stored that list.
		currentUser.UpdateWithSlotSettings (slotSettings);
		IZSingleton<IAPManager>.Instance.PrepopulateWithPackagesAndInitialise(slotSettings.promotions, IZSingleton<UserManager>.Instance.paywallDataList);
	}

	public void GetProfileResponse()
	{
		IZSingleton<Connection>.Instance.GetProfileResponse(GetProfileResponseSuccess, GetProfileResponseFailure, 
			currentUser.appToken, currentUser.userId);
	}

	#region callbacks
	void GetProfileResponseSuccess(WWW www)
	{
		string profileResponseString = System.Text.Encoding.UTF8.GetString(www.bytes);
		ProfileResponse profileResponse = new ProfileResponse(profileResponseString);
		Debug.Log("Loaded ProfileResponse:" + profileResponse);

		// currentUser is updated before the controller and the listeners are told, so they read
		// the new profile.
		currentUser.UpdateWithProfileResponse(profileResponse);

		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedProfileResponse(profileResponse);

		// Listeners are notified after the controller, each with the same parsed response.
		for (int i = 0; i < this.profileResponseChangeDelegates.Count; i++)
		{
			ProfileResponseChangeDelegate profileResponseChangeDelegate = this.profileResponseChangeDelegates[i];
			if (profileResponseChangeDelegate != null)
			{
				profileResponseChangeDelegate.OnProfileResponseSuccessfulUpdate(profileResponse);
			}
		}
	}

	void GetProfileResponseFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetProfileResponseFailure" + www.error);

		for (int i = 0; i < this.profileResponseChangeDelegates.Count; i++)
		{
			ProfileResponseChangeDelegate profileResponseChangeDelegate = this.profileResponseChangeDelegates[i];
			if (profileResponseChangeDelegate != null)
			{
				// Listeners get the transport error and parsed code joined into one string, and
				// the retry popup follows.
				profileResponseChangeDelegate.OnProfileResponseFailedUpdate(www.error + " - parsedError: " + parsedError);
			}
		}

		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
	#endregion

	// BONUS WHEEL
	public void GetBonusWheelItems()
	{
		IZSingleton<Connection>.Instance.GetWheelItems(GetBonusWheelItemsSuccess, GetBonusWheelItemsFailure, 
			currentUser.appToken, currentUser.userId);
	}

	#region callbacks
	void GetBonusWheelItemsSuccess(WWW www)
	{
		string bonusWheelItemsString = System.Text.Encoding.UTF8.GetString(www.bytes);
		BonusWheelItems wheelItems = new BonusWheelItems(bonusWheelItemsString);
		Debug.Log("Loaded wheelItems:" + wheelItems);

		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedWheelItems(wheelItems);
	}

	void GetBonusWheelItemsFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetBonusWheelItemsFailure" + www.error);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
	#endregion

	// PLAYING USER
	public void GetPlayingUser()
	{
		Debug.Log("AAA: GetPlayingUser, using user id: " + currentUser.userId);
		IZSingleton<Connection>.Instance.GetPlayingUser(GetPlayingUserSuccess, GetPlayingUserFailure, 
			currentUser.appToken, currentUser.userId);
	}

	#region callbacks
	void GetPlayingUserSuccess(WWW www)
	{
		string playingUserResponse = System.Text.Encoding.UTF8.GetString(www.bytes);

		PlayingUser playingUser = new PlayingUser(playingUserResponse);
		Debug.Log("Loaded PlayingUser:" + playingUser);

		// A response that parses but fails IsValid takes the same path as a network failure.
		if (!playingUser.IsValid()) 
		{
			Debug.LogError("GetPlayingUser failed");
			GetPlayingUserFailed(www);
			return;
		}

		currentUser.UpdateWithPlayingUser(playingUser);
		// alertHelper receives the same playing user as currentUser, before the controller is
		// notified.
		alertHelper.UpdateWithPlayingUser(playingUser);
		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedPlayingUser(playingUser);
	}

	void GetPlayingUserFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetPlayingUserFailure" + www.error);
		GetPlayingUserFailed(www);
	}

	void GetPlayingUserFailed(WWW www)
	{
		Debug.LogError("GetPlayingUserFailed: " + www.error);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
	#endregion

	// LEVELS
	public void GetLevels()
	{
		IZSingleton<Connection>.Instance.GetLevels(GetLevelsSuccess, GetLevelsFailure, 
			currentUser.appToken, currentUser.userId);
	}

	#region callbacks
	void GetLevelsSuccess(WWW www)
	{
		string levelsString = System.Text.Encoding.UTF8.GetString(www.bytes);
		Levels levels = new Levels(levelsString);
		Debug.Log("Loaded Levels:" + levels);

		// Kept in XPLevels for later lookups before the controller is told.
		XPLevels = levels;
		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedLevels(levels);
	}

	void GetLevelsFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetLevelsFailure" + www.error);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
	#endregion

	// USER AVATAR
	public void GetUserAvatar(PlayingUser user)
	{
		// Backslashes are stripped so escaped slashes written as \/ become plain /.
		IZSingleton<Connection>.Instance.GetImageFromUrl(user.avatar.imageURL.Replace(@"\", string.Empty), GetUserAvatarSuccess, GetUserAvatarFailure);
	}

	#region callbacks
	void GetUserAvatarSuccess(WWW www)
	{
		Texture2D downloadedTexture = www.texture;
		// On a null texture, currentUser keeps whatever avatar texture it already had.
		if( downloadedTexture == null) 
		{
			Debug.LogError("User avatar link is broken" + www.url);
		}
		else
		{
			Debug.Log("GetUserAvatar success!");
			currentUser.userAvatarTexture = downloadedTexture;
		}

		// Send the texture even if it's null
		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedUserAvatarTexture(downloadedTexture);
	}

	void GetUserAvatarFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetUserAvatarFailure: " + www.error);
		Debug.LogError("GetUserAvatarFailure Parsed: " + parsedError);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);

		// Send the texture even if it's null
		if (userSelectionController != null)
			userSelectionController.UserManagerLoadedUserAvatarTexture(null);
	}
	#endregion

	// PAYWALLS
	public void GetPaywallData()
	{
		IZSingleton<Connection>.Instance.GetPaywallData(GetPaywallDataSuccess, GetPaywallDataFailure, 
			currentUser.appToken, currentUser.userId);
	}

	#region callbacks
	private void GetPaywallDataSuccess(WWW www)
	{
		string response = System.Text.Encoding.UTF8.GetString(www.bytes);
		JSONObject responseObj = new JSONObject(response);

		string error = responseObj["Error"].str;
		// Status is read as a JSON number and cast to StatusEnum; a non-success status is only
		// logged, and the Data field is still parsed.
		StatusEnum status = (StatusEnum)(int)responseObj["Status"].n;

		if (status != StatusEnum.Success)
		{
			Debug.LogError("GetPaywallDataSuccess: error, wrong status");
		}

	    JSONObject dataObj = responseObj["Data"];
        
		List<PaywallData> paywallData = null;
	    
	    List<JSONObject> paywallDataObj = dataObj["Paywalls"].list;

		// An empty Paywalls array leaves paywallData null, which LoadedPaywallData treats as an
		// error, stopping the startup chain.
		if (paywallDataObj.Count == 0)
		{
			Debug.LogError("no paywallItems were returned from the server");

		}
		else 
		{
			paywallData = new List<PaywallData>();
			foreach (JSONObject paywallJSON in paywallDataObj)
			{
				PaywallData newPaywallData = new PaywallData(paywallJSON);
				paywallData.Add(newPaywallData);
			}
		}

		LoadedPaywallData(paywallData);
	}

	private void GetPaywallDataFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetPaywallDataFailure" + www.error);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}

	public void LoadedPaywallData(List<PaywallData> paywallDataList)
	{
		Debug.Log("AAA: LoadedPaywallData");

		// Only a non-empty list continues the chain into GetSlotSettings; null or empty shows the
		// retry popup instead.
		if (paywallDataList != null && paywallDataList.Count > 0)
		{
			// Stored through the singleton Instance, the same object LoadSlotSettings reads from.
			IZSingleton<UserManager>.Instance.paywallDataList = paywallDataList;
			GetSlotSettings();
		}
		else
		{
			Debug.LogError("Error loading the PaywallData");
			GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
		}
	}
	#endregion

	public bool IsPersistentUserValid()
	{
		// Valid means only that the key exists; its value may still be empty or in the older float
		// format handled below.
		return PlayerPrefs.HasKey("userId");
	}

	public bool IsBackupUserValid()
	{
		return PlayerPrefs.HasKey("BK_userId");
	}

	public PersistentUser GetSavedUser()
	{
		if (this.IsPersistentUserValid() == true)
		{
			string id = PlayerPrefs.GetString("userId");

			// Older saves stored the id as a float, so an empty string read falls back to a float
			// read: a stored 12345 becomes "12345" and is rewritten as a string. With no float
			// either, id becomes "-1" and nothing is written back.
			if (String.IsNullOrEmpty(id) == true)
			{
				Debug.LogWarning("found invalid old format for userId, trying the conversion");
				float oldStyle = PlayerPrefs.GetFloat("userId", -1);
				id = string.Concat(oldStyle, string.Empty);

				//converted with success?
				if (oldStyle != -1)
				{
					Debug.Log("new format looks good, time to save it");
					PlayerPrefs.SetString("userId", id);
					PlayerPrefs.Save();
				}

				Debug.Log("new format userId: " + id);
			}

			PersistentUser persistentUser = new PersistentUser(
				PlayerPrefs.GetString("anonymousToken"),
				PlayerPrefs.GetString("appToken"),
				id,
				IZSingleton<FacebookManager>.Instance.GetFBAccessToken()
			);

			return persistentUser;
		}

		// Without the key an empty PersistentUser is returned.
		return new PersistentUser();
	}

	public PersistentUser GetBackupAnonymousUser()
	{
		//continuing conversion...
		//NOTE: userID saved as float, now string, so we need to convert from either way
		string id = PlayerPrefs.GetString("BK_userId");
		// There is no HasKey check first, so a missing BK_userId also takes the float fallback and
		// yields "-1".
		if (string.IsNullOrEmpty(id)) 
		{
			Debug.LogWarning("found invalid old format for BK_userId, trying the conversion");
			float oldStyle = PlayerPrefs.GetFloat("BK_userId", -1);
			id = string.Concat(oldStyle, string.Empty);

			//converted with success?
			if (oldStyle != -1)
			{
				Debug.Log("new format looks good, time to save it");
				PlayerPrefs.SetString("BK_userId", id);
				PlayerPrefs.Save();
			}

			Debug.Log("new format BK_userId: " + id);
		}

		// Backup entries carry no Facebook token.
		PersistentUser pUser = new PersistentUser(
			PlayerPrefs.GetString("BK_anonymousToken"),
			PlayerPrefs.GetString("BK_appToken"),
			id,
			null
		);

		return pUser;
	}

	public void SaveBackupAnonymousUser(string anonymousToken, string appToken, string userId)
	{
		PlayerPrefs.SetString("BK_anonymousToken", anonymousToken);
		PlayerPrefs.SetString("BK_appToken", appToken);
		PlayerPrefs.SetString("BK_userId", userId);
		PlayerPrefs.Save();
	}

	public bool SaveCurrentUserAsPersistent()
	{
        // Only a verified user with valid credentials is written; otherwise nothing changes and
        // false is returned.
        if (currentUser.verified.Equals(true) && currentUser.HasValidCredentials())
        {
			bool userChanged = false;

			if (PlayerPrefs.HasKey("userId"))
			{
				string id = PlayerPrefs.GetString("userId");

				if (String.IsNullOrEmpty(id) == true)
				{
					Debug.LogWarning("found invalid old format for userId, trying the conversion");
					float oldStyle = PlayerPrefs.GetFloat("userId", -1);
					id = string.Concat(oldStyle, string.Empty);

					//converted with success?
					if (oldStyle != -1)
					{
						Debug.Log("new format looks good, time to save it");
						PlayerPrefs.SetString("userId", id);
						PlayerPrefs.Save();
					}
					Debug.Log("new format userId: " + id);
				}

				//is this save for a different user?
				userChanged = !id.Equals(currentUser.userId);

				//user has changed
				if (userChanged == true)
				{
					Debug.LogWarning("user has changed from " + PlayerPrefs.GetString("userId") + " to " + currentUser.userId);
					// A different stored id clears the old primary keys, profile settings, session
					// counter, rate prefs and alert state, but keeps the backup keys and the
					// Facebook token, and leaves saving to the Save below.
					this.ClearSavedUser(false, false, false);
				}
			}

			PlayerPrefs.SetString("anonymousToken", currentUser.anonymousToken);
			PlayerPrefs.SetString("appToken", currentUser.appToken);
			PlayerPrefs.SetString("userId", currentUser.userId);
			PlayerPrefs.Save();


			return true;
		}
		else
		{
            Debug.LogError("error saving the currentUser: verified = " + currentUser.verified  + "valid credentials = " + currentUser.HasValidCredentials());
		}

		return false;
	}

	/// <summary>
	/// The defaults delete the Facebook token and save at once, while keeping the backup keys and
	/// the latest user ids.
	/// </summary>
	public void ClearSavedUser(bool save = true, bool cleanBackup = false, bool shouldDeleteFBAccessToken = true)
	{
		Debug.Log("ClearSavedUser called");
		PlayerPrefs.DeleteKey("anonymousToken");
		PlayerPrefs.DeleteKey("appToken");
		PlayerPrefs.DeleteKey("userId");
        if (shouldDeleteFBAccessToken)
            IZSingleton<FacebookManager>.Instance.DeleteFBAccessToken(save);
		PlayerPrefs.DeleteKey("fbUserId");

		if(cleanBackup == true)
		{
			PlayerPrefs.DeleteKey("BK_anonymousToken");
			PlayerPrefs.DeleteKey("BK_appToken");
			PlayerPrefs.DeleteKey("BK_userId");
			PlayerPrefs.DeleteKey("LatestFacebookUserId");
			PlayerPrefs.DeleteKey("LatestAnonymousUserId");
		}

		ProfileSettingsManager.ResetSettings();
		UserManager.ResetCurrentUserSessionNumber();
		
		// After the reset, if this run has not counted a session yet, the counter becomes 1. If it
		// has, the static flag blocks the increment and the key stays deleted, so
		// CurrentUserSessionNumber reads 0.
		UserManager.IncrementCurrentUserSessionNumber();

		RatePopupManager.ResetRatePrefs();
		
        if (save)
			PlayerPrefs.Save();

        //reset alert
        alertHelper.Reset();
    }

    /// <summary>
    /// Static, so it lasts for the whole process rather than per user or per login; no code here
    /// sets it back to false.
    /// </summary>
    private static bool IncrementedSessionNumber = false;

    public static int CurrentUserSessionNumber()
	{
		int sessionNumber = 0;
		// A missing key reads as 0.
		if (PlayerPrefs.HasKey("CurrentUserSessionNumber"))
		{
			sessionNumber = PlayerPrefs.GetInt("CurrentUserSessionNumber");
		}
		return sessionNumber;
	}

	public static int IncrementCurrentUserSessionNumber()
	{
        // With 4 stored, the first call writes and returns 5, and later calls in the same run
        // return 5 unchanged.
        if (IncrementedSessionNumber)
        {
			//we already incremented it, return it!
			return CurrentUserSessionNumber();
        }

        IncrementedSessionNumber = true;
		int newSessionNumber = CurrentUserSessionNumber() + 1;
		PlayerPrefs.SetInt("CurrentUserSessionNumber", newSessionNumber);
        
        return newSessionNumber;
	}

	public static void ResetCurrentUserSessionNumber()
	{
		// Deleting the key makes CurrentUserSessionNumber return 0 until the next increment that
		// the static flag allows.
		PlayerPrefs.DeleteKey("CurrentUserSessionNumber");
	}
	#endregion
}
