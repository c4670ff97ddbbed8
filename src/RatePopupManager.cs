using UnityEngine;

/// <summary>
/// Asks for a rating of the app once, on the user's RATE_SESSION-th session or later; the answer is kept
/// in PlayerPrefs until the user is reset.
/// </summary>
public static class RatePopupManager
{
	private const int RATE_SESSION = 3;
	private const string RATE_ASKED_KEY = "RateAppAsked";

	public static void ShowRateAppPopupIfNecessary()
	{
		if (PlayerPrefs.HasKey(RATE_ASKED_KEY) || UserManager.CurrentUserSessionNumber() < RATE_SESSION) {
			return;
		}
		PlayerPrefs.SetInt(RATE_ASKED_KEY, 1);
		PlayerPrefs.Save();
		PopupModel popup = new PopupModel(5550001, "Enjoying the game? Please rate us!", "Rate", null, null, PopupType.RateApp);
		popup.popupConfirmedCallback = delegate {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				Application.OpenURL("itms-apps://itunes.apple.com/app/id" + GlobalConfig.itunesID);
			else
				Application.OpenURL("market://details?id=" + GlobalConfig.androidPackage);
		};
		IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
	}

	public static void ResetRatePrefs()
	{
		PlayerPrefs.DeleteKey(RATE_ASKED_KEY);
		PlayerPrefs.Save();
	}
}
