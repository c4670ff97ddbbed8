// The scenes' setups, as the finished scenes and prefabs would hold them: the root object of each scene is
// named after its controller; references the scene wiring leaves out (prefabs, arrays, values) are set here.
using System;
using UnityEngine;

/// <summary>
/// Register runs from GameHost.Start before scene 0 is loaded. Each scene's setup method is
/// registered with Player under its index and name, and the popup and BundleManager assets are
/// stored in Player.Resources under fixed keys; the indexer assignments mean a second registration
/// replaces the earlier entry instead of failing.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The lobby wheel's slot count: each label container is turned by i * 360 / 8 degrees, so slot
	/// 3 sits at 135 degrees.
	/// </summary>
	public const int WheelItemsCount = 8;

	public static void Register()
	{
		Player.RegisterScene(0, "Boot", Boot);
		Player.RegisterScene(1, "Login", Login);
		Player.RegisterScene(2, "Lobby", Lobby);
		Player.RegisterScene(3, SlotSelectionController.SLOT_SCENE_NAME, SlotScene.Setup);
		RegisterPopups();
		GameObject bundleManager = Player.NewAsset("BundleManager");
		// The BundleManager is a prefab-like asset kept in Resources, not a scene object; its
		// default machine is set before any scene reads it.
		bundleManager.AddComponent<BundleManager>().defaultSlotMachine = MachineType.FireWolf; // shipped with the app
		Player.Resources["BundleManager"] = bundleManager;
	}

	private static void RegisterPopups()
	{
		Popup(PopupType.Default);
		Popup(PopupType.WelcomeBonus);
		// Popup returns the GameObject, so GetComponent fetches the controller it added for
		// Paywall to fill in its rows.
		Paywall(Popup(PopupType.Paywall, typeof(PaywallController)).GetComponent<PaywallController>());
		Popup(PopupType.ProfileSettings);
		// These popups' texts are the prefabs' own; NGUIPopup fills in only the Normal and WelcomeBonus ones.
		Label(Popup(PopupType.ForcedUpdate), "A new version is out: please update the game.");
		Label(Popup(PopupType.RateApp), "Enjoying the game? Please rate us!");
		Label(Popup(PopupType.CanUnlock), "You have enough gold to unlock a new slot machine!");
		Popup(PopupType.LevelUp, typeof(LevelUpPopupController));
		JoinTournamentPopupController join = Popup(PopupType.TournamentJoin, typeof(JoinTournamentPopupController)).GetComponent<JoinTournamentPopupController>();
		// The popup's countdown writes into the popup's own time label rather than a separate
		// child.
		join.timeLeftCountdown.label = join.timeLeftLabel;
		Popup(PopupType.TournamentEnded, typeof(TournamentEndedPopupController));
		Popup(PopupType.TournamentWon, typeof(TournamentWonPopupController));
		TournamentWinnersPopupController winners = Popup(PopupType.TournamentWinners, typeof(TournamentWinnersPopupController)).GetComponent<TournamentWinnersPopupController>();
		// The winners line prefab is a fresh asset, so the popup has a template carrying a
		// TournamentWinnersLine component.
		winners.winnersLinePrefab = Player.NewAsset("TournamentWinnersLine");
		winners.winnersLinePrefab.AddComponent<TournamentWinnersLine>();
		Popup(PopupType.TournamentCompleted, typeof(TournamentCompletedPopupController));
	}

	private static GameObject Popup(PopupType type, Type controller = null)
	{
		// The asset is named "Popup" plus the enum name, for example "PopupLevelUp", and it is
		// stored under "Popups/LevelUp".
		GameObject popup = Player.NewAsset("Popup" + type);
		popup.AddComponent<AudioSource>();
		popup.AddComponent<NGUIPopup>();
		if (controller != null) {
			popup.AddComponent(controller);
		}
		Player.Resources["Popups/" + (type == PopupType.Default ? "Default" : type.ToString())] = popup;
		return popup;
	}

	internal static void UICamera()
	{
		GameObject camera = new GameObject("UICamera");
		// Every scene setup, the slot scene included, calls this first, so each loaded scene gets
		// its own camera on the UI layer.
		camera.layer = LayerMask.NameToLayer("UI");
		camera.AddComponent<Camera>();
	}

	private static void Boot()
	{
		UICamera();
		GameObject swrve = new GameObject("SwrveComponent");
		swrve.AddComponent<SwrveComponent>();
		// Only the Swrve object outlives scene loads; the other Boot objects belong to the scene
		// and go with it.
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
		// Label adds a child named after the button plus "Label", so the show command lists these
		// texts.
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
		// The music source is the AudioSource added on the line above, on the same object as the
		// controller.
		lobby.lobbyBackgroundMusicSource = lobby.GetComponent<AudioSource>();
		LobbyDepthManager depthManager = lobby.lobbyElementsScrollView.gameObject.AddComponent<LobbyDepthManager>();
		depthManager.lobbyWrapper = lobby.lobbyElementsWrapper;
		lobby.lobbyElementsWrapper.gameObject.AddComponent<UICenterOnChild>();
		lobby.wheelLabels = new UILabel[WheelItemsCount];
		lobby.wheelLabelContainers = new UIWidget[WheelItemsCount];
		for (int i = 0; i < WheelItemsCount; i++) {
			lobby.wheelLabelContainers[i] = Child<UIWidget>(lobby.wheel.gameObject, "wheelLabelContainer" + i);
			lobby.wheelLabels[i] = Child<UILabel>(lobby.wheelLabelContainers[i].gameObject, "wheelLabel" + i);
			// The containers are spread evenly around the wheel; i = 2 gives 90 degrees.
			lobby.wheelLabelContainers[i].transform.localEulerAngles = new Vector3(0, 0, i * 360f / WheelItemsCount);
		}
		// The array is indexed by each machine type's integer value, so every value above None
		// must be smaller than the number of enum values.
		lobby.lobbyElementsReferences = new GameObject[Enum.GetValues(typeof(MachineType)).Length];
		foreach (MachineType type in Enum.GetValues(typeof(MachineType))) {
			if (type > MachineType.None) {
				lobby.lobbyElementsReferences[(int)type] = Tile(type, PromotionType.None);
			}
		}
		// The three promotion tiles share INFO_PROMOTION and differ only by promotion type, which
		// also names them "PromotionInfo", "PromotionSaleDirect" and "PromotionSalePaywall".
		lobby.lobbyElementInfoPromotionReference = Tile(MachineType.INFO_PROMOTION, PromotionType.Info);
		lobby.lobbyElementSalePromotionDirectReference = Tile(MachineType.INFO_PROMOTION, PromotionType.SaleDirect);
		lobby.lobbyElementSalePromotionPaywallReference = Tile(MachineType.INFO_PROMOTION, PromotionType.SalePaywall);
		// The panel opens and closes through its play-tween's groups 1 and 2.
		Steps(lobby.tournamentViewController.gameObject.AddComponent<UIPlayTween>(), 2);
		lobby.tournamentViewController.allTournamentsLinePrefab = Player.NewAsset("AllTournamentLine");
		AllTournamentLine line = lobby.tournamentViewController.allTournamentsLinePrefab.AddComponent<AllTournamentLine>();
		// Each tournament line's countdown writes into that line's time label.
		line.timeLeftCountdown.label = line.timeLeftLabel;
		lobby.tournamentViewController.myTournamentsLinePrefab = Player.NewAsset("MyTournamentLine");
		lobby.tournamentViewController.myTournamentsLinePrefab.AddComponent<MyTournamentLine>();
		Wheel(lobby);
		Music(lobby);
	}

	private static GameObject Tile(MachineType type, PromotionType promotion)
	{
		GameObject tile = Player.NewAsset(type == MachineType.INFO_PROMOTION ? "Promotion" + promotion : type.ToString());
		tile.AddComponent<AudioSource>();
		LobbyElement element = tile.AddComponent<LobbyElement>();
		element.mainButtonSprite.gameObject.AddComponent<Collider>();
		element.machineType = type;
		element.promotionType = promotion;
		// The unlock tweens go on the object of the element's unlock play-tween, not on the tile
		// root.
		UnlockSteps(element.unlockPlayTween.gameObject);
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
		// The child label's name is the parent's name plus "Label", for example
		// "PopupRateAppLabel".
		Child<UILabel>(parent, parent.name + "Label").text = text;
	}

	// The store's rows, one for each BuyButtonRow<n>Pressed.
	private static void Paywall(PaywallController paywall)
	{
		paywall.promotionDefaultImg = new Texture2D(8, 8);
		// Six rows, named paywallEntry0 to paywallEntry5, each a child of the paywall.
		paywall.paywallEntries = new PaywallEntry[6];
		for (int i = 0; i < paywall.paywallEntries.Length; i++) {
			paywall.paywallEntries[i] = Child<PaywallEntry>(paywall.gameObject, "paywallEntry" + i);
		}
	}

	// The tile's unlock animation: one tween for each step (tween groups 1 and 2).
	private static void UnlockSteps(GameObject target)
	{
		for (int step = 1; step <= 2; step++) {
			TweenAlpha tween = target.AddComponent<TweenAlpha>();
			tween.tweenGroup = step;
			tween.duration = 0.5f;
			// Disabled tweens rest until a play-tween starts their group.
			tween.enabled = false;
		}
	}

	// The wheel's rotation tweens sit on the wheel (the spin play-tween drives the phases' groups); the
	// container, the win popup and the big hit fade in and out through their play-tweens' groups.
	private static void Wheel(LobbySceneController lobby)
	{
		GameObject wheel = lobby.wheel.gameObject;
		// The first rotation uses group 1; the other three use the SpinPhase values as their
		// groups.
		Rotation(ref lobby.initialSpinTweener, wheel, 1);
		Rotation(ref lobby.accelerationSpinTweener, wheel, (int)SpinPhase.Acceleration);
		Rotation(ref lobby.constantSpeedSpinTweener, wheel, (int)SpinPhase.StableRotation);
		Rotation(ref lobby.decelerationSpinTweener, wheel, (int)SpinPhase.Deceleration);
		// Aiming the spin play-tween at the wheel lets it reach the rotation tweens that Rotation
		// just added there.
		lobby.spinPlayTween.tweenTarget = wheel;
		Steps(lobby.wheelContainerPlayTween, 2);
		Steps(lobby.winPopupPlayTween, 2);
		GameObject bigHit = lobby.wheelBigHitAnimationsRoot;
		// The count-up label is moved under the big-hit root, so it is hidden with that root at
		// the end of this method.
		lobby.wheelBigHitCountupLabel.transform.parent = bigHit.transform;
		lobby.wheelBigHitPlayTween.tweenTarget = bigHit;
		// With three groups, the alphas run 0 to 1, then 1 to 1 (a hold), then 1 to 0.
		Steps(lobby.wheelBigHitPlayTween, 3);
		bigHit.SetActive(false);
		lobby.freeSpinsCountdown.label = lobby.nextFreeSpinTimerLabel;
	}

	private static void Rotation(ref TweenRotation tween, GameObject target, int group)
	{
		// The tween's old object is destroyed at once. Passing the field by ref lets the lobby's
		// field point to the new tween on the wheel.
		UnityEngine.Object.DestroyImmediate(tween.gameObject);
		tween = target.AddComponent<TweenRotation>();
		tween.tweenGroup = group;
		tween.enabled = false;
	}

	// Groups 1..count on the play-tween's target: the first fades in, the last fades out.
	private static void Steps(UIPlayTween playTween, int count)
	{
		for (int group = 1; group <= count; group++) {
			TweenAlpha tween = playTween.tweenTarget.AddComponent<TweenAlpha>();
			tween.tweenGroup = group;
			// With count = 2 the groups run 0 to 1, then 1 to 0; with count = 1 a single tween
			// runs from 0 to 0.
			tween.from = group == 1 ? 0 : 1;
			tween.to = group == count ? 0 : 1;
			tween.duration = 0.5f;
			tween.enabled = false;
		}
	}

	// The lobby's looping music starts silent; the lobby fades it in when music is on.
	private static void Music(LobbySceneController lobby)
	{
		// There are 44100 * 60 samples at 44100 Hz, which gives a 60-second stereo clip that loops
		// silently until the volume is raised.
		lobby.lobbyBackgroundMusicSource.clip = AudioClip.Create("LobbyMusic", 44100 * 60, 2, 44100, false);
		lobby.lobbyBackgroundMusicSource.loop = true;
		lobby.lobbyBackgroundMusicSource.volume = 0f;
	}
}
