using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slot scene's engine, on the "Slot" object with SlotEngineAnimations, SlotEngineAudio and its
/// AudioSources. It opens the machine chosen in SlotSelectionController, draws each reel's stop from the
/// config's lookup tables, lets the machine's extension count and pay the wins, sends the result to the
/// server and hands the win to the animations. The outcome is decided here; the server moves the wallet
/// by the win less the bet.
/// </summary>
public class SlotEngineNGUI : MonoBehaviour {
	//Subsystems: the extension is picked for the machine; the audio and animations are this object's
	//own components, found at start rather than linked in the scene
	public SlotEngineExtension engineExtension;
	[System.NonSerialized]
	public SlotEngineAudio audioEngine;
	[System.NonSerialized]
	public SlotEngineAnimations animationsEngine;
	public SlotEngineUI UIEngine;
	public PaytableManager paytableManager;
	public GameObject linesPositioningGrid;
	public SlotSimulator slotSimulator;
	//The reels of the main layout and of the Firewolf layout; the machine's layout keeps one set
	public ReelNGUI[] reels;
	public ReelNGUI[] reelsFirewolf;

	//Machine settings
	public SlotMachine slotMachineSettings;
	public string slotTheme;
	public int slotEngineMode;
	public int slotLayoutType;
	public SymbolNGUI[] symbols;
	public int[][] linesRules;
	public int[] betSteps;
	public int betStepsIndex;
	public int selectedLinesAmount;
	public int tileReelModifier;
	public float bigWinWinMultiplier;
	public float hugeWinWinMultiplier = 50f;
	public float jackpotPaytableMultiplier;
	public int[][] progressiveJackpotMultipliers;
	public int freeSpinsEventStandardTrigger;
	public int freeSpinsEventStandardAmount;
	public bool freeSpinsPairing;
	public int[] freeSpinsPairingTable;
	public int freeSpinsColumnsMultiplier;
	public int freeSpinsMaxAmountPerSession;
	public int bonusGameEventStandardTrigger;
	public int bonusGameAllReelsSymbolIndex;
	public float winSoundAudioDelay;
	public bool singleScatterSoundMode;
	public int[] singleScatterSoundModeTable;
	public float userLevelUpAnimationDelayForWin = 2.0f;

	//Special symbols of the current symbol set, -1 when it has none
	public int wildSymbolIndex;
	public int scatterSymbolIndex;
	public int bonusSymbolIndex;
	public int placeholderSymbolIndex;
	public int bonusGameInlineSymbolIndex;

	//Spin result, written by the extension
	public List<WinningLine> winningLines = new List<WinningLine>();
	public int highestPayingSymbol;
	public int newHighestPayingSymbol;
	public int highestPayingSymbolWinningLine;
	public int inLineBonusGameWinningLine = -1;
	public int scatterCounter;
	public int bonusCounter;
	public int[] singleScatterSoundModeCounter = new int[5];
	public bool slotGotScatter;
	public bool slotGotBonus;
	public bool slotGotBonusWheelGame;
	public bool slotGotInLineBonus;
	public bool slotGotJackpot;
	public bool slotGotBigWin;
	public bool slotGotHugeWin;
	public bool spinLocked;
	public bool spinLockedForAutoSpin;
	public bool mustStopSpin;
	public long totalWin;
	public long lastWin;
	public int[] royalReelsBonusGameMultipliers;
	public bool royalReelsBonusGameMultipliersBigWin;
	public List<SlotWheelItem> slotBonusWheelGameResults;

	//Free spins
	public bool freeSpinsModeActive;
	public int freeSpinsAmount;
	public int freeSpinsAmountGranted;
	public int freeSpinsCurrentSessionAmountGranted;
	public long freeSpinsCoins;
	public int freeSpinsWinMultiplier = 1;
	public int freeSpinsSequenceCounter;
	public float freeSpinsEventDelayTime;

	//Spinning and autospin
	public bool isSpinning;
	public bool isAutospinOn;
	public float autoSpinDelay;
	public float autoSpinWinDelay;
	public bool waitingForSpinResults;
	public bool simulatorMode;

	//Levels and unlocks, from the server's spin results
	public SpinResult lastSpinResult;
	public bool userMustLevelUp;
	public bool mustRetryLevelUp;
	public bool userGotAppLevelUp;
	public int gameLevelUpBonusGoldAmount;
	public bool userCouldUnlockBeforeEnteringThisSlot;
	public bool canUnlockPopupShown;

	//Tournament
	public bool isTournament;
	public TournamentRoom tournamentRoom;
	public long tournamentTotalBet;
	public long tournamentAvailableCredits;
	public long tournamentTotalScore;
	public bool tournamentCountdownEnded;

	private const long CAN_UNLOCK_POPUP_ID = 7290004;
	private SlotConfig config;

	void Start() {
		SlotSelectionController selection = IZSingleton<SlotSelectionController>.Instance;
		User user = IZSingleton<UserManager>.Instance.currentUser;
		slotMachineSettings = selection.slotSettings.SlotMachineForMachineType(selection.selectedMachineType);
		config = slotMachineSettings.slotConfig;

		// The settings keep the name lower case without spaces, the key of the theme's assets.
		slotTheme = slotMachineSettings.slotName;
		slotEngineMode = config.engineMode;
		slotLayoutType = config.engineLayout;
		linesRules = config.linesRules;
		selectedLinesAmount = linesRules.Length;
		bigWinWinMultiplier = config.bigWinWinMultiplier;
		jackpotPaytableMultiplier = config.jackpotPaytableMultiplier;
		progressiveJackpotMultipliers = config.progressiveJackpotMultipliers;
		freeSpinsEventStandardTrigger = config.freeSpinsEventStandardTrigger;
		freeSpinsEventStandardAmount = config.freeSpinsEventStandardAmount;
		freeSpinsPairing = config.freeSpinsPairing;
		freeSpinsPairingTable = config.freeSpinsPairingTable;
		freeSpinsColumnsMultiplier = config.freeSpinsColumnsMultiplier;
		freeSpinsMaxAmountPerSession = config.freeSpinsMaxAmountPerSession;
		freeSpinsEventDelayTime = config.freeSpinsEventDelayTime;
		bonusGameEventStandardTrigger = config.bonusGameEventStandardTrigger;
		bonusGameAllReelsSymbolIndex = config.bonusGameAllReelsSymbolIndex;
		// Only the Royal Reels king pays in line; any other machine keeps the in-line checks off.
		bonusGameInlineSymbolIndex = slotMachineSettings.bonusGameType == BonusGameType.RoyalReelsBonusGame ? slotMachineSettings.bonusGameSymbolIndex : -1;
		winSoundAudioDelay = config.winSoundAudioDelay;
		autoSpinDelay = config.autoSpinDelay;
		autoSpinWinDelay = config.autoSpinWinDelay;
		LoadSymbolSprites(config.symbolsDataDefault);
		LoadSymbolSprites(config.symbolsDataFreeSpinsMode);
		SelectSymbols(config.symbolsDataDefault);

		ReelNGUI[] unusedReels = reelsFirewolf;
		if (slotLayoutType == 1) {
			unusedReels = reels;
			reels = reelsFirewolf;
		}
		foreach (ReelNGUI reel in unusedReels) {
			reel.gameObject.SetActive(false);
		}
		// The line reads of the extensions land on the rows ShowLine lights only with 4 tiles per reel.
		tileReelModifier = reels[0].tiles.Count - 4;

		if (slotEngineMode == (int)SlotEngineMode.SPINNING) {
			engineExtension = new SlotEngineExtensionFirewolf(this);
		} else if (slotMachineSettings.machineType == MachineType.Fever7s || slotMachineSettings.bonusGameType == BonusGameType.SingleWheelsBonusGame) {
			// The Fever7s extension is the one that draws a wheel game from the server, so a machine with a single
			// wheel runs it too.
			engineExtension = new SlotEngineExtensionFever7s(this);
		} else {
			engineExtension = new SlotEngineExtensionClassic(this);
		}
		SelectBetSteps(user);

		tournamentRoom = selection.tournamentRoom;
		if (tournamentRoom != null) {
			// A tournament is played at the machine's first bet.
			tournamentTotalBet = Mathf.RoundToInt(engineExtension.GetTotalBet());
			tournamentAvailableCredits = tournamentRoom.roomData.availableCredits;
			tournamentTotalScore = tournamentRoom.participants[user.userId].totalScore;
			isTournament = true;
		}
		userCouldUnlockBeforeEnteringThisSlot = user.wallet.golds >= selection.slotSettings.cheapestGoldAmountToUnlockASlot;

		DrawReels();
		foreach (ReelNGUI reel in reels) {
			reel.Stop();
		}

		audioEngine = GetComponent<SlotEngineAudio>();
		audioEngine.loopSpinSound = config.loopSpinSound;
		audioEngine.timeBeforeFadingSpinSoundLoop = config.timeBeforeFadingSpinSoundLoop;
		audioEngine.fadeTimeSpinSoundLoop = config.fadeTimeSpinSoundLoop;
		audioEngine.OnInitializationCompleted();

		animationsEngine = GetComponent<SlotEngineAnimations>();
		animationsEngine.winAnimationAllLinesTime = config.winAnimationAllLinesTime;
		animationsEngine.winAnimationScatterBonusTime = config.winAnimationScatterBonusTime;
		animationsEngine.winAnimationSingleLineTime = config.winAnimationSingleLineTime;
		animationsEngine.freeSpinsAnimationCountdownStartsFrom = config.freeSpinsAnimationCountdownStartsFrom;
		animationsEngine.bigWinDelayAnimationTime = config.bigWinDelayAnimationTime;
		animationsEngine.bigWinCountupMinTime = config.bigWinCountupMinTime;
		animationsEngine.bigWinCountupMaxTime = config.bigWinCountupMaxTime;
		animationsEngine.bigWinCountupSpeed = config.bigWinCountupSpeed;
		animationsEngine.OnInitializationCompleted();

		paytableManager.ReadyPaytable();
		SlotBonusWheelsController wheels = UIEngine.slotBonusWheels;
		wheels.audioEngine = audioEngine;
		wheels.tournamentConversionRate = isTournament ? tournamentRoom.conversionRate : 1f;
		if (slotMachineSettings.bonusesData != null && slotMachineSettings.bonusesData.bonusWheelsData != null) {
			wheels.setBonusWheelsData(slotMachineSettings.bonusesData.bonusWheelsData);
		}

		UIEngine.UpdateUserCoins(true, true);
		UIEngine.UpdateBetContainer(false);
		UIEngine.UpdateWin(0, true, true);
		// The scene's leaderboard shows only in a tournament, from the room that opened it.
		TournamentLeaderboardController leaderboard = FindObjectOfType<TournamentLeaderboardController>();
		if (isTournament) {
			UIEngine.UpdateTournamentTotalScore(true);
			leaderboard.UpdateWithRoom(tournamentRoom);
		} else {
			leaderboard.gameObject.SetActive(false);
		}
		UIEngine.UpdateSpinButton();
	}

	/// <summary>
	/// The symbol art of the theme: symbols/i holds symbol i's frames, the first being its idle image,
	/// and alternative/i the frames of its alternative animation.
	/// </summary>
	private void LoadSymbolSprites(SymbolNGUI[] symbolSet) {
		foreach (SymbolNGUI symbol in symbolSet) {
			Sprite[] frames = Resources.LoadAll<Sprite>(slotTheme + "/symbols/" + symbol.symbolIndex);
			symbol.idleSprite = new Sprite[] { frames[0] };
			symbol.animationSprite = new Sprite[][] { frames };
			symbol.alternativeAnimationSprite = Resources.LoadAll<Sprite>(slotTheme + "/alternative/" + symbol.symbolIndex);
		}
	}

	private void SelectSymbols(SymbolNGUI[] symbolSet) {
		symbols = symbolSet;
		wildSymbolIndex = System.Array.FindIndex(symbols, symbol => symbol.type == SymbolType.Wild);
		scatterSymbolIndex = System.Array.FindIndex(symbols, symbol => symbol.type == SymbolType.Scatter);
		bonusSymbolIndex = System.Array.FindIndex(symbols, symbol => symbol.type == SymbolType.Bonus);
		placeholderSymbolIndex = System.Array.FindIndex(symbols, symbol => symbol.type == SymbolType.Placeholder);
	}

	/// <summary>
	/// The bet steps of the player's level, one row of the settings' LevelBetSteps per level.
	/// </summary>
	private void SelectBetSteps(User user) {
		betSteps = config.allBetSteps[Mathf.Min(System.Math.Max(user.GetUserLevel(), 1), config.allBetSteps.Length) - 1];
		betStepsIndex = Mathf.Min(betStepsIndex, betSteps.Length - 1);
	}

	#region Spin
	/// <summary>
	/// The spin button: starts a spin, or stops the reels at once while they turn.
	/// </summary>
	public void Spin() {
		if (isSpinning) {
			mustStopSpin = true;
			return;
		}
		if (IsSpinBlocked()) {
			return;
		}
		User user = IZSingleton<UserManager>.Instance.currentUser;
		if (!freeSpinsModeActive && !engineExtension.IsBetAllowed()) {
			isAutospinOn = false;
			if (isTournament) {
				UIEngine.CheckForTournamentCompleted();
			} else {
				GlobalPopups.ShowOutOfCoinsPopup(IZSingleton<PaywallManager>.Instance.ShowPaywallPopup);
			}
			UIEngine.UpdateSpinButton();
			return;
		}

		// The extensions only add to or compare with these, so each spin starts them afresh.
		animationsEngine.StopMainAnimationProcess();
		animationsEngine.StopTilesAnimationProcess();
		totalWin = 0;
		winningLines.Clear();
		slotGotScatter = slotGotBonus = slotGotBonusWheelGame = slotGotInLineBonus = false;
		slotGotJackpot = slotGotBigWin = slotGotHugeWin = false;
		royalReelsBonusGameMultipliers = null;
		royalReelsBonusGameMultipliersBigWin = false;
		inLineBonusGameWinningLine = -1;
		highestPayingSymbol = 100;
		slotBonusWheelGameResults = null;
		mustStopSpin = false;
		isSpinning = true;

		// The bet leaves the wallet on screen now; the server's wallet replaces it with the reply.
		if (freeSpinsModeActive) {
			freeSpinsAmount--;
			freeSpinsSequenceCounter++;
		} else if (isTournament) {
			tournamentAvailableCredits -= tournamentTotalBet;
		} else {
			user.wallet.chips -= engineExtension.GetTotalBet();
			UIEngine.UpdateUserCoins(true, false);
			UIEngine.UpdateWin(0, true, true);
		}
		audioEngine.PlaySpinButtonSound();
		audioEngine.CheckSpinSoundAfterSpinInitialized();

		DrawReels();
		// The reels' stop sounds read what CheckLinesVictory counts, so the win is known before they stop.
		engineExtension.CheckLinesVictory();
		engineExtension.CalculatePayout();
		UIEngine.UpdateBetContainer(freeSpinsModeActive);
		UIEngine.UpdateSpinButton();
		StartCoroutine(StopReelsCoroutine());
	}

	/// <summary>
	/// Each reel stops at a random place of its lookup table. Its virtual reel starts with the symbols it
	/// shows and runs along the table to the stop: the stop's rows are the last entries, tile 0 above
	/// them shows the symbol before the stop.
	/// </summary>
	private void DrawReels() {
		int[][] lookUpTable = freeSpinsModeActive ? config.lookUpTableSymbolsFreeSpinsMode : config.lookUpTableSymbolsDefault;
		string stops = "Reel stops:";
		for (int i = 0; i < reels.Length; i++) {
			int[] strip = lookUpTable[i];
			int stop = UnityEngine.Random.Range(0, strip.Length);
			List<TileNGUI> tiles = reels[i].tiles;
			int[] virtualReel = new int[tiles.Count + config.spinSymbolsAmount];
			for (int j = 0; j < virtualReel.Length; j++) {
				virtualReel[j] = j < tiles.Count ? tiles[tiles.Count - 1 - j].symbolIndex : strip[(stop + virtualReel.Length - 2 - j + strip.Length) % strip.Length];
			}
			reels[i].Spin(virtualReel, symbols, StopTime(i));
			stops += " " + stop;
		}
		Debug.Log(stops);
	}

	/// <summary>
	/// The last reel stops spinProcessDuration after the spin starts, each one before it
	/// spinProcessSingleReelDelay earlier.
	/// </summary>
	private float StopTime(int reelIndex) {
		return config.spinProcessDuration - (reels.Length - 1 - reelIndex) * config.spinProcessSingleReelDelay;
	}

	private IEnumerator StopReelsCoroutine() {
		float time = 0f;
		for (int i = 0; i < reels.Length; i++) {
			while (time < StopTime(i) && !mustStopSpin) {
				yield return null;
				time += Time.deltaTime;
			}
			reels[i].Stop();
			engineExtension.PlayStopReelSound(i);
		}
		SpinFinished();
	}

	private void SpinFinished() {
		isSpinning = false;
		string shown = "Reels show:";
		foreach (ReelNGUI reel in reels) {
			shown += " |";
			for (int k = 1; k < reel.tiles.Count; k++) {
				shown += " " + reel.tiles[k].symbolIndex;
			}
		}
		Debug.Log(shown + " | won " + totalWin + " on " + winningLines.Count + " lines");
		audioEngine.CheckSpinSoundAfterSpinFinished();

		bool freeSpinsEnded = freeSpinsModeActive && freeSpinsAmount == 0 && !slotGotScatter;
		if (freeSpinsModeActive) {
			// A big win in free spins is shown once, for the whole session, when it ends.
			slotGotBigWin = freeSpinsEnded && freeSpinsCoins / engineExtension.GetTotalBet() >= bigWinWinMultiplier;
		}
		// A big win and the king bonus count the win up themselves, a game level-up the gold; the coins that
		// a wheel game brings show when it ends.
		if (!slotGotBigWin && !slotGotInLineBonus && !slotGotBonusWheelGame) {
			UIEngine.UpdateLastWin();
			UIEngine.UpdateUserCoins(false, !userMustLevelUp);
			if (isTournament && !waitingForSpinResults) {
				UIEngine.UpdateLeaderboardAfterSpin();
			}
		}
		animationsEngine.MainWinAnimationManager();

		AnimationQueue queue = IZSingleton<AnimationQueue>.Instance;
		if (slotGotInLineBonus) {
			queue.AddAnimation(animationsEngine.delayedKingBonusGameAnimation);
		}
		if (slotGotBonusWheelGame) {
			queue.AddAnimation(animationsEngine.delayedWheelBonusGameAnimation);
		}
		if (slotGotBigWin) {
			queue.AddAnimation(animationsEngine.delayedBigWinAnimation);
		} else if (freeSpinsEnded) {
			animationsEngine.StartCoroutine(animationsEngine.FreeSpinsEndAnimationCoroutine());
			if (freeSpinsWinMultiplier > 1 && freeSpinsCoins > 0) {
				queue.AddAnimation(animationsEngine.freeSpinsMultipliedWinAnimation);
			}
		}
		if (slotGotScatter) {
			StartCoroutine(FreeSpinsEventAfterAnimations());
		}
		animationsEngine.CheckUserLevelUp();
		RepeatSpinManager();
	}

	/// <summary>
	/// The free spins won by a spin begin once its king bonus or big win is over.
	/// </summary>
	private IEnumerator FreeSpinsEventAfterAnimations() {
		while (IZSingleton<AnimationQueue>.Instance.currentAnimation != null) {
			yield return null;
		}
		animationsEngine.StartCoroutine(animationsEngine.DelayedFreeSpinsEvent());
	}

	/// <summary>
	/// Called whenever something that held the machine ends: the coins held through a wheel game show
	/// once it is over, and the next free spin or autospin follows after its delay, once nothing holds
	/// the machine any more.
	/// </summary>
	public void RepeatSpinManager() {
		UIEngine.UpdateSpinButton();
		if (slotGotBonusWheelGame && !animationsEngine.isBonusGameActive) {
			UIEngine.UpdateUserCoins(false, false);
		}
		if ((freeSpinsModeActive && freeSpinsAmount > 0) || isAutospinOn) {
			StopCoroutine("AutoSpinCoroutine");
			StartCoroutine("AutoSpinCoroutine");
		}
	}

	private IEnumerator AutoSpinCoroutine() {
		yield return new WaitForSeconds(lastWin > 0 ? autoSpinWinDelay : autoSpinDelay);
		while (IsSpinBlocked()) {
			yield return null;
		}
		if (freeSpinsModeActive ? freeSpinsAmount > 0 : isAutospinOn) {
			Spin();
		}
	}

	/// <summary>
	/// No spin once the tournament has ended, nor while the machine is busy.
	/// </summary>
	public bool IsSpinBlocked() {
		return tournamentCountdownEnded || IsBusy();
	}

	/// <summary>
	/// Busy with the reels, the free spins intro, the paytable or a queued or running animation.
	/// </summary>
	private bool IsBusy() {
		return isSpinning || spinLocked || paytableManager.isActive
			|| animationsEngine.isBigWinAnimationActive || animationsEngine.isGameLevelUpAnimationActive
			|| animationsEngine.isBonusGameActive || animationsEngine.isFreeSpinsEndAnimationActive
			|| animationsEngine.isFreeSpinsMultipliedWinAnimationActive
			|| IZSingleton<AnimationQueue>.Instance.currentAnimation != null;
	}

	public void ToggleAutospin() {
		isAutospinOn = !isAutospinOn;
		if (isAutospinOn && !IsSpinBlocked()) {
			Spin();
		}
		UIEngine.UpdateSpinButton();
	}

	public void BetUp() {
		ChangeBetStep(betStepsIndex + 1);
	}

	public void BetDown() {
		ChangeBetStep(betStepsIndex - 1);
	}

	/// <summary>
	/// The bet stays while the reels turn, in free spins and in tournaments; a higher step must be
	/// covered by the coins.
	/// </summary>
	private void ChangeBetStep(int index) {
		if (isSpinning || freeSpinsModeActive || isTournament || index < 0 || index >= betSteps.Length) {
			return;
		}
		if (index > betStepsIndex && !engineExtension.IsBetAllowed(betSteps[index])) {
			return;
		}
		betStepsIndex = index;
		UIEngine.UpdateBetContainer(false);
	}

	/// <summary>
	/// The back button: leaves for the lobby once the machine is idle; it stops autospin. The machine's
	/// bundle and the tournament room are let go, so the lobby can open the next one.
	/// </summary>
	public void BackToLobby() {
		isAutospinOn = false;
		StopCoroutine("LeaveWhenIdle");
		StartCoroutine("LeaveWhenIdle");
	}

	private IEnumerator LeaveWhenIdle() {
		while (IsBusy() || waitingForSpinResults || freeSpinsModeActive) {
			yield return null;
		}
		IZSingleton<BundleManager>.Instance.requiredGameBundle = null;
		if (isTournament) {
			// The room's credits and rank have changed, so the lobby fetches the player's tournaments anew.
			IZSingleton<SlotSelectionController>.Instance.tournamentRoom = null;
			IZSingleton<TournamentsManager>.Instance.myTournamentsResult = null;
		}
		Application.LoadLevelAsync("Lobby");
	}

	/// <summary>
	/// Free spins left when the tournament's time ends can no longer be played.
	/// </summary>
	public void TournamentCompletedPopupConfirmed() {
		freeSpinsModeActive = false;
		BackToLobby();
	}
	#endregion

	#region Rules the extensions ask
	/// <summary>
	/// Whether a split symbol stands for the given symbol.
	/// </summary>
	public bool CheckSplitSymbolPresence(int symbolIndex) {
		return System.Array.Exists(symbols, symbol => symbol.type == SymbolType.Split && symbol.splitSymbol == symbolIndex);
	}

	public bool IsSymbolOnAllTheReels(int symbolIndex) {
		foreach (ReelNGUI reel in reels) {
			bool found = false;
			for (int k = 1; k < reel.tiles.Count; k++) {
				found = found || reel.virtualReel[reel.virtualReel.Length - 1 - k] == symbolIndex;
			}
			if (!found) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The king bonus pays the sum of its multipliers times the total bet.
	/// </summary>
	public long CalculateRoyalReelsBonusGameWin() {
		long multiplier = 0;
		foreach (int doorMultiplier in royalReelsBonusGameMultipliers) {
			multiplier += doorMultiplier;
		}
		return multiplier * Mathf.RoundToInt(engineExtension.GetTotalBet());
	}

	/// <summary>
	/// Free spins play their own symbols and lookup tables on their own background.
	/// </summary>
	public void FreeSpinsAssetsManager(bool freeSpinsAssets) {
		SelectSymbols(freeSpinsAssets ? config.symbolsDataFreeSpinsMode : config.symbolsDataDefault);
		engineExtension.ChangeSlotBackground(freeSpinsAssets);
	}
	#endregion

	#region Server
	/// <summary>
	/// Sends the spin to the server, which moves the wallet by wonAmount less betAmount.
	/// </summary>
	public void GetSpinResult(long wonAmount, int betAmount) {
		waitingForSpinResults = true;
		StartCoroutine(SendSpinResult(wonAmount, betAmount, slotGotBonus || slotGotInLineBonus, slotGotHugeWin ? 2 : slotGotBigWin ? 1 : 0, freeSpinsModeActive));
	}

	/// <summary>
	/// The server pays a drawn bonus wheel with the next spin it hears, at that spin's bet, so a spin that won
	/// the wheel is sent once the draw has been answered: its reply then carries the wallet with the wheel's coins.
	/// </summary>
	private IEnumerator SendSpinResult(long wonAmount, int betAmount, bool isBonus, int winType, bool isFreeSpin) {
		while (slotGotBonusWheelGame && slotBonusWheelGameResults == null) {
			yield return null;
		}
		User user = IZSingleton<UserManager>.Instance.currentUser;
		Connection connection = IZSingleton<Connection>.Instance;
		if (isTournament) {
			connection.GetSpinResultTournament(SpinResultReceived, SpinResultFailed, user.appToken, user.userId, slotMachineSettings.slotID, wonAmount, betAmount, isBonus, winType, isFreeSpin, roomID: tournamentRoom.roomData.roomID);
		} else {
			connection.GetSpinResult(SpinResultReceived, SpinResultFailed, user.appToken, user.userId, slotMachineSettings.slotID, wonAmount, betAmount, isBonus, winType, isFreeSpin);
		}
	}

	private void SpinResultReceived(WWW www) {
		waitingForSpinResults = false;
		SpinResult result = isTournament ? new SpinResultTournament(www.text) : new SpinResult(www.text);
		if (!result.isValid) {
			GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage);
			return;
		}
		User user = IZSingleton<UserManager>.Instance.currentUser;
		int gameLevel = user.GetGameProgressData(slotMachineSettings.slotID).gameLevelNumber;
		lastSpinResult = result;
		user.UpdateWithSpinResult(result, slotMachineSettings.slotID, slotMachineSettings.machineType);
		userMustLevelUp = result.userInGameProgressData.gameLevelNumber > gameLevel;
		gameLevelUpBonusGoldAmount = result.userInGameProgressData.gameLevelGoldBonus;
		userGotAppLevelUp = result.levelUpAlert != null;
		if (userGotAppLevelUp) {
			SelectBetSteps(user);
		}
		if (isTournament) {
			tournamentAvailableCredits = ((SpinResultTournament)result).credits;
			tournamentTotalScore = ((SpinResultTournament)result).totalScore;
		}
		if (mustRetryLevelUp) {
			mustRetryLevelUp = false;
			animationsEngine.CheckUserLevelUp();
		}
		// A reply that comes after the reels have stopped shows the wallet now.
		if (!isSpinning && !slotGotBigWin && !slotGotInLineBonus && !slotGotBonusWheelGame && !freeSpinsModeActive) {
			UIEngine.UpdateUserCoins(false, !userMustLevelUp);
			if (isTournament) {
				UIEngine.UpdateLeaderboardAfterSpin();
			}
		}
	}

	private void SpinResultFailed(WWW www, int error) {
		waitingForSpinResults = false;
		Debug.LogError("Spin result failed: " + error + " " + www.error);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage);
	}
	#endregion

	#region Popups
	public void ShowAppLevelUpPopup() {
		LevelUpAlert alert = lastSpinResult.levelUpAlert;
		PopupModel popup = new PopupModel(long.Parse(alert.alertID), PopupType.LevelUp, null, null, IZSingleton<AnimationQueue>.Instance.NextAnimation);
		popup.SetLevelUpAlert(alert);
		IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
	}

	public void ShowCanUnlockPopup() {
		canUnlockPopupShown = true;
		PopupModel popup = new PopupModel(CAN_UNLOCK_POPUP_ID, "You have enough gold to unlock a new slot machine!", "OK", null, null, PopupType.CanUnlock, null, IZSingleton<AnimationQueue>.Instance.NextAnimation);
		IZSingleton<PopupManager>.Instance.AddPopup(popup, false);
	}
	#endregion
}
