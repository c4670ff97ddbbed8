/*
 * Wraps Facebook SDK initialization and read-permission login, and keeps the resulting access
 * token both in memory and in PlayerPrefs under "fbToken". FBInitAndLogin and FBInitOnly store the
 * caller's callbacks in shared fields, initialize the SDK if needed, and then either log in
 * (InitDelegate, then LoginCB) or report success with a null result. LoginCB saves the token
 * through the singleton instance, runs the success or failure callback, and clears both callbacks.
 * GetFBAccessToken falls back to the saved copy, so IsLoggedInViaFacebook reports true for a token
 * stored in an earlier session.
 */
using UnityEngine;

using Facebook.Unity;

[Prefab]
public class FacebookManager : IZSingleton<FacebookManager>
{
    public string accessToken;

    /// <summary>
    /// Caller callbacks are held between the request and the SDK's reply; another FBInitAndLogin or
    /// FBInitOnly call before that reply replaces them.
    /// </summary>
    private System.Action<ILoginResult> successCallback;
    private System.Action<int> failureCallback;

    public void FBInitAndLogin(System.Action<ILoginResult> successCallback = null, System.Action<int> failureCallback = null)
    {
        this.successCallback = successCallback;
        this.failureCallback = failureCallback;

        // FB.Init runs the delegate once the SDK is ready; when it is already initialized, the
        // delegate is called directly so both paths continue the same way.
        if(!FB.IsInitialized)
        {
            FB.Init(InitDelegate);
        }
        else
        {
            InitDelegate();
        }
    }

    public void FBInitOnly(System.Action<ILoginResult> successCallback = null, System.Action<int> failureCallback = null)
    {
        this.successCallback = successCallback;
        this.failureCallback = failureCallback;

        if(!FB.IsInitialized)
        {
            FB.Init(InitOnlyDelegate);
        }
        else
        {
            InitOnlyDelegate();
        }
    }

    /// <summary>
    /// Success is reported with a null result because no login took place; only successCallback is
    /// cleared here, and failureCallback stays set until LoginCB or the next init call.
    /// </summary>
    private void InitOnlyDelegate()
    {
        if(successCallback != null)
        {
            successCallback(null);
        }
        successCallback = null;
    }

    public void InitDelegate()
    {
        // The outcome arrives asynchronously in LoginCB.
        FB.LogInWithReadPermissions(null, LoginCB);
    }


    public void DeleteFBAccessToken(bool shouldSave = true)
    {
        Debug.Log("DeleteFBAccessToken --------");
        SetFBAccessToken(null, shouldSave);
    }

    public void SetFBAccessToken(string accessToken, bool shouldSave = true)
    {
        Debug.Log ("SetFBAccessToken: " + (string.IsNullOrEmpty(accessToken) ? "cleared" : "set"));
        this.accessToken = accessToken;
        // A null or empty token removes the saved key, so GetFBAccessToken cannot restore an older
        // token.
        if(string.IsNullOrEmpty(accessToken))
        {
            PlayerPrefs.DeleteKey("fbToken");
        }
        else
        {
            PlayerPrefs.SetString("fbToken", accessToken);
        }

        // With shouldSave false the change stays in PlayerPrefs memory until a later save.
        if(shouldSave)
        {
            PlayerPrefs.Save();
        }
    }

    public string GetFBAccessToken()
    {
        if(!string.IsNullOrEmpty(accessToken))
        {
            return accessToken;
        }

        // Falls back to the copy written by SetFBAccessToken and caches it in the field, so later
        // calls skip PlayerPrefs; an empty saved value yields null.
        string savedAccessToken = PlayerPrefs.GetString("fbToken");
        if(!string.IsNullOrEmpty(savedAccessToken))
        {
            accessToken = savedAccessToken;
            return accessToken;
        }

        return null;
    }

    public void LoginCB(ILoginResult result)
    {
        // Checks the SDK login state rather than the result, so any outcome that is not logged in,
        // errors included, is reported as FBUserCancelledLogin.
        if(FB.IsLoggedIn)
        {
            string tempToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            
            Debug.Log("LoginCB - tempToken received");
            IZSingleton<FacebookManager>.Instance.SetFBAccessToken(tempToken);
            
            if(successCallback != null)
            {
                successCallback(result);
            }
        }
        else
        {
            Debug.Log("FB User cancelled login");
            if(failureCallback != null)
                failureCallback(ErrorTypes.FBUserCancelledLogin);
        }

        // Clearing both callbacks means each request is answered at most once.
        successCallback = null;
        failureCallback = null;
    }

    public void Logout(bool shouldRestart = false) 
    {
        FB.LogOut();
        IZSingleton<UserManager>.Instance.ClearSavedUser(true, false, true);
        if(shouldRestart)
        {
            Utilities.RestartApplication();
        } 
    }

    public void ActivateApp() 
    {
        FB.ActivateApp();
    }

    public bool IsLoggedInViaFacebook()
    {
        // True whenever a token is cached or saved, even if the SDK session itself has ended.
        string token = GetFBAccessToken();
        Debug.Log ("IsLoggedInViaFacebook: " + !string.IsNullOrEmpty (token));
        return !string.IsNullOrEmpty (token);
    }
}
