using UnityEngine;

/// <summary>
/// The settings and profile popup, and the sound and music switches that the rest of the game reads.
/// The switches are kept in PlayerPrefs and are on until the player turns them off.
/// </summary>
public class ProfileSettingsManager : IZSingleton<ProfileSettingsManager>
{
	private const long SETTINGS_POPUP_ID = 7290002;
	private const string SOUNDS_KEY = "SoundsActive";
	private const string MUSIC_KEY = "MusicActive";

	public ProfileSettingsTab selectedTab = ProfileSettingsTab.None;

	private bool settingsPopupOpen = false;

	public static bool SoundsActive {
		get { return PlayerPrefs.GetInt(SOUNDS_KEY, 1) == 1; }
	}

	public static bool MusicActive {
		get { return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1; }
	}

	// The settings popup's switches; music is faded out or in on the lobby at once.
	public void ToggleSounds()
	{
		Toggle(SOUNDS_KEY);
	}

	public void ToggleMusic()
	{
		Toggle(MUSIC_KEY);
		LobbySceneController lobby = FindObjectOfType<LobbySceneController>();
		if (lobby != null) {
			if (MusicActive) {
				lobby.FadeInLobbyMusic();
			} else {
				lobby.FadeOutLobbyMusic();
			}
		}
	}

	private static void Toggle(string key)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 1) == 1 ? 0 : 1);
		PlayerPrefs.Save();
	}

	public static void ResetSettings()
	{
		PlayerPrefs.DeleteKey(SOUNDS_KEY);
		PlayerPrefs.DeleteKey(MUSIC_KEY);
		PlayerPrefs.Save();
	}

	public void ShowSettingsPopup(ProfileSettingsTab tab)
	{
		selectedTab = tab;
		PopupModel model = new PopupModel(SETTINGS_POPUP_ID, PopupType.ProfileSettings, null, delegate {
			settingsPopupOpen = true;
		}, delegate {
			settingsPopupOpen = false;
		});
		model.mustStopTime = false;
		IZSingleton<PopupManager>.Instance.AddPopup(model, true);
	}

	public void HideSettingsPopup()
	{
		if (settingsPopupOpen) {
			IZSingleton<PopupManager>.Instance.CloseCurrentPopup();
		}
	}
}
