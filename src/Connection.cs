/*
 * Builds request URLs for a game server, runs each request as a coroutine and reports the outcome
 * through caller callbacks. Each endpoint method assembles a path and query string, and
 * completeURL prefixes the base address chosen by GlobalConfig.staging. StartGET or StartPOST then
 * polls the WWW request once per frame until it finishes, reports an error or runs past
 * defaultTimeoutMilliseconds. A finished request with no error goes to defaultSuccessCallback,
 * which parses the body as JSON and checks its Status field before calling the success callback.
 * Every other outcome reaches the failure callback with an integer code, and all requests share
 * one cached header dictionary from httpHeaders.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Reached through IZSingleton&lt;Connection&gt;; the coroutine-starting methods depend on
/// StartCoroutine, so the instance must be live in the scene for any request to run.
/// </summary>
[Prefab]
public class Connection : IZSingleton<Connection>
{
    /// <summary>
    /// Stays null until the first httpHeaders call; after that, every request reuses this same
    /// instance.
    /// </summary>
    private Dictionary<string, string> headers = null;

    /// <summary>
    /// Base address used when GlobalConfig.staging is false; completeURL appends suffixes straight
    /// after the trailing slash.
    /// </summary>
    private string rootURL = "https://balancer.example:3511/";
	/// <summary>
	/// Base address used when GlobalConfig.staging is true.
	/// </summary>
	private string secondaryURL = "https://staging-balancer.example:3511/";

    /// <summary>
    /// Compared against Stopwatch.ElapsedMilliseconds, so 10000 is ten seconds; the check runs once
    /// per frame, so the real wait can overshoot by up to one frame.
    /// </summary>
    public float defaultTimeoutMilliseconds = 10000;

    /// <summary>
    /// Recipient list placed after "mailto:" in SendSupportEmail; it is hidden in the inspector, so
    /// it must be set from code.
    /// </summary>
    [HideInInspector]
    public string supportMailAddresses;


    /// <summary>
    /// url is relative to the selected base address; the response still passes the JSON Status
    /// check in defaultSuccessCallback, so a body that is not JSON ends in the failure callback.
    /// </summary>
    public void httpGET(string url, Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null)
    {
        string serverPath = completeURL(url);
        StartCoroutine(StartGET(serverPath, successCallback, failureCallback));
    }

    /// <summary>
    /// parameters must not be null, because StartPOST reads parameters.data as the request body.
    /// </summary>
    public void httpPOST(string url, WWWForm parameters, Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null)
    {
        string serverPath = completeURL(url);
        StartCoroutine(StartPOST(serverPath, parameters, successCallback, failureCallback));
    }

	/// <summary>
	/// Only ConnectionTesterStatus.Error counts as offline; every other status, including
	/// undetermined results, returns true.
	/// </summary>
	public bool isDeviceOnline()
	{
		bool isConnected = false;

		ConnectionTesterStatus connStatus = Network.TestConnection();

		switch(connStatus) {
		case ConnectionTesterStatus.Error:
			Debug.Log("not connected, got " + connStatus);
			break;
		default:
			isConnected = true;
			break;
		}

		return isConnected;
	}


	#region COROUTINES

    /// <summary>
    /// With staging false and suffix "LobbyAPI/GetLevelExperience?...", the result is rootURL
    /// followed directly by that suffix; no slash is inserted, so suffixes must not start with one.
    /// </summary>
    protected string completeURL(string suffix)
    {
		string selectedURL = secondaryURL;
		if(GlobalConfig.staging == false) {
			selectedURL = rootURL;
		}
		
        string completedURL = selectedURL + suffix;
        return completedURL;
    }

    /// <summary>
    /// Drops everything from the first '?' so tokens and user IDs in the query stay out of the log;
    /// "a/b?Token=x" becomes "a/b", and null or empty input comes back unchanged.
    /// </summary>
    private static string loggableURL(string url)
    {
        if (string.IsNullOrEmpty(url))
            return url;

        int queryIndex = url.IndexOf('?');
        return queryIndex < 0 ? url : url.Substring(0, queryIndex);
    }

    /// <summary>
    /// dataIsRaw skips JSON parsing and the Status check; only GetImageFromUrl passes true.
    /// </summary>
    protected IEnumerator StartGET(string url, Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null, bool dataIsRaw = false)
    {
        Debug.Log("Starting get:" + loggableURL(url));

        // A null postData makes WWW issue a GET; the shared no-cache headers go with every
        // request.
        WWW www = new WWW(url, null, httpHeaders());
        Stopwatch timer = Stopwatch.StartNew();
        // The loop ends on completion, on a reported error or on timeout; WaitForEndOfFrame makes
        // this one check per rendered frame.
        while (!www.isDone && www.error == null && timer.ElapsedMilliseconds < defaultTimeoutMilliseconds)
        {
            yield return new WaitForEndOfFrame();
        }
        timer.Stop();

		// Reaching this branch means the loop ended before completion, normally from the timeout.
		// The failure callback runs before Dispose, so the callback can still read www; after that
		// a generic popup is shown to the user.
		if (!www.isDone) {
			defaultFailureCallback(www, failureCallback);

			Debug.LogError("www is not done " + www.error + " url " + loggableURL(url));
            GlobalPopups.ShowGenericErrorPopup();

			www.Dispose();
		}
		else {
			// A finished request with an empty error string counts as transport success; any error
			// text sends it to the failure path with GenericError.
			bool success = (www != null && string.IsNullOrEmpty(www.error));
			if (success) {
		        defaultSuccessCallback(www, successCallback, failureCallback, dataIsRaw);
       		} else {
		        defaultFailureCallback(www, failureCallback);
	        }	
		}
    }

    /// <summary>
    /// Same polling, timeout and result routing as StartGET; the only difference is that the form's
    /// encoded bytes are sent as the body, which makes WWW issue a POST.
    /// </summary>
    protected IEnumerator StartPOST(string url, WWWForm parameters, Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null, bool dataIsRaw = false)
    {
        Debug.Log("Starting POST:" + loggableURL(url));

        WWW www = new WWW(url, parameters.data, httpHeaders());
        Stopwatch timer = Stopwatch.StartNew();
        while (!www.isDone && www.error == null && timer.ElapsedMilliseconds < defaultTimeoutMilliseconds)
        {
            yield return new WaitForEndOfFrame();
        }
        timer.Stop();

		if (!www.isDone) {
			defaultFailureCallback(www, failureCallback);

			Debug.LogError("www is not done " + www.error + " url " + loggableURL(url));
            GlobalPopups.ShowGenericErrorPopup();
			 
			www.Dispose();
		}
		else {
			bool success = (www != null && string.IsNullOrEmpty(www.error));
			if (success) {
		        defaultSuccessCallback(www, successCallback, failureCallback, dataIsRaw);
       		} else {
		        defaultFailureCallback(www, failureCallback);
	        }	
		}
    }


    /// <summary>
    /// Decodes the body as UTF-8 and parses it as JSON. A parse failure, or a body shorter than 10
    /// characters, reports ErrorTypes.NullJSON. Otherwise the numeric Status field must equal
    /// StatusEnum.Success. Any other status value is passed to the failure callback as the error
    /// code itself, so that int parameter carries both ErrorTypes values and server status values.
    /// </summary>
    protected void defaultSuccessCallback(WWW www, Action<WWW> successChainedCallback = null, Action<WWW, int> failureChainedCallback = null, bool dataIsRaw = false)
    {
        if (dataIsRaw)
        {
            successChainedCallback(www);
            return;
        }

        string rawData = System.Text.Encoding.UTF8.GetString(www.bytes);

        JSONObject responseObj = new JSONObject(rawData, -2, false, false);

        // A body such as "{}" has length 2 and fails here even if it parses, because this length
        // check applies regardless of the parse result.
        if (responseObj == null || rawData.Length < 10)
        {
            Debug.LogError("failed json parsing in connection");
            if (failureChainedCallback != null)
                failureChainedCallback(www, ErrorTypes.NullJSON);
            return;
        }

        // Status is read as a number and truncated to int, so 1.0 becomes 1.
        int responseStatus = (int)responseObj["Status"].n;
        if (responseStatus != (int)StatusEnum.Success)
        {
            if (failureChainedCallback != null)
                failureChainedCallback(www, (int)responseStatus);
            return;
        }

        if (successChainedCallback != null)
        {
            successChainedCallback(www);
            return;
        }
    }

    protected void defaultFailureCallback(WWW www, Action<WWW, int> failureChainedCallback = null)
    {
		Debug.LogError("defaultFailureCallback " + loggableURL(www.url));
        if (failureChainedCallback != null)
            failureChainedCallback(www, (int)ErrorTypes.GenericError);
    }

    /// <summary>
    /// Built once and shared by all requests. The no-cache headers ask intermediaries not to serve
    /// stored responses, which matters because GET endpoints such as Spin and CollectReward change
    /// server state.
    /// </summary>
    protected Dictionary<string, string> httpHeaders()
    {
        if (headers != null)
            return headers;

        headers = new Dictionary<string, string>();
        headers.Add("Cache-Control", "no-cache");
        headers.Add("pragma", "no-cache");

        return headers;
    }
    
    #endregion

    #region SLOTS


    /// <summary>
    /// Only the token is URL-escaped; appUserID and the version are appended as given.
    /// </summary>
    public void GetSlotMachinesSettings(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null, string token = "EDTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param =
            "LobbyAPI/GetAllGamesData?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// started records whether a '?' has been written, so each optional parameter gets the right
    /// separator. With anonymousToken null and originAppUserID "5", the query starts
    /// "?originAppUserID=5&amp;deviceName=...".
    /// </summary>
    public void GetAuthenticatedAnonymousUser(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string anonymousToken = null, string originAppUserID = null)
    {
        string param = "Authentication/AuthenticateAnonymousUser";
        var started = false;
        
        if (anonymousToken != null)
        {
            param += started ? "&" : "?";
            param += "AnonymousToken=" + anonymousToken;
            started = true;
        }

        if (originAppUserID != null)
        {
            param += started ? "&" : "?";
            param += "originAppUserID=" + originAppUserID;
            started = true;
        }

        var platform = SystemInfo.operatingSystem;
        String deviceGroup = null;

        // The device group is "Android" when the OS string contains Android. Otherwise it is
        // "iPad" if the model name contains iPad, and "iPhone" for everything else, including
        // desktop and editor runs.
        if (platform.Contains("Android"))
        {
            deviceGroup = "Android";
        }
        else
        {
            deviceGroup = SystemInfo.deviceModel;
            if (deviceGroup.Contains("iPad"))
            {
                deviceGroup = "iPad";
            }
            else
            {
                deviceGroup = "iPhone";
            }
        }

        // deviceName is always present, so it takes '?' only when neither optional parameter was
        // added.
        param += started ? "&" : "?";
		param += "deviceName=" + WWW.EscapeURL(SystemInfo.deviceName);
		param += "&deviceGroup=" + deviceGroup;
        param += "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// Every parameter is always written; a null facebookToken or originAppUserID concatenates as
    /// an empty string, giving "&amp;originAppUserID=&amp;...".
    /// </summary>
    public void GetAuthenticatedFacebookUser(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string facebookToken = null, string originAppUserID = null)
    {
        var platform = SystemInfo.operatingSystem;
        String deviceGroup = null;

        if (platform.Contains("Android"))
        {
            deviceGroup = "Android";
        }
        else
        {
            deviceGroup = SystemInfo.deviceModel;
            if (deviceGroup.Contains("iPad"))
            {
                deviceGroup = "iPad";
            }
            else
            {
                deviceGroup = "iPhone";
            }
        }


        string param = "Authentication/AuthenticateFBUser?" +
            "userToken=" + facebookToken +
            "&originAppUserID=" + originAppUserID +
            "&deviceName=" + WWW.EscapeURL(SystemInfo.deviceName) +
            "&deviceGroup=" + deviceGroup +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// The bool arguments are written with ToString, so the server receives "True" or "False";
    /// combo is appended as given.
    /// </summary>
    public void GetSpinResult(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "EDTestUser", string appUserID = null, string slotMachineID = "-1", long wonAmount = 200, int betAmount = 20, bool isBonus = false, int winType = 0, bool isFreeSpin = false, string combo = "")
    {
        token = WWW.EscapeURL(token);
        string param =
        "SlotsAPI/Spin?Token=" + token +
            "&AppUserID=" + appUserID +
            "&slotMachineId=" + slotMachineID +
            "&wonAmount=" + wonAmount +
            "&betAmount=" + betAmount +
            "&isBonus=" + isBonus +
            "&winType=" + winType +
            "&isFreeSpin=" + isFreeSpin +
            "&combo=" + combo +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }
	/// <summary>
	/// Same query as GetSpinResult under the tournament path, with roomid appended after the
	/// version.
	/// </summary>
	public void GetSpinResultTournament(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "EDTestUser", string appUserID = null, string slotMachineID = "-1", long wonAmount = 200, int betAmount = 20, bool isBonus = false, int winType = 0, bool isFreeSpin = false, string combo = "", string roomID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/TournamentSlotAPI/Spin?Token=" + token +
			"&AppUserID=" + appUserID +
			"&slotMachineId=" + slotMachineID +
			"&wonAmount=" + wonAmount +
			"&betAmount=" + betAmount +
			"&isBonus=" + isBonus +
			"&winType=" + winType +
			"&isFreeSpin=" + isFreeSpin +
			"&combo=" + combo +
			"&version=" + GlobalConfig.GetVersion()+
			"&roomid=" +roomID;
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}

    /// <summary>
    /// Profile and playing-user info use the same token, user and version query shape under
    /// PlayingUserAPI.
    /// </summary>
    public void GetProfileResponse(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "EDTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "PlayingUserAPI/GetProfile?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    public void GetPlayingUser(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "EDTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "PlayingUserAPI/GetPlayingUserInfo?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// Goes through the same GET path, so a server Status other than success reaches
    /// failureCallback with that status as its code.
    /// </summary>
    public void CollectReward(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "EDTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "PlayingUserAPI/CollectReward?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// Returns the level experience table from LobbyAPI; the query shape matches
    /// GetProfileResponse.
    /// </summary>
    public void GetLevels(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "EDTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "LobbyAPI/GetLevelExperience?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// The token default differs from the slot endpoints, but it is escaped and sent the same way.
    /// </summary>
    public void GetWheelItems(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "BonusWheelAPI/GetWheelItems?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// url is used as-is, without completeURL, and dataIsRaw skips the JSON and Status checks, so
    /// successCallback receives the raw bytes of any finished request.
    /// </summary>
    public void GetImageFromUrl(string url, System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null)
    {
        StartCoroutine(StartGET(url, successCallback, failureCallback, true));
    }

    /// <summary>
    /// Sends only the version, with no token or user.
    /// </summary>
    public void GetInitData(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null)
    {
        string param = "Mobile/API/GetInitData?version=" + GlobalConfig.GetVersion();
        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// The wheel ID is sent as wheelId here, while SlotWheelSpinAndCollect sends it as slotWheelId
    /// under a different path.
    /// </summary>
    public void SpinAndCollect(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null, string wheelID = null)
    {
        token = WWW.EscapeURL(token);
        string param =
        "BonusWheelAPI/SpinAndCollect?Token=" + token +
            "&AppUserID=" + appUserID +
            "&wheelId=" + wheelID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    public void SlotWheelSpinAndCollect(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null, string wheelID = null)
    {
        token = WWW.EscapeURL(token);
        string param =
            "SlotBonusWheelAPI/SpinAndCollect?Token=" + token +
            "&AppUserID=" + appUserID +
            "&slotWheelId=" + wheelID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    public void GetPaywallData(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "PaywallsAPI/GetPaywalls?Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// slotMachineId comes first in the query; parameter order does not change how the server reads
    /// them.
    /// </summary>
    public void UnlockSlotMachine(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null, string slotMachineID = "-1")
    {
        token = WWW.EscapeURL(token);
        string param = "SlotsAPI/UnlockSlotMachine?slotMachineId=" + slotMachineID + 
            "&Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// On Android the endpoint becomes ValidateGooglePayment, and the receipt's escaped "json"
    /// field replaces recepitData when it can be extracted. The "signature" field, with backslashes
    /// removed, becomes the signature. The POST form then carries purchaseData and dataSignature on
    /// Android and transactionReceipt elsewhere.
    /// </summary>
    public void ValidatePayment(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = null, string recepitData = "none", string transID = "stub")
    {
        var method = "ValidatePayment";
        var signature = string.Empty;
        
        if (Application.platform == RuntimePlatform.Android)
        {
            method = "ValidateGooglePayment";
            var innerJson = Utilities.GetJsonFromEscapedStringFieldFromJsonAsString(recepitData, "json");            
            var json = new JSONObject(recepitData);
            
            if (json != null && json.HasField("signature"))
                signature = json["signature"].str.Replace("\\", string.Empty);
            
            // When the inner JSON cannot be extracted, the original receipt string is sent
            // unchanged.
            if (innerJson != null)
                recepitData = innerJson.Print(false, true);
        }

        // Only the method name and version go in the URL; the token, user and receipt travel in
        // the form body.
        string param = string.Format("MobilePaymentsAPI/{0}?version={1}", method, GlobalConfig.GetVersion());
        string https = string.Format("AppUserID={0}&purchaseData={1}&transid={2}&dataSignature={3}", appUserID, recepitData, transID, signature);

        WWWForm form = new WWWForm();
        form.AddField("Token", token);
        form.AddField("AppUserID", appUserID);
        form.AddField("transid", transID);

        if (Application.platform == RuntimePlatform.Android)
        {
            form.AddField("purchaseData", recepitData);
            form.AddField("dataSignature", signature);
        }
        else
        {
            form.AddField("transactionReceipt", recepitData);
        }

        Debug.Log(string.Format("ValidatePayment params: {0}", https));        
        string url = completeURL(param);

        StartCoroutine(StartPOST(url, form, successCallback, failureCallback));
    }

    public void CollectAlert(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
     string token = "VFTestUser", string appUserID = null, string alertID = null)
    {
        token = WWW.EscapeURL(token);
        string param = "PlayingUserAPI/CollectBonus?Token=" + token +
            "&AppUserID=" + appUserID + "&alertID=" + alertID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// The subject embeds the current user's ID and the app version; Application.OpenURL hands the
    /// mailto link to the device's mail client.
    /// </summary>
    public void SendSupportEmail()
    {
        string subject      = "Customer Number - " + UserManager.Instance.currentUser.userId + " - VegasFever " + GlobalConfig.GetVersion();
        string body         = "   ";    //has to have a space otherwise won't show up the default text

        string prependHTTP  = "mailto:" + supportMailAddresses;
        string suffixSubjectAndBody = "?subject=" + EscapeMailField(subject) + "&body=" + EscapeMailField(body);

        string fullFinalUrl = prependHTTP + suffixSubjectAndBody;
        Debug.Log("opening mail url" + fullFinalUrl);

        Application.OpenURL(fullFinalUrl);
    }

    public string EscapeMailField(string field)
    {
        return WWW.EscapeURL(field).Replace("+","%20");
    }

    #endregion

    #region ALERT

    /// <summary>
    /// alertType is sent as its integer enum value, not its name.
    /// </summary>
    public void GetAlerts(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
       string token = "VFTestUser", string appUserID = "1", AlertType alertType = AlertType.Bonus)
    {
        token = WWW.EscapeURL(token);
        string param =
        "AlertAPI/GetAlerts?AlertType=" + ((int)alertType) +
            "&Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    /// <summary>
    /// The alert is identified by AlertId, the first query parameter.
    /// </summary>
    public void AcceptAlert(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
        string token = "VFTestUser", string appUserID = "1", string alertID = "1")
    {
        token = WWW.EscapeURL(token);
        string param =
        "AlertAPI/AcceptAlert?AlertId=" + alertID +
            "&Token=" + token +
            "&AppUserID=" + appUserID +
            "&version=" + GlobalConfig.GetVersion();

        string url = completeURL(param);

        StartCoroutine(StartGET(url, successCallback, failureCallback));
    }

    #endregion

    #region TOURNAMENTS
  
	
	/// <summary>
	/// The tournament endpoints share the token, user and version query; some add a room or
	/// tournament ID.
	/// </summary>
	public void GetAllTournaments(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/GetAllTournaments"+
				"?Token=" + token +
				"&AppUserID=" + appUserID +
				"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}


	public void GetMyTournaments(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/GetMyTournaments"+
			"?Token=" + token +
			"&AppUserID=" + appUserID +
			"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}
	/// <summary>
	/// Entering and fetching results identify the room by roomid, while JoinTournament identifies
	/// the tournament by tournamentID.
	/// </summary>
	public void EnterTournament(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1", string roomID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/EnterTournament"+
			"?roomid=" + roomID +
			"&Token=" + token +
			"&AppUserID=" + appUserID +
			"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}

	/// <summary>
	/// Returns a count of the user's tournaments in progress; the query matches GetMyTournaments.
	/// </summary>
	public void GetTournamentInProgressCount(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/GetMyInProgressTournamentsCount"+
				"?Token=" + token +
				"&AppUserID=" + appUserID +
				"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}


	/// <summary>
	/// tournamentID is appended unescaped, ahead of the token.
	/// </summary>
	public void JoinTournament(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1", string tournamentID  = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/JoinTournament"+
				"?tournamentID=" + tournamentID +
				"&Token=" + token +
				"&AppUserID=" + appUserID +
				"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}
	/// <summary>
	/// Uses the same roomid parameter as EnterTournament, so both calls must be given the same room
	/// identifier for one tournament.
	/// </summary>
	public void GetTournamentResult(System.Action<WWW> successCallback = null, Action<WWW, int> failureCallback = null,
		string token = "VFTestUser", string appUserID = "1", string roomID = "1")
	{
		token = WWW.EscapeURL(token);
		string param =
			"Tournaments/GetResult"+
			"?roomid=" + roomID +
			"&Token=" + token +
			"&AppUserID=" + appUserID +
			"&version=" + GlobalConfig.GetVersion();
		
		string url = completeURL(param);
		
		StartCoroutine(StartGET(url, successCallback, failureCallback));
	}
    #endregion
}
