using UnityEngine;

/// <summary>
/// What the lobby and the slot scene share: the machines' settings that UserManager loaded, the machine
/// being opened and the tournament room it is opened for. When the lobby scene loads it starts placing
/// the lobby's machine tiles.
/// </summary>
public class SlotSelectionController : IZSingleton<SlotSelectionController>
{
	public const string SLOT_SCENE_NAME = "SlotMachine";
	private const long WELCOME_BONUS_POPUP_ID = 7290003;

	public MachineType selectedMachineType = MachineType.None;
	public TournamentRoom tournamentRoom;

	public SlotMachinesSettings slotSettings {
		get { return IZSingleton<UserManager>.Instance.slotSettings; }
	}

	void OnLevelWasLoaded(int level)
	{
		GameObject lobby = GameObject.Find("LobbySceneController");
		if (lobby != null) {
			LobbySceneController lobbySceneController = lobby.GetComponent<LobbySceneController>();
			lobbySceneController.StartCoroutine(lobbySceneController.InstantiateLobbyElements());
		}
	}

	/// <summary>
	/// On the first login the lobby holds back the welcome bonus (LobbySceneController.Start) until its
	/// popup is confirmed.
	/// </summary>
	public void FillPopupQueue()
	{
		User user = IZSingleton<UserManager>.Instance.currentUser;
		if (user.isFirstTimeLogin && user.welcomeBonusChips > 0 && user.wallet.chips == 0) {
			PopupModel popup = new PopupModel(WELCOME_BONUS_POPUP_ID, "Welcome! Enjoy " + StringUtils.FormatNumberToString(user.welcomeBonusChips) + " free coins.", "Collect", null, null, PopupType.WelcomeBonus);
			popup.popupConfirmedCallback = delegate {
				user.isFirstTimeLogin = false;
				user.wallet.chips += user.welcomeBonusChips;
				GameObject.Find("LobbySceneController").GetComponent<LobbySceneController>().UpdateUI(false);
			};
			IZSingleton<PopupManager>.Instance.AddPopup(popup, true);
		}
	}

	public AsyncOperation openSlotSceneAsync(MachineType machineType)
	{
		selectedMachineType = machineType;
		return Application.LoadLevelAsync(SLOT_SCENE_NAME);
	}
}
