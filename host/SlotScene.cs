// The slot scene (SlotSelectionController.SLOT_SCENE_NAME) as the finished scene holds it, and the opened
// machine's art and sounds as its resources or bundle would give them.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SlotScene
{
	private const float TileSize = 150f;

	// The "Slot" engine object with its AudioSources, reels, lines and HUD. The fields that the scene's
	// wiring fills with new children are completed here; arrays and tweens are set as the scene has them.
	public static void Setup()
	{
		SlotSelectionController selection = IZSingleton<SlotSelectionController>.Instance;
		SlotMachine machine = selection.slotSettings.SlotMachineForMachineType(selection.selectedMachineType);
		GameObject sounds = AddMachineAssets(machine);
		Scenes.UICamera();

		GameObject slot = new GameObject("Slot");
		SlotEngineNGUI engine = slot.AddComponent<SlotEngineNGUI>();
		SlotEngineAnimations animations = slot.AddComponent<SlotEngineAnimations>();
		SlotEngineAudio audio = slot.AddComponent<SlotEngineAudio>();
		// UIButton, spinMusic, spinStop, win, bigWin, gameLevelUpLoop, gameLevelUpEnd, the three Royal
		// Reels sources, the wheels' three, anticipation and free spins animation.
		for (int i = 0; i < 15; i++) {
			slot.AddComponent<AudioSource>();
		}
		// Each theme's local sound prefab; only the opened machine's is read.
		foreach (FieldInfo field in typeof(SlotEngineAudio).GetFields()) {
			if (field.FieldType == typeof(GameObject)) {
				field.SetValue(audio, sounds);
			}
		}

		// The tournament leaderboard; its countdown shows on its time label.
		TournamentLeaderboardController leaderboard = new GameObject("TournamentLeaderboard").AddComponent<TournamentLeaderboardController>();
		leaderboard.timeLeftCountdown.label = leaderboard.timeLeftLabel;
		leaderboard.leaderboardEntryPrefab = Player.NewAsset("LeaderboardEntry");
		foreach (RoomLeaderboardEntry entry in new[] { leaderboard.userLeaderboardTopEntry, leaderboard.leaderboardEntryPrefab.AddComponent<RoomLeaderboardEntry>() }) {
			// The entry's atlas parser sits on its background sprite.
			Object.DestroyImmediate(entry.spriteParser.gameObject);
			entry.spriteParser = entry.backgroundImage.gameObject.AddComponent<AtlasSpriteParser>();
		}

		SlotEngineUI ui = engine.UIEngine;
		ui.slotEngine = engine;
		if (machine.bonusGameType == BonusGameType.TripleWheelsBonusGame) {
			TripleWheels(ui);
		} else if (machine.bonusGameType == BonusGameType.SingleWheelsBonusGame) {
			SingleWheel(ui);
		} else {
			ui.slotBonusWheels.wheels = new WheelUIController[0];
		}
		ui.goodLuckLabel.text = "GOOD LUCK!";
		PaytableManager paytable = engine.paytableManager;
		paytable.name = "Paytable";
		paytable.slotEngine = engine;
		foreach (UISprite panel in new[] { paytable.spritePanel, paytable.spritePanelFirewolf }) {
			panel.gameObject.AddComponent<AtlasSpriteParser>();
			panel.enabled = false;
		}
		paytable.paytableButtonsPanel.alpha = 0f;
		paytable.paytableButtonsPanelFirewolf.alpha = 0f;

		// Row i, column j of the lines' path points: the five reels' rows and a point beyond each side.
		for (int i = 0; i < 3; i++) {
			for (int j = 0; j < 7; j++) {
				Child(engine.linesPositioningGrid.transform, i.ToString() + j, new Vector3((j - 3) * TileSize, (1 - i) * TileSize, 0));
			}
		}
		engine.reels = Reels(slot.transform, "Reels", 3, 3, 3, 3, 3);
		engine.reelsFirewolf = Reels(slot.transform, "ReelsFirewolf", 3, 4, 4, 4, 3);

		GameObject lines = Child(slot.transform, "Lines", Vector3.zero);
		animations.linesGameObject = new GameObject[20];
		animations.linesColorGameObject = new Color[20];
		for (int i = 0; i < 20; i++) {
			animations.linesGameObject[i] = Child(lines.transform, "Line " + i, Vector3.zero);
			animations.linesGameObject[i].AddComponent<TrailLine>();
			animations.linesGameObject[i].SetActive(false);
			animations.linesColorGameObject[i] = new Color(1f, i / 20f, 1f - i / 20f);
		}

		foreach (GameObject sprite in new[] { animations.bigWinText, animations.bigWinTextFirewolf, animations.slotBackground, animations.slotBackgroundFirewolf, animations.slotForegroundFirewolf }) {
			sprite.AddComponent<UISprite>();
			sprite.AddComponent<AtlasSpriteParser>();
		}
		foreach (UISprite sprite in new[] { animations.rightBar, animations.leftBar, animations.rightBarFirewolf, animations.freeSpinsSummaryAnimationTextImageFirewolf }) {
			sprite.gameObject.AddComponent<AtlasSpriteParser>();
		}

		// Game level-up: the overlay comes in (1), its gold bars come in and start the gold count-up (2),
		// it holds while the gold counts up, at most gameLevelUpCountupMaxTime (3), and goes (4).
		foreach (UIPlayTween levelUp in new[] { animations.gluTweenPlayer1, animations.gluTweenPlayer1Firewolf }) {
			Steps(levelUp, animations, "GameLevelUpAnimationStepFinished", 0f, 0.5f, 0.5f, 4.5f, 0.5f);
			levelUp.tweenTarget.GetComponents<UITweener>()[1].onFinished.Add(new EventDelegate(ui, "StartGameLevelUpGoldCountup"));
		}
		// Big win: groups 0 and 1 show it, group 2 fades it out and ends it.
		Steps(animations.bigWinAnimationPlayTween, animations, "StopBigWinAnimation", 0f, 0f, 0.5f);
		Steps(animations.bigWinAnimationPlayTweenFirewolf, animations, "StopBigWinAnimation", 0f, 0f, 0.5f);
		animations.bigWinDismissButton.SetActive(false);
		animations.bigWinDismissButtonFirewolf.SetActive(false);

		// Free spins of the main layout: the welcome (tapped, or started after 10 s once its button is
		// in), the countdown, the transition into the spins, and the conclusion that ends them.
		animations.freeSpinsWelcomeBG.AddComponent<UIButton>();
		animations.freeSpinsWelcomeLabel.AddComponent<UILabel>();
		animations.freeSpinsWelcomeLabel.transform.parent = animations.freeSpinsWelcomeImg.transform;
		animations.freeSpinsCountdownLabel.AddComponent<UILabel>();
		animations.freeSpinsConclusionLabel.AddComponent<UILabel>();
		Tween(animations.freeSpinsWelcomeImg, 0.5f, null, null);
		Tween(animations.freeSpinsWelcomeButton, 0.5f, animations, "StartFreeSpinsTapCoroutine");
		Tween(animations.freeSpinsCountdownLabel, 1f, animations, "FreeSpinsCounterStep");
		Tween(animations.freeSpinsTransitionBG, 0.5f, animations, "StartFreeSpins");
		Tween(animations.freeSpinsConclusionLabel, 3f, animations, "StopFreeSpinsAnimation");
		// The multiplied-win popup holds its labels.
		foreach (UILabel label in new[] { animations.freeSpinsMultipliedWinPopup_SlotWinLabel, animations.freeSpinsMultipliedWinPopup_TotalWinLabel, animations.freeSpinsMultipliedWinPopup_TotalMultiplierLabel }) {
			label.transform.parent = animations.freeSpinsMultipliedWinPopup.transform;
		}
		foreach (GameObject overlay in new[] { animations.freeSpinsWelcomeBG, animations.freeSpinsWelcomeImg, animations.freeSpinsWelcomeButton, animations.freeSpinsCountdownLabel, animations.freeSpinsTransitionBG, animations.freeSpinsConclusionLabel, animations.freeSpinsMultipliedWinPopup }) {
			overlay.SetActive(false);
		}
		// Free spins of the Firewolf layout: the tween groups of the start, retrigger and summary.
		Steps(animations.freeSpinsStartPlayTweenFirewolf, animations, "FreeSpinsStartAnimationStepFinishedFirewolf", 0f, 0.5f, 0.5f, 0.5f, 0.5f);
		Steps(animations.freeSpinsRetriggerPlayTweenFirewolf, animations, "FreeSpinsRetriggerAnimationStepFinishedFirewolf", 0f, 0.5f, 0.5f);
		Steps(animations.freeSpinsSummaryPlayTweenFirewolf, animations, "FreeSpinsSummaryAnimationStepFinishedFirewolf", 0f, 0.5f, 0.5f, 0.5f);
	}

	private const int WheelSlots = 6;

	// A machine with triple wheels has in its container the Small, Big and Multiplier wheels and the three
	// header wheels, and the win popup with a line per wheel. The popup opens (11), closes (12) and shows its
	// total (17).
	private static void TripleWheels(SlotEngineUI ui)
	{
		SlotBonusTripleWheelController wheels = Wheels<SlotBonusTripleWheelController>(ui, 3);
		wheels.headerWheels = new HeaderWheelController[3];
		for (int i = 0; i < 3; i++) {
			wheels.headerWheels[i] = Child(wheels.wheelsContainerPlayTween.transform, "headerWheel" + i, new Vector3((i - 1) * 400, 300, 0)).AddComponent<HeaderWheelController>();
		}
		BonusWheelWinPopupController popup = wheels.winPopup;
		popup.name = "wheelWinPopup";
		popup.lines = new UIWidget[3];
		popup.resultLines = new UILabel[3];
		for (int i = 0; i < 3; i++) {
			popup.lines[i] = Child(popup.transform, "line" + i, new Vector3(0, -100 * i, 0)).AddComponent<UIWidget>();
			popup.resultLines[i] = Child(popup.lines[i].transform, "resultLine" + i, Vector3.zero).AddComponent<UILabel>();
		}
		foreach (int group in new[] { popup.openTweenGroup, popup.closeTweenGroup }) {
			Tween(popup.visibilityPlayTween.tweenTarget, 0.5f, null, null).tweenGroup = group;
		}
		Tween(popup.totalWinAnimationPlayTween.tweenTarget, 0.5f, null, null).tweenGroup = popup.animateTotalWinLineTweenGroup;
	}

	// A machine with a single wheel has it in its container with the spin hint, and its win popup holding the
	// win label; the popup opens and closes by its tween groups.
	private static void SingleWheel(SlotEngineUI ui)
	{
		SlotBonusSingleWheelController wheels = Wheels<SlotBonusSingleWheelController>(ui, 1);
		wheels.spinSprite.transform.parent = wheels.wheelsContainerPlayTween.transform;
		GameObject popup = wheels.winPopupPlayTween.gameObject;
		popup.name = "wheelWinPopup";
		wheels.winLabel.transform.parent = popup.transform;
		foreach (int group in new[] { wheels.openWinPopupTweenGroup, wheels.closeWinPopupTweenGroup }) {
			Tween(popup, 0.5f, null, null).tweenGroup = group;
		}
		popup.SetActive(false);
	}

	// The scene's wheels controller of that kind: its container, which opens (group 1) and closes (2), holds
	// that many wheels side by side with a label in each of their slots.
	private static T Wheels<T>(SlotEngineUI ui, int count) where T : SlotBonusWheelsController
	{
		Object.DestroyImmediate(ui.slotBonusWheels.gameObject);
		T wheels = Child(ui.transform, "slotBonusWheels", Vector3.zero).AddComponent<T>();
		ui.slotBonusWheels = wheels;
		GameObject container = wheels.wheelsContainerPlayTween.gameObject;
		Tween(container, 0.5f, null, null).tweenGroup = 1;
		Tween(container, 0.5f, null, null).tweenGroup = 2;
		container.SetActive(false);
		wheels.wheels = new WheelUIController[count];
		for (int i = 0; i < count; i++) {
			WheelUIController wheel = Child(container.transform, "wheel" + i, new Vector3((i - (count - 1) / 2f) * 400, 0, 0)).AddComponent<WheelUIController>();
			wheel.wheelLabels = new UILabel[WheelSlots];
			wheel.wheelLabelContainers = new UIWidget[WheelSlots];
			for (int slot = 0; slot < WheelSlots; slot++) {
				wheel.wheelLabelContainers[slot] = Child(wheel.wheel.transform, "wheelLabelContainer" + slot, Vector3.zero).AddComponent<UIWidget>();
				wheel.wheelLabelContainers[slot].transform.localEulerAngles = new Vector3(0, 0, slot * 360f / WheelSlots);
				wheel.wheelLabels[slot] = Child(wheel.wheelLabelContainers[slot].transform, "wheelLabel" + i + slot, Vector3.zero).AddComponent<UILabel>();
			}
			wheels.wheels[i] = wheel;
		}
		return wheels;
	}

	// The sounds of the machine's theme (blank clips, one win sound per symbol) under the bundle's path,
	// which the scene's local theme prefabs share; one image per symbol; the win animations' frames; and
	// the slot atlases.
	private static GameObject AddMachineAssets(SlotMachine machine)
	{
		string soundsPath = "assets/slotassets/slotmachineassets/othermachines/resources/" + machine.slotName + "/sounds/SoundReferences.prefab";
		if (Player.Resources.TryGetValue(soundsPath, out Object known)) {
			return (GameObject)known;
		}
		int symbols = machine.slotConfig.symbolsDataDefault.Length;
		GameObject sounds = Player.NewAsset("SoundReferences");
		SlotAudioReferences references = sounds.AddComponent<SlotAudioReferences>();
		foreach (FieldInfo field in typeof(SlotAudioReferences).GetFields()) {
			if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(references, Clip(field.Name));
			} else if (field.FieldType == typeof(AudioClip[])) {
				AudioClip[] clips = new AudioClip[field.Name == "winSounds" ? symbols : 5];
				for (int i = 0; i < clips.Length; i++) {
					clips[i] = Clip(field.Name + " " + i);
				}
				field.SetValue(references, clips);
			}
		}
		Player.Resources[soundsPath] = sounds;

		foreach (SymbolNGUI symbol in machine.slotConfig.symbolsDataDefault.Concat(machine.slotConfig.symbolsDataFreeSpinsMode)) {
			Player.Resources[machine.slotName + "/symbols/" + symbol.symbolIndex + "/0"] = Image(machine.slotName + " symbol " + symbol.symbolIndex);
			if (symbol.hasAlternativeAnimationSprite) {
				Player.Resources[machine.slotName + "/alternative/" + symbol.symbolIndex + "/0"] = Image(machine.slotName + " alternative " + symbol.symbolIndex);
			}
		}
		foreach (string frame in new[] { "flicker/0", "flicker/1", "glow/0", "shine/0" }) {
			Player.Resources["generalSprites/" + frame] = Image(frame);
		}
		if (!Player.Resources.ContainsKey("SlotAtlasReferences")) {
			GameObject atlases = Player.NewAsset("SlotAtlasReferences");
			atlases.AddComponent<AtlasReferencesContainer>().atlasReferences = new UIAtlas[0];
			Player.Resources["SlotAtlasReferences"] = atlases;
		}
		return sounds;
	}

	private static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 22050, 1, 44100, false);
	}

	private static Sprite Image(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	private static GameObject Child(Transform parent, string name, Vector3 position)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = position;
		return child;
	}

	// One reel per entry with that many rows, plus the hidden tile 0 above them.
	private static ReelNGUI[] Reels(Transform slot, string name, params int[] rows)
	{
		Transform reelsRoot = Child(slot, name, Vector3.zero).transform;
		ReelNGUI[] reels = new ReelNGUI[rows.Length];
		for (int r = 0; r < rows.Length; r++) {
			reels[r] = Child(reelsRoot, "Reel " + r, new Vector3((r - 2) * TileSize, 0, 0)).AddComponent<ReelNGUI>();
			for (int k = 0; k <= rows[r]; k++) {
				TileNGUI tile = Child(reels[r].transform, "Tile " + k, new Vector3(0, (2 - k) * TileSize, 0)).AddComponent<TileNGUI>();
				// The animator shows its frames on the tile's own image.
				Object.DestroyImmediate(tile.mainSprite.gameObject);
				tile.mainSprite = tile.spritesheetAnimator.gameObject.AddComponent<UI2DSprite>();
				tile.spritesheetAnimator.enabled = false;
				tile.borderSprite.gameObject.SetActive(false);
				reels[r].tiles.Add(tile);
			}
		}
		return reels;
	}

	// A tween on the play-tween's target for each group with a duration, replayed from its start each
	// time; the play-tween calls method when a group is done.
	private static void Steps(UIPlayTween playTween, MonoBehaviour listener, string method, params float[] durations)
	{
		for (int group = 0; group < durations.Length; group++) {
			if (durations[group] > 0f) {
				Tween(playTween.tweenTarget, durations[group], null, null).tweenGroup = group;
			}
		}
		playTween.resetOnPlay = true;
		playTween.onFinished.Add(new EventDelegate(listener, method));
	}

	// A resting tween that calls method on listener when it has played.
	private static UITweener Tween(GameObject target, float duration, MonoBehaviour listener, string method)
	{
		TweenAlpha tween = target.AddComponent<TweenAlpha>();
		tween.duration = duration;
		tween.enabled = false;
		if (listener != null) {
			tween.onFinished.Add(new EventDelegate(listener, method));
		}
		return tween;
	}
}
