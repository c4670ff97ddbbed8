// The scenes' setups, as the finished scenes and prefabs would hold them: the root object of each scene is
// named after its controller; references the scene wiring leaves out (prefabs, arrays, values) are set here.
using System;
using UnityEngine;

public static class Scenes
{
	public const int WheelItemsCount = 8;

	public static void Register()
	{
		Player.RegisterScene(0, "Boot", Boot);
		Player.RegisterScene(1, "Login", Login);
		Player.RegisterScene(2, "Lobby", Lobby);
		// SLOTSCENE Player.RegisterScene(3, SlotSelectionController.SLOT_SCENE_NAME, SlotScene.Setup);
		RegisterPopups();
	}

	private static void RegisterPopups()
	{
		Popup(PopupType.Default);
		Popup(PopupType.WelcomeBonus);
		Popup(PopupType.Paywall, typeof(PaywallController));
		Popup(PopupType.ProfileSettings);
		Popup(PopupType.ForcedUpdate);
		Popup(PopupType.RateApp);
		Popup(PopupType.LevelUp, typeof(LevelUpPopupController));
		Popup(PopupType.TournamentJoin, typeof(JoinTournamentPopupController));
		Popup(PopupType.TournamentEnded, typeof(TournamentEndedPopupController));
		Popup(PopupType.TournamentWon, typeof(TournamentWonPopupController));
		Popup(PopupType.TournamentWinners, typeof(TournamentWinnersPopupController));
		Popup(PopupType.TournamentCompleted, typeof(TournamentCompletedPopupController));
	}

	private static void Popup(PopupType type, Type controller = null)
	{
		GameObject popup = Player.NewAsset("Popup" + type);
		popup.AddComponent<AudioSource>();
		popup.AddComponent<NGUIPopup>();
		if (controller != null) {
			popup.AddComponent(controller);
		}
		Player.Resources["Popups/" + (type == PopupType.Default ? "Default" : type.ToString())] = popup;
	}

	private static void UICamera()
	{
		GameObject camera = new GameObject("UICamera");
		camera.layer = LayerMask.NameToLayer("UI");
		camera.AddComponent<Camera>();
	}

	private static void Boot()
	{
		UICamera();
		GameObject swrve = new GameObject("SwrveComponent");
		swrve.AddComponent<SwrveComponent>();
		UnityEngine.Object.DontDestroyOnLoad(swrve);
		GameObject obb = new GameObject("ObbDownloader");
		obb.AddComponent<ObbDownloader>();
		obb.AddComponent<ObbProgressBar>();
		new GameObject("StartupController").AddComponent<StartupController>();
	}

	private static void Login()
	{
		UICamera();
		UserSelectionController login = new GameObject("UserSelectionController").AddComponent<UserSelectionController>();
		Label(login.guestUserButton.gameObject, "Play as guest");
		Label(login.fbConnectButton.gameObject, "Connect with Facebook");
	}

	private static void Lobby()
	{
		UICamera();
		GameObject scrollCamera = new GameObject("Camera-ScrollView");
		scrollCamera.AddComponent<Camera>();
		LobbySceneController lobby = new GameObject("LobbySceneController").AddComponent<LobbySceneController>();
		lobby.gameObject.AddComponent<AudioSource>();
		lobby.lobbyBackgroundMusicSource = lobby.GetComponent<AudioSource>();
		LobbyDepthManager depthManager = lobby.lobbyElementsScrollView.gameObject.AddComponent<LobbyDepthManager>();
		depthManager.lobbyWrapper = lobby.lobbyElementsWrapper;
		lobby.lobbyElementsWrapper.gameObject.AddComponent<UICenterOnChild>();
		lobby.wheelLabels = new UILabel[WheelItemsCount];
		lobby.wheelLabelContainers = new UIWidget[WheelItemsCount];
		for (int i = 0; i < WheelItemsCount; i++) {
			lobby.wheelLabelContainers[i] = Child<UIWidget>(lobby.wheel.gameObject, "wheelLabelContainer" + i);
			lobby.wheelLabels[i] = Child<UILabel>(lobby.wheelLabelContainers[i].gameObject, "wheelLabel" + i);
			lobby.wheelLabelContainers[i].transform.localEulerAngles = new Vector3(0, 0, i * 360f / WheelItemsCount);
		}
		lobby.lobbyElementsReferences = new GameObject[Enum.GetValues(typeof(MachineType)).Length];
		foreach (MachineType type in Enum.GetValues(typeof(MachineType))) {
			if (type > MachineType.None) {
				lobby.lobbyElementsReferences[(int)type] = Tile(type, PromotionType.None);
			}
		}
		lobby.lobbyElementInfoPromotionReference = Tile(MachineType.INFO_PROMOTION, PromotionType.Info);
		lobby.lobbyElementSalePromotionDirectReference = Tile(MachineType.INFO_PROMOTION, PromotionType.SaleDirect);
		lobby.lobbyElementSalePromotionPaywallReference = Tile(MachineType.INFO_PROMOTION, PromotionType.SalePaywall);
		lobby.tournamentViewController.gameObject.AddComponent<UIPlayTween>();
		lobby.tournamentViewController.allTournamentsLinePrefab = Player.NewAsset("AllTournamentLine");
		lobby.tournamentViewController.allTournamentsLinePrefab.AddComponent<AllTournamentLine>();
		lobby.tournamentViewController.myTournamentsLinePrefab = Player.NewAsset("MyTournamentLine");
		lobby.tournamentViewController.myTournamentsLinePrefab.AddComponent<MyTournamentLine>();
	}

	private static GameObject Tile(MachineType type, PromotionType promotion)
	{
		GameObject tile = Player.NewAsset(type == MachineType.INFO_PROMOTION ? "Promotion" + promotion : type.ToString());
		tile.AddComponent<AudioSource>();
		LobbyElement element = tile.AddComponent<LobbyElement>();
		element.mainButtonSprite.gameObject.AddComponent<Collider>();
		element.machineType = type;
		element.promotionType = promotion;
		return tile;
	}

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	private static void Label(GameObject parent, string text)
	{
		Child<UILabel>(parent, parent.name + "Label").text = text;
	}
}
