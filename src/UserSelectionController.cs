/*
 * Drives the login screen. A guest choice or a Facebook connect starts a request chain, and each
 * UserManagerLoaded handler, given a result, issues the next UserManager request. The chain runs
 * user, playing user, avatar, levels, wheel items, then paywall data, and a profile response
 * finally loads the Lobby scene. The loading flag ties it together: it hides the choice buttons
 * and gates the final scene load, so a failure or reset that clears it stops the chain from
 * opening the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserSelectionController : MonoBehaviour {

	public LoadingAnimationController loadingAnimationController;

    public UIButton guestUserButton;
    public UIButton fbConnectButton;
    public UIPlayTween buttonsTweener;

    bool loading;

    private void Start() {

        // Stores this controller on the UserManager singleton before any request is started from
        // this screen.
        IZSingleton<UserManager>.Instance.userSelectionController = this;

        // An auto-connect request or an existing Facebook session skips the choice buttons. The
        // flag is cleared first so the automatic connect happens only once.
        if(IZSingleton<UserManager>.Instance.shouldAutomaticlyConnectFB || IZSingleton<FacebookManager>.Instance.IsLoggedInViaFacebook()) {

            SetLoading(false);

            IZSingleton<UserManager>.Instance.shouldAutomaticlyConnectFB = false;
            DidSelectConnectWithFB();

        } else {

            // Otherwise the overlay is hidden and the button tween replays from its start, so the
            // choice buttons animate in.
            loadingAnimationController.HideLoadingContainer(false);
            SetLoading(false);
            buttonsTweener.resetOnPlay = true;
            buttonsTweener.Play(true);

        }
    }

    public void DidSelectGuestUser() {

        SetLoading(true);
        IZSingleton<UserManager>.Instance.GetAuthenticatedAnonymousUser();

    }

    public void DidSelectResetUserButton() {

        Debug.Log("DidSelectResetUserButton");

        // Clears stored user data, ends any Facebook session, drops the loading state and stops
        // this controller's coroutines. It then empties Unity's download cache and the
        // spun-machine analytics list.
        IZSingleton<UserManager>.Instance.ClearSavedUser(true, true, true);
        if (IZSingleton<FacebookManager>.Instance.IsLoggedInViaFacebook()) {
            IZSingleton<FacebookManager>.Instance.Logout(false);
        }

        SetLoading(false);

        StopAllCoroutines();

        Debug.Log("Resetting download cache");
        Caching.CleanCache();

        Analytics.ClearSpinnedMachines();
    }

    public void DidSelectConnectWithFB() {

        SetLoading(true);

        // Both branches pass the same success and failure callbacks; they differ only in whether a
        // login step is included.
        if(IZSingleton<FacebookManager>.Instance.IsLoggedInViaFacebook()) {
            Debug.Log("DidSelectConnectWithFB token already exists - just init");
            IZSingleton<FacebookManager>.Instance.FBInitOnly(IZSingleton<UserManager>.Instance.GetAuthenticatedFacebookUser, failedFacebookAuth);

        } else {
            Debug.Log("DidSelectConnectWithFB token doesn not exist - init and login");
            IZSingleton<FacebookManager>.Instance.FBInitAndLogin(IZSingleton<UserManager>.Instance.GetAuthenticatedFacebookUser, failedFacebookAuth);
        }

    }

    public void HandleFacebookExceptionFromServer() {

        Debug.Log("HandleFacebookExceptionFromServer - token invalid - exception from server");
        // Used when the server rejects the token: it always runs init and login again instead of
        // the init-only path.
        IZSingleton<FacebookManager>.Instance.FBInitAndLogin(IZSingleton<UserManager>.Instance.GetAuthenticatedFacebookUser, failedFacebookAuth);

    }

    public void failedFacebookAuth(int parsedError) {
        Debug.LogError("facebook auth failed, reason: " + parsedError);
        SetLoading(false);
        IZSingleton<FacebookManager>.Instance.DeleteFBAccessToken(true);
        GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorFacebookAuthentication, false, null, true);

    }

    public void SetLoading(bool loading) {

        Debug.Log("SetLoading: " + loading);

        // The stored flag is checked in UserManagerLoadedProfileResponse, so a response arriving
        // after loading was cleared does not open the lobby.
        this.loading = loading;

        if(loading) {
            loadingAnimationController.ShowLoadingContainer(true);
        } else {
            loadingAnimationController.HideLoadingContainer(true);
        }

        // Buttons are both disabled and hidden while loading, so a second request cannot be
        // started mid-chain.
        guestUserButton.enabled = !loading;
        fbConnectButton.enabled = !loading;
        guestUserButton.gameObject.SetActive(!loading);
        fbConnectButton.gameObject.SetActive(!loading);

    }

    public void UserManagerLoadedUser(User user) {

        // A null or unverified user only logs an error, leaving the loading state as it was. The
        // same holds for each null result in the handlers below.
        if (user != null && user.verified) {
            IZSingleton<UserManager>.Instance.GetPlayingUser();
        } else {
            Debug.LogError("Error loading the user");
        }
    }

    public void UserManagerLoadedUserAvatarTexture(Texture2D userAvatarTexture) {
        if(userAvatarTexture != null) {
            IZSingleton<UserManager>.Instance.currentUser.userAvatarTexture = userAvatarTexture;
            IZSingleton<UserManager>.Instance.GetLevels();
        } else {
            Debug.LogError("Error loading the playingUser");
        }
    }

    public void UserManagerLoadedPlayingUser(PlayingUser playingUser) {
        if(playingUser != null) {
            IZSingleton<UserManager>.Instance.currentUser.UpdateWithPlayingUser(playingUser);
            IZSingleton<UserManager>.Instance.GetUserAvatar(playingUser);
        } else {
            Debug.LogError("Error loading the playingUser");
        }
    }

    public void UserManagerLoadedLevels(Levels levels) {
        if(levels != null) {
            IZSingleton<UserManager>.Instance.GetBonusWheelItems();
        } else {
            Debug.LogError("Error loading the levels");
        }
    }

    public void UserManagerLoadedWheelItems(BonusWheelItems wheelItems) {
        if(wheelItems != null) {
            IZSingleton<UserManager>.Instance.currentUser.bonusWheelItems = wheelItems;
            IZSingleton<UserManager>.Instance.currentUser.TimeInMilisecondsUntilWheelFreeSpin = wheelItems.periodicBonusInMillisecond;

            // A free-spin countdown of 0 means a spin is due now, so one is granted immediately.
            if (wheelItems.periodicBonusInMillisecond == 0) {
                Debug.LogWarning("adding a free spin to the user since the timer is 0 in the wheelitems"); 
                IZSingleton<UserManager>.Instance.currentUser.GrantFreeSpin();
            }

            IZSingleton<UserManager>.Instance.GetPaywallData();
        } else {
            Debug.LogError("Error loading the WheelItems");
        }
    }

    public void UserManagerLoadedProfileResponse(ProfileResponse response) {

        if(response != null && loading) {

            LoadSlotSelection();

        } else {

            Debug.LogError("Error loading the ProfileResponse");

        }
    }

    public void LoadSlotSelection() {
        StartCoroutine(LoadSlotSelectionAsync());
    }

    IEnumerator LoadSlotSelectionAsync() {

        // Loads the Lobby scene asynchronously; yielding the operation keeps the coroutine running
        // until the load completes.
        AsyncOperation loadOp = Application.LoadLevelAsync("Lobby");
        yield return loadOp;
    }
}
