/*
 * Runs the visual and audio sequences that follow a spin on an NGUI slot machine. These are the
 * cycling win-line and winning-symbol displays, the big-win count-up, the game level-up, the
 * free-spins intro, countdown and summary, and the wheel and Royal Reels bonus games.
 * OnInitializationCompleted must run first: it fetches the sibling SlotEngineNGUI, swaps Main
 * references for their Firewolf counterparts when slotLayoutType is 1, builds line paths and
 * registers AnimationModel callbacks through which the shared AnimationQueue starts animations.
 * Win displays are coroutines started by name that restart one another until
 * StopMainAnimationProcess stops them by name. Multi-step tween sequences keep a step counter that
 * names the UIPlayTween group to play and is advanced by a StepFinished method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * This class contains all animations methods for NGUI (Main and Firewolf)
 */
public class SlotEngineAnimations : MonoBehaviour {
    /// <summary>
    /// Set only in OnInitializationCompleted, and almost every other method dereferences it, so no
    /// animation method may run before that call.
    /// </summary>
    private SlotEngineNGUI slotEngine;
    
    /// <summary>
    /// Filled at initialization: the flicker array is rebuilt as 40 frames, glow and shine are
    /// loaded as they are. MainWinAnimationShowSingleLinesCoroutine hands all three arrays to each
    /// tile it animates.
    /// </summary>
    public Sprite[] flickerSprite;
    public Sprite[] glowSprite;
    public Sprite[] shineSprite;
    /// <summary>
    /// The unsuffixed references are the ones the rest of the class uses. For layout 1,
    /// OnInitializationCompleted overwrites several of them with their Firewolf-suffixed twins: the
    /// good-luck tween, the level-up tween player and root, and the big-win root, play tween, text
    /// and dismiss button.
    /// </summary>
    public UIPlayTween gluTweenPlayer1;
    public UIPlayTween gluTweenPlayer1Firewolf;
    public GameObject gameLevelUpAnimationsRoot;
    public GameObject gameLevelUpAnimationsRootFirewolf;
    public ParticleSystem goldBarsShowerBack;
    public ParticleSystem goldBarsShowerFront;
    public UIPlayTween bigWinAnimationPlayTween;
    public UIPlayTween bigWinAnimationPlayTweenFirewolf;
    public UITweener goodLuckTween;
    public UITweener goodLuckTweenFirewolf;
    public ParticleSystem coinsShowerBack;
    public ParticleSystem coinsShowerFront;
    
    //Main FreeSpinsEvents
    public GameObject freeSpinsWelcomeBG;
    public GameObject freeSpinsWelcomeImg;
    public GameObject freeSpinsWelcomeLabel;
    public GameObject freeSpinsWelcomeButton;
    public GameObject freeSpinsCountdownLabel;
    public GameObject freeSpinsTransitionBG;
    public GameObject freeSpinsConclusionLabel;
    
    public GameObject freeSpinsMultipliedWinPopup;
    public UILabel freeSpinsMultipliedWinPopup_SlotWinLabel;
    public UILabel freeSpinsMultipliedWinPopup_TotalWinLabel;
    public UILabel freeSpinsMultipliedWinPopup_TotalMultiplierLabel;
    public TweenAlpha freeSpinsMultipliedWinPopup_TweenAlpha;
    /// <summary>
    /// Seconds DelayedShowFSMMultipliedWinPopup waits before showing the popup;
    /// FSMMultipliedWinPopupDuration is how long it then stays before
    /// DelayedHideFSMMultipliedWinPopup hides it.
    /// </summary>
    public float freeSpinsMultipliedWinPopup_showDelay = 2.0f;
    
    public float FSMMultipliedWinPopupDuration = 3.0f;
    /// <summary>
    /// Handle of the pending auto-hide coroutine, kept so that a new show or a manual hide stops
    /// the earlier timer before anything else happens.
    /// </summary>
    private Coroutine autoHideFSMMultipliedWinPopupCoroutine;
    
    //Firewolf FreeSpinsEvents
    public UIPlayTween freeSpinsStartPlayTweenFirewolf;
    public UIPlayTween freeSpinsRetriggerPlayTweenFirewolf;
    public UIPlayTween freeSpinsSummaryPlayTweenFirewolf;
    public UISprite freeSpinsSummaryAnimationTextImageFirewolf;
    /// <summary>
    /// Each Firewolf free-spins sequence has a counter that starts at 1 and is also the UIPlayTween
    /// group to play, plus a step amount; once the counter passes the amount the sequence ends.
    /// Start has 4 steps, retrigger 2, summary 3.
    /// </summary>
    private int freeSpinsStartAnimationStepsAmountFirewolf = 4;
    private int freeSpinsStartAnimationCurrentStepFirewolf = 1;
    private int freeSpinsRetriggerAnimationStepsAmountFirewolf = 2;
    private int freeSpinsRetriggerAnimationCurrentStepFirewolf = 1;
    private int freeSpinsSummaryAnimationStepsAmountFirewolf = 3;
    private int freeSpinsSummaryAnimationCurrentStepFirewolf = 1;
    /// <summary>
    /// Seconds each win display stays up before the cycle moves on: all lines or all symbols
    /// together, scatter or bonus symbols, and each single line or symbol.
    /// </summary>
    public float winAnimationAllLinesTime = 2f;
    public float winAnimationScatterBonusTime = 2f;
    public float winAnimationSingleLineTime = 2f;
    /// <summary>
    /// First number written into the countdown label; FreeSpinsCounterStep lowers it by one per
    /// call down to 1.
    /// </summary>
    public int freeSpinsAnimationCountdownStartsFrom = 3;
    
	//BigWin
	public GameObject bigWinText;
	public GameObject bigWinDismissButton;
	public GameObject bigWinAnimationRoot;
    public GameObject bigWinTextFirewolf;
    public GameObject bigWinDismissButtonFirewolf;
    public GameObject bigWinAnimationRootFirewolf;
	/// <summary>
	/// Overwritten for every big win by BigWinAnimationSetup from the win-to-bet ratio times
	/// bigWinCountupBaseRatioFactor / 1000, then capped at bigWinCountupMaxTime.
	/// </summary>
	public float bigWinCountupAnimationTime = 0f;
    public float bigWinCountupBaseRatioFactor = 700f;
    /// <summary>
    /// Wait used by DelayedBigWinAnimation and DelayedKingBonusGameAnimation; StartBonusGame
    /// overwrites it with the slot config value plus the engine's win sound delay.
    /// </summary>
    public float bigWinDelayAnimationTime = 3f;
	public float bigWinCountupMinTime = 5f;
	public float bigWinCountupMaxTime = 30f;
	public float bigWinCountupSpeed = 900f;
    public float bigWinFinalDelay = 2.0f;
    
    //SlotBackground
    public GameObject slotBackground;
    public GameObject slotBackgroundFirewolf;
    
    //SlotForeground
    public GameObject slotForegroundFirewolf;
    
    //Borders
    public UISprite rightBar;
    public UISprite rightBarFirewolf;
    public UISprite leftBar;
    
    //flag vars
	public bool isFreeSpinsEndAnimationActive = false;
    public bool isFreeSpinsMultipliedWinAnimationActive = false;
	public bool isBigWinAnimationActive = false;
	public bool bigWinAnimationEnded = false;
    
    //In Line bonus game
    public float inLineBonusGameDelayAnimationTime = 3f;
    /// <summary>
    /// isBonusGameActive is true from the start of a delayed bonus wait until that game's end
    /// callback; inlineBonusGameEnded is set by RoyalReelsBonusGameEnded.
    /// </summary>
    public bool isBonusGameActive = false;
    public bool inlineBonusGameEnded = false;
    
    //GameLevelUp
    public bool gameLevelUpAnimationEnded = false;
    public bool isGameLevelUpAnimationActive = false;
    /// <summary>
    /// Gold balance before the level-up bonus; GameLevelUpGoldCountupCoroutine adds its running
    /// count to this base, so the gold box climbs from here to the wallet total.
    /// </summary>
    public float preSpinGoldAmount = 0.0f;
    /// <summary>
    /// The level-up sequence plays groups 1 to gameLevelUpAnimationTotalSteps. An early stop jumps
    /// to gameLevelUpStopStep, and StopGameLevelUpAnimation only cuts tweens while the step is
    /// below goldCountUpGameLevelUpAnimationStep, which with these values holds for steps 1 to 4.
    /// </summary>
    private int currentGameLevelUpAnimationStep = 1;
    private int gameLevelUpAnimationTotalSteps = 4;
    private int gameLevelUpStopStep = 4;
    private int goldCountUpGameLevelUpAnimationStep = 5;
    private int goldBgActivationGameLevelUpAnimationStep = 1;
    private int goldBgFadeOutGameLevelUpAnimationStep = 5;
    
    /// <summary>
    /// The level-up gold count-up lasts target / speed seconds, clamped between min and max; the
    /// result is stored in gameLevelUpGoldCountupAnimationTime.
    /// </summary>
    public float gameLevelUpCountupMinTime = 2.0f;
	public float gameLevelUpCountupMaxTime = 4.0f;
	public float gameLevelUpCountupSpeed = 10.0f;
    public float gameLevelUpGoldCountupAnimationTime = 4f;
    
    //Lines
    public int winAnimationActualLine = 0;
    public GameObject[] linesGameObject;
    public Color[] linesColorGameObject;
    /// <summary>
    /// Three rows by seven columns of world positions, read from children of linesPositioningGrid
    /// named by the row digit followed by the column digit.
    /// </summary>
    public Vector3[][] linesPositions = new Vector3[][] {
        new Vector3[7], new Vector3[7], new Vector3[7]
    };
    /// <summary>
    /// One row per pay line, up to 20. Each row holds the line rule's five row indices padded to
    /// seven by repeating the first and the last entry, so the path reaches the grid's outer
    /// columns.
    /// </summary>
    public int[][] extendedLineRules = new int[][] {
        new int[7], new int[7], new int[7], new int[7], new int[7],
        new int[7], new int[7], new int[7], new int[7], new int[7],
        new int[7], new int[7], new int[7], new int[7], new int[7],
        new int[7], new int[7], new int[7], new int[7], new int[7]
    };
    /// <summary>
    /// World positions of the seven path points of each line, handed to that line's TrailLine.
    /// </summary>
    public Vector3[][] pathPositions = new Vector3[][] {
        new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7],
        new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7],
        new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7],
        new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7], new Vector3[7]
    };
    
    //Animation models
    public AnimationModel delayedBigWinAnimation;
    public AnimationModel notDelayedBigWinAnimation;
    public AnimationModel gameLevelUpAnimation;
    public AnimationModel appLevelUpAnimation;
    public AnimationModel canUnlockAnimation;
    public AnimationModel freeSpinsMultipliedWinAnimation;
    public AnimationModel delayedKingBonusGameAnimation;
    public AnimationModel delayedWheelBonusGameAnimation;
	
	//bonus games
    public UIPlayTween royalReelsBonusGamePlayTween;
    public RoyalKingBonusGameController royalReelsBonusGameController;
    /// <summary>
    /// Seconds DelayedWheelBonusGameAnimation waits before the wheel bonus game starts.
    /// </summary>
    public float slotWheelBonusGameAnimationDelay = 2.0f;
	
	/// <summary>
	/// Order matters here: the layout switch runs first so all later setup and every animation use
	/// the chosen layout's objects. Line paths then need linesRules and the positioning grid. The
	/// AnimationModels come last; their callbacks only run when the queue starts them.
	/// </summary>
	public void OnInitializationCompleted(){
        slotEngine = this.GetComponent<SlotEngineNGUI>();
        
        //Firewolf Gui Switch
        switch (slotEngine.slotLayoutType) {
            case 0:	//Main (No SM)
                break;
            case 1:	//FireWolf & Lord of the reels SM
                // The Main roots are deactivated before their references are replaced, because
                // after the swap this class holds no reference to them any more.
                goodLuckTween = goodLuckTweenFirewolf;
                gluTweenPlayer1 = gluTweenPlayer1Firewolf;
                gameLevelUpAnimationsRoot.SetActive(false);
                gameLevelUpAnimationsRoot = gameLevelUpAnimationsRootFirewolf;
                bigWinAnimationRoot.SetActive(false);
                bigWinAnimationRoot = bigWinAnimationRootFirewolf;
                bigWinAnimationPlayTween = bigWinAnimationPlayTweenFirewolf;
                bigWinText = bigWinTextFirewolf;
                bigWinDismissButton = bigWinDismissButtonFirewolf;
                break;
            default:
                break;
        }

        Sprite[] flickerSpriteArray = Resources.LoadAll<Sprite>("generalSprites/flicker");
        // The 40 frames alternate between the first two loaded sprites in blocks of ten, since i /
        // 10 is integer division. Frames 0-9 use sprite 0, 10-19 sprite 1, 20-29 sprite 0 and
        // 30-39 sprite 1, so the folder must hold at least two sprites.
        flickerSprite = new Sprite[40];
        for (int i = 0; i < flickerSprite.Length; i++) {
            flickerSprite[i] = flickerSpriteArray[(int)Mathf.Floor(i / 10) % 2];
        }
        glowSprite = Resources.LoadAll<Sprite>("generalSprites/glow");
        shineSprite = Resources.LoadAll<Sprite>("generalSprites/shine");

        //Calculating lines board positions
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 7; j++) {
                // For example, row 2 column 5 reads the child named "25".
                linesPositions[i][j] = slotEngine.linesPositioningGrid.transform.FindChild(i.ToString() + j.ToString()).position;
            }
        }

        //Calculating lines path
        for (int i = 0; i < slotEngine.linesRules.Length; i++) {
            // Worked example: the rule {1,0,2,0,1} becomes {1,1,0,2,0,1,1}. Column 0 fills slots 0
            // and 1, column 4 fills slots 5 and 6, and columns 1 to 3 move one slot right.
            for (int j = 0; j < 5; j++) {
                if (j == 0) {
                    extendedLineRules[i][0] = slotEngine.linesRules[i][0];
                    extendedLineRules[i][1] = slotEngine.linesRules[i][0];
                } else if (j == 4) {
                    extendedLineRules[i][5] = slotEngine.linesRules[i][4];
                    extendedLineRules[i][6] = slotEngine.linesRules[i][4];
                } else if (j > 0 && j < 4) {
                    extendedLineRules[i][j + 1] = slotEngine.linesRules[i][j];
                }
            }
            for (int j = 0; j < 7; j++) {
                // Point j takes the grid position in column j on the row the extended rule gives,
                // so a line's seven points span the whole width of the positioning grid.
                pathPositions[i][j] = linesPositions[extendedLineRules[i][j]][j];
            }
            linesGameObject[i].GetComponent<TrailLine>().SetPath(pathPositions[i]);
        }
        
        /**
         * Creating Animations
         */
        
        
        Action delayedBigWinAnimationCallback = () => {
            StartCoroutine(DelayedBigWinAnimation());
        };
        delayedBigWinAnimation = new AnimationModel("BigWin", delayedBigWinAnimationCallback);

        
        Action notDelayedBigWinAnimationCallback = () => {
            NotDelayedBigWinAnimation();
        };
        notDelayedBigWinAnimation = new AnimationModel("BigWin", notDelayedBigWinAnimationCallback);
        
        
        Action gameLevelUpAnimationCallback = () => {
            GameLevelUpAnimationSetup();
        };
        gameLevelUpAnimation = new AnimationModel("GameLevelUp", gameLevelUpAnimationCallback);

        
        Action appLevelUpAnimationCallback = () => {
            slotEngine.ShowAppLevelUpPopup();
        };
        appLevelUpAnimation = new AnimationModel("AppLevelUp", appLevelUpAnimationCallback);


        Action canUnlockAnimationCallback = () => {
            slotEngine.ShowCanUnlockPopup();
        };
        canUnlockAnimation = new AnimationModel("CanUnlock", canUnlockAnimationCallback);

        
        Action freeSpinsMultipliedWinAnimationCallback = () => {
            StartCoroutine(DelayedShowFSMMultipliedWinPopup());
        };
        freeSpinsMultipliedWinAnimation = new AnimationModel("FSMMultipliedWin", freeSpinsMultipliedWinAnimationCallback);
        
        // The multiplied-win model also gets an end callback. Its bool says whether this was the
        // last queued animation, and in that case free spins are shut down.
        Action<bool> freeSpinsMultipliedWinAnimationEnd = (bool lastAnimation) => {
            FreeSpinsMultipliedWinAnimationEnded(lastAnimation);
        };
        freeSpinsMultipliedWinAnimation.animationEndCB = freeSpinsMultipliedWinAnimationEnd;
        
        Action delayedKingBonusGameAnimationCallback = () => {
            StartCoroutine(DelayedKingBonusGameAnimation());
        };
        delayedKingBonusGameAnimation = new AnimationModel("KingBonusGame", delayedKingBonusGameAnimationCallback);
        
        Action delayedWheelBonusGameAnimationCallback = () => {
            StartCoroutine(DelayedWheelBonusGameAnimation());
        };
        delayedWheelBonusGameAnimation = new AnimationModel("TripleWheelBonusGame", delayedWheelBonusGameAnimationCallback);
		
		// The Royal Reels controller shares the engine's audio engine.
		this.royalReelsBonusGameController.audioEngine = slotEngine.audioEngine;
		
    }

	/// <summary>
	/// Polynomial in normalized time t = time / duration: begin + change * (-0.5875t^5 + 0.45t^4 -
	/// 0.28t^3 + 0.075t^2 + 1.3425t). The coefficients sum to 1, so t = 0 gives begin and t = 1
	/// gives begin + change; at t = 0.9 the factor is about 1.013, a small overshoot before
	/// settling.
	/// </summary>
	public float ElasticOutEasing(float time, float begin, float change, float duration){
		time = time/duration;
		float tc = time*time;
		float ts = tc*time;
		return (float)(begin+change*(-0.5875*ts*tc + 0.45*tc*tc+ -0.28*ts + 0.075*tc + 1.3425*time));
	}

    /**
     * Stop all animations for all the symbols, even the ones outside the main view.
     */
    public void StopTilesAnimationProcess() {
        // Walks every tile in each reel's tile list, not just the visible rows.
        for (int j = 0; j < slotEngine.reels.Length; j++){
            for (int k = 0; k < slotEngine.reels[j].tiles.Count; k++) {
                slotEngine.reels[j].tiles[k].StopAnimationCoroutine();
            }
        }
    }

    /**
     * Stop all animations for all the symbols, as well the lines,
     * but not all the symbols, only the visible ones.
     */
    public void StopMainAnimationProcess(){
		// StopCoroutine with a name only halts coroutines started with the string form of
		// StartCoroutine, which is how every win coroutine here is started. The layout decides
		// which names are stopped, then HideLines clears lines and borders.
		switch (slotEngine.slotLayoutType) {	
			case 0:	//Main
				StopCoroutine("MainWinAnimationShowAllLinesCoroutine");
				StopCoroutine("MainWinAnimationShowScatterCoroutine");
				StopCoroutine("MainWinAnimationShowBonusCoroutine");
				StopCoroutine("MainWinAnimationShowSingleLinesCoroutine");
				break;
			case 1:	//Firewolf
                StopCoroutine("MainWinAnimationFirewolfAllWinningSymbolsCoroutine");
				StopCoroutine("MainWinAnimationFirewolfSingleSymbolsCoroutine");
				StopCoroutine("MainWinAnimationFirewolfShowScatterCoroutine");
				break;			
		}
		HideLines();
    }
    
    /**
     * Show the winning lines
     */
    public void ShowLine(int lineIndex, int numberOfShownBorders = 0) {
        // Starts the TrailLine animation along the path set at initialization.
        linesGameObject[lineIndex].SetActive(true);
        linesGameObject[lineIndex].GetComponent<TrailLine>().StartAnimation();
        // Borders go on the first numberOfShownBorders reels. Each tile index is the line rule's
        // row plus one, the same offset the scatter and bonus scans use by starting at tile 1, and
        // each border takes this line's color.
        if (numberOfShownBorders > 0) {
            for (int i = 0; i < numberOfShownBorders; i++) {
                UISprite border = slotEngine.reels[i].tiles[(slotEngine.linesRules[lineIndex][i] + 1)].GetComponent<TileNGUI>().borderSprite;
                border.color = linesColorGameObject[lineIndex];
                border.gameObject.SetActive(true);
            }
        }
    }
    
    /**
     * Show all the lines from 0 to the maxIndex
     */
    public void ShowAllLines(int maxLineIndex = 20) {
        // Only activates the line objects after clearing borders, without restarting their trail
        // animation. The default of 20 matches the row count of extendedLineRules and must not
        // exceed linesGameObject.Length.
        HideAllTileBorders();
        for (int i = 0; i < maxLineIndex; i++) {
            linesGameObject[i].SetActive(true);
        }
    }
    /**
     * Hide all the lines
     */
    public void HideLines() {
        for (int i = 0; i < linesGameObject.Length; i++) {
            linesGameObject[i].SetActive(false);
        }
        HideAllTileBorders();
    }

    /**
     * Hide all the symbols' borders showing the winning lines.
     */
    public void HideAllTileBorders() {
        for (int j = 0; j < slotEngine.reels.Length; j++) {
            for (int k = 0; k < slotEngine.reels[j].tiles.Count; k++) {
                slotEngine.reels[j].tiles[k].GetComponent<TileNGUI>().borderSprite.gameObject.SetActive(false);
            }
        }
    }

    /**
     * Main Manager for the win results, not for win animation!
     */
    public void MainWinAnimationManager() {
		// Chooses the first display; after that the coroutines keep restarting one another. Main
		// order: scatter, then bonus, then winning lines, and nothing starts if none apply.
		// Firewolf: scatter, otherwise any positive total win.
		switch (slotEngine.slotLayoutType) {
			
			case 0:	//Main
				if (slotEngine.slotGotScatter) {
					StartCoroutine("MainWinAnimationShowScatterCoroutine");
				} else if (slotEngine.slotGotBonus) {
					StartCoroutine("MainWinAnimationShowBonusCoroutine");
				} else if (slotEngine.winningLines.Count > 0) {
					StartCoroutine("MainWinAnimationShowAllLinesCoroutine");
				}
				break;
			case 1:	//Firewolf
                SlotEngineExtensionFirewolf firewolfExtensionMainManager = slotEngine.engineExtension as SlotEngineExtensionFirewolf;
                // Reset so the first pass through the Firewolf cycle plays win sounds; each
                // coroutine sets it true after its pass, which mutes every later loop.
                firewolfExtensionMainManager.winSoundsAlreadyPlayed = false;

                // Tile animations left from the previous cycle are stopped before new ones start.
                StopTilesAnimationProcess();
                if (slotEngine.slotGotScatter) {
                    StartCoroutine("MainWinAnimationFirewolfShowScatterCoroutine");
				} else if (slotEngine.totalWin > 0) {
					StartCoroutine("MainWinAnimationFirewolfAllWinningSymbolsCoroutine");
				}				
				break;			
		}
    }

    /**
     * Firewolf win animation coroutine
     * Show the winning symbols all together or one by one
     */
    private IEnumerator MainWinAnimationFirewolfAllWinningSymbolsCoroutine()
    {
        // Marks the tiles of every winning symbol at once, then hands off. With several winners it
        // plays a mixed sound and continues one by one; with one winner it animates that symbol
        // and restarts itself with sounds muted.
        SlotEngineExtensionFirewolf firewolfExtension = slotEngine.engineExtension as SlotEngineExtensionFirewolf;

        // Number of the symbols won
        int symbolsWonCounter = 0;
        int lastWinSymbolsIndex = 0;

        for (int symbolIndex = 0; symbolIndex < firewolfExtension.winningSymbols.Length; symbolIndex++)
        {
            // Wild and scatter indices are never counted or bordered here.
            if (symbolIndex == slotEngine.wildSymbolIndex || symbolIndex == slotEngine.scatterSymbolIndex)
            {
                // Skip Wild and Scatter because they are painted other colors if they are won
                continue;
            }

            WinningSymbolsFirewolf symbol = firewolfExtension.winningSymbols[symbolIndex];

            // A symbol counts if it won from either side; lastWinSymbolsIndex ends at the highest
            // winning index, which is the only winner when just one is found.
            if (symbol.wonFromLeft || symbol.wonFromRight)
            {
                firewolfExtension.ShowTileBorder(symbolIndex, symbol);

                symbolsWonCounter++;
                lastWinSymbolsIndex = symbolIndex;
            }
        }

        // If there are more than one symbol played all together
        if(symbolsWonCounter > 1)
        {
            // A sound plays only when sounds are on, on the first pass, and while no big win is
            // running; the same three checks gate every win sound below.
            if (ProfileSettingsManager.SoundsActive && !firewolfExtension.winSoundsAlreadyPlayed && !isBigWinAnimationActive)
            {
                slotEngine.audioEngine.winSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfMixedSymbolsSound);
            }
        }
        // If there is only one symbol played, animate it and play it's sound
        else
        {
            WinningSymbolsFirewolf symbol = firewolfExtension.winningSymbols[lastWinSymbolsIndex];
            firewolfExtension.AnimateSymbolTiles(lastWinSymbolsIndex, symbol);

            if (ProfileSettingsManager.SoundsActive && !firewolfExtension.winSoundsAlreadyPlayed && !isBigWinAnimationActive)
            {
                slotEngine.audioEngine.winSource.PlayOneShot(slotEngine.audioEngine.audioFiles.winSounds[lastWinSymbolsIndex]);
            }
        }

        yield return new WaitForSeconds(winAnimationAllLinesTime);

        StopTilesAnimationProcess();
        HideAllTileBorders();

        // Waits one frame between stopping the tiles and starting the next coroutine.
        yield return null;

        // Several winners go on to the one-by-one display. A lone winner repeats this coroutine
        // with win sounds muted.
        if (symbolsWonCounter > 1)
        {
            StartCoroutine("MainWinAnimationFirewolfSingleSymbolsCoroutine");
        }
        else
        {
            firewolfExtension.winSoundsAlreadyPlayed = true;
            StartCoroutine("MainWinAnimationFirewolfAllWinningSymbolsCoroutine");
        }
    }

    /**
     * Firewolf win animation coroutine
     * Show the winning symbols one by one
     */
    private IEnumerator MainWinAnimationFirewolfSingleSymbolsCoroutine()
    {
        // Shows each winning symbol alone for winAnimationSingleLineTime, with its animation,
        // border and own sound, then clears both. After the last one it mutes sounds and moves to
        // the scatter display if the spin had a scatter, otherwise back to all winners together.
        SlotEngineExtensionFirewolf firewolfExtension = slotEngine.engineExtension as SlotEngineExtensionFirewolf;

        // For all the symbols
        for (int symbolIndex = 0; symbolIndex < firewolfExtension.winningSymbols.Length; symbolIndex++)
        {
            if (symbolIndex == slotEngine.wildSymbolIndex || symbolIndex == slotEngine.scatterSymbolIndex)
            {
                // Skip Wild and Scatter because they are painted other colors if they are won
                continue;
            }

            WinningSymbolsFirewolf symbol = firewolfExtension.winningSymbols[symbolIndex];

            // If the symbol is a winning symbol
            if (symbol.wonFromLeft || symbol.wonFromRight)
            {
                firewolfExtension.AnimateSymbolTiles(symbolIndex, symbol);

                firewolfExtension.ShowTileBorder(symbolIndex, symbol);

                if (ProfileSettingsManager.SoundsActive && !firewolfExtension.winSoundsAlreadyPlayed && !isBigWinAnimationActive)
                {
                    slotEngine.audioEngine.winSource.PlayOneShot(slotEngine.audioEngine.audioFiles.winSounds[symbolIndex]);
                }

                yield return new WaitForSeconds(winAnimationSingleLineTime);

                StopTilesAnimationProcess();
                HideAllTileBorders();

                yield return null;
            }
        }

        firewolfExtension.winSoundsAlreadyPlayed = true;

        if (slotEngine.slotGotScatter)
        {
            StartCoroutine("MainWinAnimationFirewolfShowScatterCoroutine");
        }
        else
        {
            StartCoroutine("MainWinAnimationFirewolfAllWinningSymbolsCoroutine");
        }
	}

    /**
     * Firewolf scatter win animation coroutine
     * After the symbols' win sequence, the scatter symbol is animated.
     */
    private IEnumerator MainWinAnimationFirewolfShowScatterCoroutine()
    {
        // Scans each reel from tile 1 for Scatter-type symbols and gives each one the standard
        // sprite animation of the scatter index before starting it. A sound plays per scatter tile
        // on the first pass only.
        SlotEngineExtensionFirewolf firewolfExtension = slotEngine.engineExtension as SlotEngineExtensionFirewolf;
        
        for (int reel = 0; reel < slotEngine.reels.Length; reel++)
        {
            // All reels have only one scatter symbol
            for (int row = 1; row < slotEngine.reels[reel].tiles.Count; row++)
            {
                int symbolIndex = slotEngine.reels[reel].tiles[row].symbolIndex;
                if (slotEngine.symbols[symbolIndex].type == SymbolType.Scatter)
                {
                    // Scatter uses WIN animation because the original win animation in Firewolf doesn't look good for Scatter
                    firewolfExtension.SetStandardSpriteAnimation(slotEngine.reels[reel].tiles[row], slotEngine.scatterSymbolIndex);
                    slotEngine.reels[reel].tiles[row].StartAnimationManager(false, WinAnimation.Null);

                    if (ProfileSettingsManager.SoundsActive && !firewolfExtension.winSoundsAlreadyPlayed && !isBigWinAnimationActive)
                    {
                        slotEngine.audioEngine.winSource.PlayOneShot(slotEngine.audioEngine.audioFiles.winSounds[slotEngine.scatterSymbolIndex]);
                    }
                }
            }
        }

        yield return new WaitForSeconds(winAnimationScatterBonusTime);

        HideLines();

        StopTilesAnimationProcess();

        yield return null;

        // With a positive total win the cycle returns to the all-winners display; otherwise the
        // scatter display repeats by itself with sounds muted.
        if (slotEngine.totalWin > 0)
        {
            StartCoroutine("MainWinAnimationFirewolfAllWinningSymbolsCoroutine");
        }
        else
        {
            firewolfExtension.winSoundsAlreadyPlayed = true;
            StartCoroutine("MainWinAnimationFirewolfShowScatterCoroutine");
        }
    }
    
    /**
     * Firewolf free spin event custom animation methods
     */
    public void SetupFreeSpinsStartAnimationFirewolf() {
        // Resets the counter to 1 and rewinds the sequence's tweens; the caller then plays step 1.
        freeSpinsStartAnimationCurrentStepFirewolf = 1;
        Utilities.ResetToBeginningTweeners(freeSpinsStartPlayTweenFirewolf, 0);
    }

    /// <summary>
    /// Called as each start step ends. Trace: after step 1 the counter is 2 and
    /// ResetFreeSpinsVariables switches the engine into free-spins mode. After step 2 it is 3 and
    /// the bet container updates. After step 4 it is 5, past the amount of 4, so free spins start.
    /// </summary>
    public void FreeSpinsStartAnimationStepFinishedFirewolf() {
        Debug.Log("FreeSpinsStartAnimationStepFinishedFirewolf: " + freeSpinsStartAnimationCurrentStepFirewolf);
        freeSpinsStartAnimationCurrentStepFirewolf++;
        if (freeSpinsStartAnimationCurrentStepFirewolf <= freeSpinsStartAnimationStepsAmountFirewolf) {
			if (freeSpinsStartAnimationCurrentStepFirewolf == 2) {
                ResetFreeSpinsVariables();
			} else if (freeSpinsStartAnimationCurrentStepFirewolf == 3) {
                slotEngine.UIEngine.UpdateBetContainer(true);
			}
            
            PlayCurrentFreeSpinsStartAnimationStepFirewolf();
        } else {
            FreeSpinsStartAndRetriggerAnimationEndedFirewolf();
        }
    }

    public void FreeSpinsStartAndRetriggerAnimationEndedFirewolf() {
        Debug.Log("FreeSpinsStartAndRetriggerAnimationEndedFirewolf: Ending Free spins start animation");

        StartFreeSpins();
    }

    private void PlayCurrentFreeSpinsStartAnimationStepFirewolf() {
        Debug.Log("PlayCurrentFreeSpinsStartAnimationStepFirewolf: " + freeSpinsStartAnimationCurrentStepFirewolf);
        
        if (ProfileSettingsManager.SoundsActive) {
            // Step 1 plays the first transition clip. Step 3 plays the second only when the array
            // holds exactly two clips and the second is set.
            if (freeSpinsStartAnimationCurrentStepFirewolf == 1) {
                slotEngine.audioEngine.freeSpinsAnimationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfFreeSpinsTransition[0]);
            } else if (freeSpinsStartAnimationCurrentStepFirewolf == 3 && slotEngine.audioEngine.audioFiles.firewolfFreeSpinsTransition.Length == 2 && slotEngine.audioEngine.audioFiles.firewolfFreeSpinsTransition[1] != null) {
                slotEngine.audioEngine.freeSpinsAnimationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfFreeSpinsTransition[1]);
            }
        }

        // The step number selects which tween group plays.
        freeSpinsStartPlayTweenFirewolf.tweenGroup = freeSpinsStartAnimationCurrentStepFirewolf;
        freeSpinsStartPlayTweenFirewolf.Play(true);
    }
    
    /// <summary>
    /// Same pattern as the start sequence, but the retrigger sound plays once here at setup instead
    /// of per step.
    /// </summary>
    public void SetupFreeSpinsRetriggerAnimationFirewolf() {
        freeSpinsRetriggerAnimationCurrentStepFirewolf = 1;
        Utilities.ResetToBeginningTweeners(freeSpinsRetriggerPlayTweenFirewolf, 0);
        if (ProfileSettingsManager.SoundsActive) {
            slotEngine.audioEngine.freeSpinsAnimationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfFreeSpinsRetrigger);
        }
    }
    
    /// <summary>
    /// After the second step ends the counter is 3, past the amount of 2, and spinning resumes the
    /// same way it does after the start sequence.
    /// </summary>
    public void FreeSpinsRetriggerAnimationStepFinishedFirewolf() {
        Debug.Log("FreeSpinsRetriggerAnimationStepFinishedFirewolf: " + freeSpinsRetriggerAnimationCurrentStepFirewolf);
        freeSpinsRetriggerAnimationCurrentStepFirewolf++;
        if (freeSpinsRetriggerAnimationCurrentStepFirewolf <= freeSpinsRetriggerAnimationStepsAmountFirewolf) {
            PlayCurrentFreeSpinsRetriggerAnimationStepFirewolf();
        } else {
            FreeSpinsStartAndRetriggerAnimationEndedFirewolf();
        }
    }
    
    private void PlayCurrentFreeSpinsRetriggerAnimationStepFirewolf() {
        Debug.Log("PlayCurrentFreeSpinsRetriggerAnimationStepFirewolf: " + freeSpinsRetriggerAnimationCurrentStepFirewolf);

        freeSpinsRetriggerPlayTweenFirewolf.tweenGroup = freeSpinsRetriggerAnimationCurrentStepFirewolf;
        freeSpinsRetriggerPlayTweenFirewolf.Play(true);
    }
    
    public void SetupFreeSpinsSummaryAnimationFirewolf() {
        
        // Labels are prepared first. The headline sprite is "congratulations" when any free-spin
        // coins were won, otherwise "next time", and AtlasSpriteParser is asked to update after
        // the name change.
        SlotEngineExtensionFirewolf firewolfExtension = (slotEngine.engineExtension as SlotEngineExtensionFirewolf);
        firewolfExtension.SetupFreeSpinsSummaryPopupLabel();

        if (slotEngine.freeSpinsCoins > 0) {
            freeSpinsSummaryAnimationTextImageFirewolf.spriteName = "fsm_summary_congratulations";
        } else {
            freeSpinsSummaryAnimationTextImageFirewolf.spriteName = "fsm_summary_next_time";
        }
        freeSpinsSummaryAnimationTextImageFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();

        freeSpinsSummaryAnimationCurrentStepFirewolf = 1;
        Utilities.ResetToBeginningTweeners(freeSpinsSummaryPlayTweenFirewolf, 0);

        if (ProfileSettingsManager.SoundsActive) {
            slotEngine.audioEngine.freeSpinsAnimationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfFreeSpinsSummary);
        }
    }

    /// <summary>
    /// Trace: after step 1 the counter is 2, equal to 3 - 1, and the normal background returns.
    /// After step 2 it is 3 and the right border is restored. After step 3 it is 4, past 3, and
    /// StopFreeSpinsAnimation ends free-spins mode. Each change happens before the next step plays.
    /// </summary>
    public void FreeSpinsSummaryAnimationStepFinishedFirewolf() {
        Debug.Log("FreeSpinsSummaryAnimationStepFinishedFirewolf: " + freeSpinsSummaryAnimationCurrentStepFirewolf);
        freeSpinsSummaryAnimationCurrentStepFirewolf++;
        if (freeSpinsSummaryAnimationCurrentStepFirewolf == (freeSpinsSummaryAnimationStepsAmountFirewolf - 1)) {
            slotEngine.engineExtension.ChangeSlotBackground(false);
        } else if (freeSpinsSummaryAnimationCurrentStepFirewolf == freeSpinsSummaryAnimationStepsAmountFirewolf) {
            rightBarFirewolf.spriteName = "border_right";
            rightBarFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();
        }
        if (freeSpinsSummaryAnimationCurrentStepFirewolf <= freeSpinsSummaryAnimationStepsAmountFirewolf) {
            PlayCurrentFreeSpinsSummaryAnimationStepFirewolf();
        } else {
            StopFreeSpinsAnimation();
        }
    }
    
    private void PlayCurrentFreeSpinsSummaryAnimationStepFirewolf() {
        Debug.Log("PlayCurrentFreeSpinsSummaryAnimationStepFirewolf: " + freeSpinsSummaryAnimationCurrentStepFirewolf);

        freeSpinsSummaryPlayTweenFirewolf.tweenGroup = freeSpinsSummaryAnimationCurrentStepFirewolf;
        freeSpinsSummaryPlayTweenFirewolf.Play(true);
    }

    /**
     * Main win animation coroutine
     * Show the winning symbols all together
     */
    private IEnumerator MainWinAnimationShowAllLinesCoroutine(){
        // Draws every winning line at once, then hands over to the line-by-line display.
        for(int _line = 0; _line < slotEngine.winningLines.Count; _line++) {
            ShowLine(slotEngine.winningLines[_line].lineIndex);
        }
        
        yield return new WaitForSeconds(winAnimationAllLinesTime);

        HideLines();
        StartCoroutine("MainWinAnimationShowSingleLinesCoroutine");
    }
    
    /**
     * Main scatter win animation coroutine
     * After the symbols' win sequence, the scatter symbol is animated.
     */
    private IEnumerator MainWinAnimationShowScatterCoroutine(){
        // Scans from tile 1, the same row offset the line rules use.
        for(int reel = 0; reel < slotEngine.reels.Length; reel++) {
            for(int row = 1; row < slotEngine.reels[reel].tiles.Count; row++) {
                int symbolIndex = slotEngine.reels[reel].tiles[row].GetComponent<TileNGUI>().symbolIndex;
                if(slotEngine.symbols[symbolIndex].type == SymbolType.Scatter){
                    slotEngine.reels[reel].tiles[row].GetComponent<TileNGUI>().StartAnimationManager(false, WinAnimation.Null);
                }
            }
        }
        
        yield return new WaitForSeconds(winAnimationScatterBonusTime);

        HideLines();
        StopTilesAnimationProcess();

        yield return null;
        
        // Next display: bonus, then lines, otherwise scatter again. Together the Main coroutines
        // run scatter, bonus, all lines, single lines, and back to scatter, skipping kinds the
        // spin does not have.
        if(slotEngine.slotGotBonus){
            StartCoroutine("MainWinAnimationShowBonusCoroutine");
        }else if(slotEngine.winningLines.Count > 0){
            StartCoroutine("MainWinAnimationShowAllLinesCoroutine");
        }else{
            StartCoroutine("MainWinAnimationShowScatterCoroutine");
        }
    } 
    
    /**
     * Main bonus win animation coroutine
     * After the symbols' win sequence, the bonus symbol is animated.
     */
    private IEnumerator MainWinAnimationShowBonusCoroutine(){
        for(int reel = 0; reel < slotEngine.reels.Length; reel++) {
            for(int row = 1; row < slotEngine.reels[reel].tiles.Count; row++) {
                int symbolIndex = slotEngine.reels[reel].tiles[row].GetComponent<TileNGUI>().symbolIndex;
                if(slotEngine.symbols[symbolIndex].type == SymbolType.Bonus){
                    slotEngine.reels[reel].tiles[row].GetComponent<TileNGUI>().StartAnimationManager(false, WinAnimation.Null);
                }
            }
        }
        
        yield return new WaitForSeconds(winAnimationScatterBonusTime);

        HideLines();
        StopTilesAnimationProcess();

        yield return null;
        
        // After bonus: lines, else scatter, else bonus again.
        if(slotEngine.winningLines.Count > 0){
            StartCoroutine("MainWinAnimationShowAllLinesCoroutine");
        }else if(slotEngine.slotGotScatter){
            StartCoroutine("MainWinAnimationShowScatterCoroutine");
        }else{
            StartCoroutine("MainWinAnimationShowBonusCoroutine");
        }
    } 
    
    /**
     * Main win animation coroutine
     * Show all the symbols one by one
     */
    private IEnumerator MainWinAnimationShowSingleLinesCoroutine(){
        // Resets the public line index, then shows each winning line in turn.
        winAnimationActualLine = 0;
        for(; winAnimationActualLine < slotEngine.winningLines.Count; winAnimationActualLine++) {
            WinAnimation requiredAnimation = WinAnimation.Null;
            int symbolCounter = slotEngine.winningLines[winAnimationActualLine].symbolCounter;
            // Default effect by symbol count: 2 or 3 flicker, 4 shine, 5 or more glow, any other
            // count Null. For example, a 4-symbol line uses Shine unless the tile's symbol sets
            // its own effect.
            if(symbolCounter == 2 || symbolCounter == 3){
                requiredAnimation = WinAnimation.Flicker;
            }else if(symbolCounter == 4){
                requiredAnimation = WinAnimation.Shine;
            }else if(symbolCounter >= 5){
                requiredAnimation = WinAnimation.Glow;
            }
            
            // Only the first positionCounter columns of the line are animated; each tile is the
            // line rule's row plus one.
            for(int column = 0; column < slotEngine.winningLines[winAnimationActualLine].positionCounter; column++) {
                TileNGUI actualTile = slotEngine.reels[column].tiles[(slotEngine.linesRules[slotEngine.winningLines[winAnimationActualLine].lineIndex][column] + 1)].GetComponent<TileNGUI>();
                
                // The shared frame arrays are handed to every tile each time it is animated.
                actualTile.flickerSpriteFrame = flickerSprite;
                actualTile.glowSpriteFrames = glowSprite;
                actualTile.shineSpriteFrames = shineSprite;
                
                WinAnimation overrideAnimation = requiredAnimation;
                // The symbol's table is indexed by symbolCounter - 1, so a 3-symbol line reads
                // entry 2. A non-Null entry replaces the default effect.
                WinAnimation symbolCountBasedAnimation = slotEngine.symbols[actualTile.symbolIndex].winAnimationsPerNumberOfSymbols[symbolCounter-1];
                if(symbolCountBasedAnimation != WinAnimation.Null){
                    overrideAnimation = symbolCountBasedAnimation;
                }
                
                actualTile.StartAnimationManager(false, overrideAnimation);
            }
            
            // The line is drawn with borders on the same positionCounter reels that were animated.
            ShowLine(slotEngine.winningLines[winAnimationActualLine].lineIndex, slotEngine.winningLines[winAnimationActualLine].positionCounter);
            
            yield return new WaitForSeconds(winAnimationSingleLineTime);
            
            HideLines();
            StopTilesAnimationProcess();  
            yield return null;      
        }

        // After the last line: scatter, else bonus, else back to all lines.
        if(slotEngine.slotGotScatter){
            StartCoroutine("MainWinAnimationShowScatterCoroutine");
        }else if(slotEngine.slotGotBonus){
            StartCoroutine("MainWinAnimationShowBonusCoroutine");
        }else{
            StartCoroutine("MainWinAnimationShowAllLinesCoroutine");
        }
    }
    /**
     * Main big win animation coroutine
     */
    public IEnumerator DelayedBigWinAnimation() {
        // Set before the wait so the big win counts as running during the delay;
        // NotDelayedBigWinAnimation sets it again for the direct path.
        isBigWinAnimationActive = true;
        yield return new WaitForSeconds(bigWinDelayAnimationTime);
        NotDelayedBigWinAnimation();
	}

    public void NotDelayedBigWinAnimation() {
        isBigWinAnimationActive = true;
        slotEngine.audioEngine.CheckSpinMusicDuringBigWin();
        
        BigWinAnimationSetup();
    }
    
    
    /**
     * Delayed and not delayed animation methos for bonus games
     */
    public IEnumerator DelayedKingBonusGameAnimation() {
        // The King bonus game reuses the big-win delay instead of a delay of its own.
        isBonusGameActive = true;
        yield return new WaitForSeconds(bigWinDelayAnimationTime);
        NotDelayedBonusGameAnimation();
	}
    
    /// <summary>
    /// The game type comes from the slot machine settings.
    /// </summary>
    public void NotDelayedBonusGameAnimation() {
        isBonusGameActive = true;
        StartBonusGame(slotEngine.slotMachineSettings.bonusGameType);
    }
    
	public IEnumerator DelayedWheelBonusGameAnimation() {
        isBonusGameActive = true;
        yield return new WaitForSeconds(slotWheelBonusGameAnimationDelay);
        NotDelayedBonusGameAnimation();
	}

    public void CheckUserLevelUp() {
        
        // Nothing is checked when the spin got a scatter. A pending level-up is queued once and
        // its flag cleared so it cannot be queued again. If none is pending while spin results are
        // still awaited, mustRetryLevelUp tells the engine to check again.
        if (!slotEngine.slotGotScatter) {
            if (slotEngine.userMustLevelUp) {
                IZSingleton<AnimationQueue>.Instance.AddAnimation(gameLevelUpAnimation, false);
                slotEngine.userMustLevelUp = false;
            }
            else if (slotEngine.waitingForSpinResults) {
                slotEngine.mustRetryLevelUp = true;
            }
        
            CheckAppLevelUp();
        }       
    }
    
    public void CheckAppLevelUp() {
        if (!slotEngine.slotGotScatter) {
            if (slotEngine.userGotAppLevelUp) {
                IZSingleton<AnimationQueue>.Instance.AddAnimation(appLevelUpAnimation, false);
                slotEngine.userGotAppLevelUp = false;
            }
        }           
    }
    
    public void CheckUserUnlockStatus() {
        
        if (!slotEngine.slotGotScatter) {

            // The popup is queued only when all of these hold: a spin result exists, the level-up
            // gold bonus is positive, the user could not unlock already on entering this slot,
            // wallet gold reaches the cheapest unlock amount, and the popup has not been shown.
            bool conditionsMetToShowPopup = slotEngine.lastSpinResult != null && slotEngine.gameLevelUpBonusGoldAmount > 0 && !slotEngine.userCouldUnlockBeforeEnteringThisSlot && IZSingleton<UserManager>.Instance.currentUser.wallet.golds >= IZSingleton<SlotSelectionController>.Instance.slotSettings.cheapestGoldAmountToUnlockASlot && !slotEngine.canUnlockPopupShown;
            if (conditionsMetToShowPopup) {
                IZSingleton<AnimationQueue>.Instance.AddAnimation(canUnlockAnimation, false);
            }
        }       
    }
    
    public void GameLevelUpAnimationSetup() {
		// Rejects a second run; isGameLevelUpAnimationActive stays true until
		// DelayedLevelUpAnimationEnd clears it half a second after the finish.
		if (isGameLevelUpAnimationActive) {
			Debug.LogWarning("GameLevelUpAnimationSetup: the animation is already running");
			return;
		}
		
		// Example: wallet 1500 gold and bonus 300 give a base of 1200, so the count-up shows 1200
		// rising to 1500.
		preSpinGoldAmount = IZSingleton<UserManager>.Instance.currentUser.wallet.golds - slotEngine.gameLevelUpBonusGoldAmount;
		
		//Time to countup for when played some animation, such as slot just ended spin, fsm over, bonus game over, etc.
		StartCoroutine(GameLevelUpAnimationCoroutine());
    }
    
    public IEnumerator GameLevelUpAnimationCoroutine() {
		// Clears the ended flag left by an earlier run and marks the animation active.
		gameLevelUpAnimationEnded = false;
		isGameLevelUpAnimationActive = true;
        
		slotEngine.UIEngine.UpdateSpinButton();
		// With a win this spin, the engine's level-up delay is used; otherwise a fixed second.
		if (slotEngine.totalWin > 0) {
			yield return new WaitForSeconds(slotEngine.userLevelUpAnimationDelayForWin);
		}else{
			yield return new WaitForSeconds(1.0f);
		}
        
        // The gold label stays blank until the count-up writes into it.
        slotEngine.UIEngine.gameLevelUpAnimationGoldBarsLabel.text = string.Empty;
        int newLevel = slotEngine.lastSpinResult.userInGameProgressData.gameLevelNumber;
		slotEngine.UIEngine.gameLevelUpAnimationNewLevelLabel.text = StringUtils.FormatNumberToString(newLevel);

		Utilities.ResetToBeginningTweeners(gluTweenPlayer1,0);            
        
        // The sequence starts at group 1; each GameLevelUpAnimationStepFinished call plays the
        // next.
        currentGameLevelUpAnimationStep = 1;
        PlayCurrentGameLevelUpAnimationStep();
        
        slotEngine.audioEngine.PlayGameLevelUpSound();
    }
    
    /// <summary>
    /// Trace of a full run: steps 1, 2, 3, 4, then 5 exceeds the total and the level-up finishes.
    /// Early stop at step 2: ended is true and 2 is not the stop step, so the sequence jumps to 4.
    /// When 4 finishes, ended plus the stop step sets 5 and it finishes.
    /// </summary>
    public void GameLevelUpAnimationStepFinished() {
        Debug.Log("GameLevelUpAnimationStepFinished: " + currentGameLevelUpAnimationStep);
        if (gameLevelUpAnimationEnded && currentGameLevelUpAnimationStep != gameLevelUpStopStep && currentGameLevelUpAnimationStep <= gameLevelUpAnimationTotalSteps) {
            //Skip to the second last tween only for the countup
            currentGameLevelUpAnimationStep = gameLevelUpStopStep;
            PlayCurrentGameLevelUpAnimationStep();
        } else {
            // Once the stop step has played after an early stop, the step is set past the total, so
            // the level-up finishes.
            if (gameLevelUpAnimationEnded && currentGameLevelUpAnimationStep == gameLevelUpStopStep) {
                currentGameLevelUpAnimationStep = gameLevelUpAnimationTotalSteps + 1;
            } else {
                currentGameLevelUpAnimationStep++;
            }
            if (currentGameLevelUpAnimationStep > gameLevelUpAnimationTotalSteps) {
                GameLevelUpAnimationFinished();
            } else {
                PlayCurrentGameLevelUpAnimationStep();
            }
        }
    }
    
    /// <summary>
    /// The step number is the tween group played.
    /// </summary>
    private void PlayCurrentGameLevelUpAnimationStep() {
        gluTweenPlayer1.tweenGroup = currentGameLevelUpAnimationStep;
        gluTweenPlayer1.Play(true);
    }
    
    /// <summary>
    /// Waits for the end of two frames before advancing the sequence.
    /// </summary>
    public IEnumerator DelayedGameLevelUpAnimationStepFinished() {     
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		GameLevelUpAnimationStepFinished ();
	}
	
	/// <summary>
	/// GetComponentsInChildren also returns tweens on the container itself. Each tween of the given
	/// group takes its current value as its start, so it moves on from where it is instead of
	/// jumping, then plays forward or in reverse.
	/// </summary>
	public void PlayTweenAllFromCurrentPosition(Transform tweenContainer, int group, bool forward) {
		UITweener[] tweens = tweenContainer.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweens.Length; i++) {
			if (tweens[i].tweenGroup == group) {
				tweens[i].SetStartToCurrentValue();
				if (forward) {
					tweens[i].PlayForward();
				} else {
					tweens[i].PlayReverse();
				}
			}
		}
	}
	
	/// <summary>
	/// Disables every tween under the container, logging the ones that were still running.
	/// </summary>
	public void StopAllTweens(Transform tweenContainer) {
		UITweener[] tweens = tweenContainer.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < tweens.Length; i++) {
			if (tweens[i].enabled) {
				Debug.Log("disabling tween");
			}
			tweens[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Particle showers stop, the root hides and the ended flag is set. CheckUserUnlockStatus runs
	/// before NextAnimation, so a can-unlock popup it adds is already queued when the queue moves
	/// on.
	/// </summary>
	public void GameLevelUpAnimationFinished() {
		Debug.Log("GameLevelUpAnimationFinished");
		
        slotEngine.UIEngine.ActivateCoinsBox();
        goldBarsShowerBack.enableEmission = false;
        goldBarsShowerFront.enableEmission = false;
        gameLevelUpAnimationsRoot.SetActive(false);
        gameLevelUpAnimationEnded = true;

        StartCoroutine("DelayedLevelUpAnimationEnd");

        CheckUserUnlockStatus();
        IZSingleton<AnimationQueue>.Instance.NextAnimation();
        slotEngine.UIEngine.UpdateSpinButton();
	}
	
	public void StopGameLevelUpAnimation() {
		// Acts only once. Steps 1 to 4 are below the count-up step of 5, so all tweens under the
		// player and the player itself are disabled. StepFinished is then called at once to jump
		// to the stop step.
		if (!gameLevelUpAnimationEnded) {
			Debug.Log("StopGameLevelUpAnimation");
			
            gameLevelUpAnimationEnded = true;
			
			if(currentGameLevelUpAnimationStep < goldCountUpGameLevelUpAnimationStep) {
				StopAllTweens(gluTweenPlayer1.transform);
				gluTweenPlayer1.enabled = false;
				GameLevelUpAnimationStepFinished();
			}
		}
	}

    /// <summary>
    /// The active flag is held for half a second after the end; then the spin button refreshes and
    /// autospin resumes.
    /// </summary>
    private IEnumerator DelayedLevelUpAnimationEnd() {
        slotEngine.audioEngine.StopGameLevelUpSound();
        yield return new WaitForSeconds(0.5f);
        isGameLevelUpAnimationActive = false;        

        slotEngine.UIEngine.UpdateSpinButton();
        if (slotEngine.isAutospinOn) {
            slotEngine.RepeatSpinManager();
        }
    }
	
	public IEnumerator GameLevelUpGoldCountupCoroutine(float targetValue) {		
		Debug.Log("GameLevelUpGoldCountupCoroutine");
		// Calculate the duration
		gameLevelUpGoldCountupAnimationTime = Mathf.Clamp(targetValue / gameLevelUpCountupSpeed, gameLevelUpCountupMinTime, gameLevelUpCountupMaxTime);

		float toReach = Mathf.RoundToInt(targetValue);
		float t = 0.0f;
		float i = 0;
		// Each frame t grows by deltaTime / duration. The shown value is t times the target,
		// rounded and capped at the target. The loop also exits as soon as the level-up is marked
		// ended.
		while(t < 1.0f && !gameLevelUpAnimationEnded)
		{
			t += Time.deltaTime / gameLevelUpGoldCountupAnimationTime;

			i = Mathf.RoundToInt(t * toReach);

			if(i > toReach)
				i = toReach;

			slotEngine.UIEngine.gameLevelUpAnimationGoldBarsLabel.text = StringUtils.FormatNumberToString(i, 0);
			slotEngine.UIEngine.goldBox.text = StringUtils.FormatNumberToString(i + preSpinGoldAmount, 0);

			yield return null;
		}
        
        slotEngine.audioEngine.PlayGameLevelUpConclusionSound();
        
        // The exact target is written however the loop ended.
        slotEngine.UIEngine.gameLevelUpAnimationGoldBarsLabel.text = StringUtils.FormatNumberToString(toReach, 0);
		slotEngine.UIEngine.goldBox.text = StringUtils.FormatNumberToString(toReach + preSpinGoldAmount, 0);
        
		// An extra half-second pause happens only after an early stop.
		if (gameLevelUpAnimationEnded) {
			yield return new WaitForSeconds(0.5f);
		}
        
        // Plays the tween group of the current step again once the count is done.
        PlayCurrentGameLevelUpAnimationStep();
	}

    /**
     * Main big win animation methods.
     * The animation is highly dependent on the game level the user is
     * and the total win.
     * Many values are configurable by constants from the editor.
     */
    private void BigWinAnimationSetup(){
		// Clears the end flag so the count-up loop can run. The jackpot label is used only when a
		// jackpot hit and multipliers exist.
		bigWinAnimationEnded = false;
		
        coinsShowerBack.enableEmission = true;
		coinsShowerFront.enableEmission = true;

        if(slotEngine.slotGotJackpot && slotEngine.progressiveJackpotMultipliers != null){
			bigWinText.GetComponent<UISprite>().spriteName = "jackpot_label";
			bigWinText.GetComponent<AtlasSpriteParser>().UpdateAtlas();
        }else{
            bigWinText.GetComponent<UISprite>().spriteName = "bigwin_label";
			bigWinText.GetComponent<AtlasSpriteParser>().UpdateAtlas();
        }
		
        bigWinDismissButton.SetActive(true);

        //fade in animation
        bigWinAnimationPlayTween.tweenGroup = 0;
        bigWinAnimationPlayTween.Play(true);

        bigWinAnimationPlayTween.tweenGroup = 1;
        bigWinAnimationPlayTween.Play(true);

		// During free spins the count-up shows the accumulated free-spins coins instead of this
		// spin's win. The welcome background is shown for every engine mode except 2.
		float amountToCountupTo = slotEngine.totalWin;
        if(slotEngine.freeSpinsModeActive){
            amountToCountupTo = slotEngine.freeSpinsCoins;
			switch (slotEngine.slotEngineMode) {
				case 2:	//fireWolf
					break;
				default:
					freeSpinsWelcomeBG.SetActive(true);
					break;
			}
        }
        // Duration is win / total bet * factor / 1000, capped at bigWinCountupMaxTime. With factor
        // 700 and bet 100, a 1000 win takes 7 s, while 5000 gives 35 s and is capped to 30. Only
        // the upper bound is applied here.
        bigWinCountupAnimationTime = ((float)amountToCountupTo / slotEngine.engineExtension.GetTotalBet()) * bigWinCountupBaseRatioFactor / 1000;
        if(bigWinCountupAnimationTime > bigWinCountupMaxTime){
            bigWinCountupAnimationTime = bigWinCountupMaxTime;
        }
        StartCoroutine(BigWinCountupCoroutine(amountToCountupTo));
    }
    /**
     * Main count up animation coroutine
     */
    public IEnumerator BigWinCountupCoroutine(float targetValue){
		float toReach = targetValue;
		float t = 0.0f;
		float i = 0;

        // Starting balances are captured once, so each frame can show the starting value plus the
        // running count.
        float moneyBeforeWin = slotEngine.UIEngine.coinsAnimation.shownValue;
        float scoreBeforeWin = 0.0f;
        if (slotEngine.isTournament) {
            scoreBeforeWin = slotEngine.UIEngine.tournamentTotalScoreAnimation.shownValue;
        }
        slotEngine.UIEngine.goodLuckLabel.gameObject.SetActive(false);

        slotEngine.UIEngine.lastWinBox.enabled = true;

		while(t < 1.0f && !bigWinAnimationEnded)
		{
			// The count is linear: t grows by deltaTime / duration. A 7 s count at 60 frames per
			// second adds about 0.0024 per frame, and the value is t times the target, capped at
			// the target.
			t += Time.deltaTime / bigWinCountupAnimationTime;

			i = (t * toReach);

			if(i > toReach)
				i = toReach;

			slotEngine.UIEngine.bigWinCounterBox.text = StringUtils.FormatNumberToString(i, 0);
            slotEngine.UIEngine.lastWinBox.text = StringUtils.FormatNumberToString(i, 0);
            slotEngine.UIEngine.lastWinAnimation.shownValue = i;
            // Tournaments raise the score display instead of the coin display.
            if (!slotEngine.isTournament) {
                slotEngine.UIEngine.coinsBox.text = StringUtils.FormatNumberToString(moneyBeforeWin + i, 0);
            }
            else {
                slotEngine.UIEngine.tournamentTotalScoreBox.text = StringUtils.FormatNumberToString(scoreBeforeWin + i, 0);
                slotEngine.UIEngine.tournamentTotalScoreAnimation.shownValue = scoreBeforeWin + i;
            }

			yield return null;
		}

		// After the loop the exact target is written, which also covers an early exit.
		slotEngine.UIEngine.bigWinCounterBox.text = StringUtils.FormatNumberToString(toReach, 0);
        slotEngine.UIEngine.lastWinBox.text = StringUtils.FormatNumberToString(toReach, 0);
        slotEngine.UIEngine.lastWinAnimation.shownValue = toReach;
        if (!slotEngine.isTournament) {
            slotEngine.UIEngine.coinsBox.text = StringUtils.FormatNumberToString(moneyBeforeWin + toReach, 0);
        }
        else {
            slotEngine.UIEngine.tournamentTotalScoreBox.text = StringUtils.FormatNumberToString(scoreBeforeWin + toReach, 0);
            slotEngine.UIEngine.tournamentTotalScoreAnimation.shownValue = scoreBeforeWin + toReach;
        }
        
        slotEngine.audioEngine.PlayBigWinConclusionSound();
        
        yield return new WaitForSeconds(bigWinFinalDelay);
		
        FadeOutBigWinAnimation();
	}
    
    /// <summary>
    /// Stops the showers and plays fade-out group 2. Outside free spins the coin display is reset
    /// to the wallet's chips, or the tournament leaderboard is updated, replacing the values the
    /// count-up drew.
    /// </summary>
    private void FadeOutBigWinAnimation() {
        coinsShowerBack.enableEmission = false;
		coinsShowerFront.enableEmission = false;

        bigWinAnimationPlayTween.tweenGroup = 2;
        bigWinAnimationPlayTween.Play(true);
        
        //reset animation shown values after win animation
		if (!slotEngine.freeSpinsModeActive) {
            User user = IZSingleton<UserManager>.Instance.currentUser;
            if (!slotEngine.isTournament) {
                slotEngine.UIEngine.coinsAnimation.shownValue = user.wallet.chips;
                slotEngine.UIEngine.UpdateUserCoins(true, true);
            }
            else {
                slotEngine.UIEngine.UpdateLeaderboardAfterSpin();
                slotEngine.UIEngine.CheckForTournamentCompleted();
            }
		}
    }
    
    /// <summary>
    /// Returns at once unless a big win is running, so a second call does nothing.
    /// </summary>
    public void StopBigWinAnimation() {
        if (!isBigWinAnimationActive) return;
        
        isBigWinAnimationActive = false;
        slotEngine.slotGotBigWin = false;
        
        bigWinDismissButton.SetActive(false);
        
        // In free spins this also ends that mode. Engine mode 2 restores the normal right border;
        // other modes show the welcome background and clear the winning lines. Then animations
        // stop and StopFreeSpinsAnimation runs.
        if(slotEngine.freeSpinsModeActive){
            switch (slotEngine.slotEngineMode) {
                case 2:	//FireWolf & Lord of the Reels
					rightBarFirewolf.spriteName = "border_right";
					rightBarFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();
                    break;
                default:
					freeSpinsWelcomeBG.SetActive(true);
					slotEngine.winningLines.Clear();
                    break;
            }
            StopTilesAnimationProcess();
            StopMainAnimationProcess();
            StopFreeSpinsAnimation();
        }
        
        // In every case the queue moves on and the engine's repeat-spin logic runs.
        slotEngine.audioEngine.CheckSpinSoundLoopAfterBigWinAnimation();
        IZSingleton<AnimationQueue>.Instance.NextAnimation();
        slotEngine.RepeatSpinManager();
    }
    
    
    /// <summary>
    /// Acts only on entering free spins: counters and coins are zeroed, the mode is set, the win
    /// display cleared and assets switched. A call while free spins are already active does
    /// nothing, so a retrigger keeps the coins won so far.
    /// </summary>
    public void ResetFreeSpinsVariables() {
        if (!slotEngine.freeSpinsModeActive) {
            slotEngine.freeSpinsSequenceCounter = 0;
            slotEngine.freeSpinsModeActive = true;
            slotEngine.freeSpinsCoins = 0;
            slotEngine.UIEngine.UpdateWin(0, true, false);
            slotEngine.FreeSpinsAssetsManager(true);
            slotEngine.UIEngine.UpdateSpinButton();
        }
    }
    
    public IEnumerator DelayedFreeSpinsEvent() {
		// Waits the engine's free-spins event delay first.
		yield return new WaitForSeconds(slotEngine.freeSpinsEventDelayTime);
		
		switch (slotEngine.slotLayoutType) {
			case 0:	//Main
                //show free spins welcoming roof
                freeSpinsWelcomeBG.SetActive(true);

                // Both borders switch to their free-spins sprites.
                rightBar.spriteName = "border_right_fsm";
                rightBar.GetComponent<AtlasSpriteParser>().UpdateAtlas();
                leftBar.spriteName = "border_left_fsm";
                leftBar.GetComponent<AtlasSpriteParser>().UpdateAtlas();
                
                //clear winning line, and rebuild
				slotEngine.winningLines.Clear();
                StopTilesAnimationProcess();
                StopMainAnimationProcess();
				
                //Wait spin button animation has finished
				yield return new WaitForSeconds(0.5f);
				
				/**
				 * Welcome Free Spins
				 */
				ResetFreeSpinsVariables();

				freeSpinsWelcomeLabel.GetComponent<UILabel>().text = slotEngine.freeSpinsAmountGranted.ToString();
                
                // The welcome image and button tweens are rewound, re-enabled and shown half a
                // second apart. The background button is enabled last.
                freeSpinsWelcomeImg.GetComponent<UITweener>().ResetToBeginning();
				freeSpinsWelcomeImg.GetComponent<UITweener>().enabled = true;
                freeSpinsWelcomeImg.SetActive(true);
                
                yield return new WaitForSeconds(0.5f);
                
				freeSpinsWelcomeButton.GetComponent<UITweener>().ResetToBeginning();
				freeSpinsWelcomeButton.GetComponent<UITweener>().enabled = true;
				freeSpinsWelcomeButton.SetActive(true);

                freeSpinsWelcomeBG.GetComponent<UIButton>().enabled = true;

				break;
			case 1:	//Firewolf & Lord of the Reels
				// In the Firewolf layout, the first trigger, before the mode is active, runs the
				// full start sequence. A trigger during free spins runs the short retrigger
				// sequence. The mode itself becomes active during the start sequence's second
				// step.
				if (!slotEngine.freeSpinsModeActive) {
					rightBarFirewolf.spriteName = "border_right_fsm";
					rightBarFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();
					StopTilesAnimationProcess();
                	StopMainAnimationProcess();
                
					// Waits one frame after stopping the animations before the start tweens begin.
					yield return null;
					
					SetupFreeSpinsStartAnimationFirewolf();
					PlayCurrentFreeSpinsStartAnimationStepFirewolf();
				} else {
					SetupFreeSpinsRetriggerAnimationFirewolf();
					PlayCurrentFreeSpinsRetriggerAnimationStepFirewolf();
				}
				
				break;
		}
    }  
    
	/// <summary>
	/// The welcome tap fires by itself after 10 seconds. It is started by name so StartFreeSpinsTap
	/// can stop it by name when the player taps first.
	/// </summary>
	public void StartFreeSpinsTapCoroutine() {
		StartCoroutine("FreeSpinsTapCoroutine");
	}
    
	public IEnumerator FreeSpinsTapCoroutine() {
		yield return new WaitForSeconds(10.0f);
		StartFreeSpinsTap();
	}
    
    public void StartFreeSpinsTap() {
        StopCoroutine("FreeSpinsTapCoroutine");
		// The bet container update runs on both the timer and the tap path before the welcome
		// items hide and the countdown starts.
		slotEngine.UIEngine.UpdateBetContainer(true);
        
        freeSpinsWelcomeBG.SetActive(false);
        freeSpinsWelcomeImg.SetActive(false);
        freeSpinsWelcomeButton.SetActive(false);
        
        freeSpinsCountdownLabel.GetComponent<UILabel>().text = freeSpinsAnimationCountdownStartsFrom.ToString();
		freeSpinsCountdownLabel.SetActive(true);
        freeSpinsCountdownLabel.GetComponent<UITweener>().ResetToBeginning();
        freeSpinsCountdownLabel.GetComponent<UITweener>().enabled = true;
    }
    
    /// <summary>
    /// The label text is the countdown state. From 3 it shows 2, then 1, and the call made at 1
    /// hides the label and starts the transition background tween. The label must hold an integer,
    /// as StartFreeSpinsTap writes it.
    /// </summary>
    public void FreeSpinsCounterStep(){
        int countdownValue = int.Parse(freeSpinsCountdownLabel.GetComponent<UILabel>().text);
        if(countdownValue == 1){
            //last step
            freeSpinsCountdownLabel.SetActive(false);
            
            freeSpinsTransitionBG.GetComponent<UITweener>().ResetToBeginning();
            freeSpinsTransitionBG.GetComponent<UITweener>().enabled = true;
            
            freeSpinsTransitionBG.SetActive(true);
        }else{
            freeSpinsCountdownLabel.GetComponent<UILabel>().text = (--countdownValue).ToString();
            
            freeSpinsCountdownLabel.GetComponent<UITweener>().ResetToBeginning();
            freeSpinsCountdownLabel.GetComponent<UITweener>().enabled = true;
        }
    }
    
    /// <summary>
    /// Both spin locks are cleared before Spin is called.
    /// </summary>
    public void StartFreeSpins() {		
		freeSpinsTransitionBG.SetActive(false);
        slotEngine.spinLocked = false;
        slotEngine.spinLockedForAutoSpin = false;
        slotEngine.Spin();
	}
    
    public IEnumerator FreeSpinsEndAnimationCoroutine() {
		// Engine mode 2 waits 2.5 s, stops the loop and runs the summary sequence. Other modes
		// mark the end animation active, wait 7 s when coins were won or 2.5 s when none were,
		// then stop the loop and play the conclusion sound.
		switch (slotEngine.slotEngineMode) {
			case 2:	//FireWolf
                //wait for the win lines to finish
                yield return new WaitForSeconds(2.5f);
                slotEngine.audioEngine.StopFreeSpinsLoop();

                SetupFreeSpinsSummaryAnimationFirewolf();
                PlayCurrentFreeSpinsSummaryAnimationStepFirewolf();
                break;
			default:	//Main
				isFreeSpinsEndAnimationActive = true;
				if (slotEngine.freeSpinsCoins != 0) {
                    yield return new WaitForSeconds(7.0f);
                    
                    slotEngine.audioEngine.StopFreeSpinsLoop();
                    slotEngine.audioEngine.PlayFreeSpinsConclusionSound();
				} else {
                    yield return new WaitForSeconds(2.5f);
                    
                    slotEngine.audioEngine.StopFreeSpinsLoop();
                    slotEngine.audioEngine.PlayFreeSpinsConclusionSound();
				}
                    
                // The conclusion label is skipped when the multiplier is above 1 and coins were
                // won. Otherwise it shows on the welcome background with its button disabled. Text
                // is set only for zero coins or a multiplier of exactly 1; other cases keep the
                // label's current text.
                bool showMultipliedWinFSMPopup = (slotEngine.freeSpinsWinMultiplier > 1 && slotEngine.freeSpinsCoins > 0);
                if (!showMultipliedWinFSMPopup) {
                    //allow to tap freespins popup on main
                    freeSpinsWelcomeBG.GetComponent<UIButton>().enabled = false;
                    freeSpinsWelcomeBG.SetActive(true);
                    
                    if (slotEngine.freeSpinsCoins == 0) {
                        freeSpinsConclusionLabel.GetComponent<UILabel>().text = "Better luck next time!";
                    }
                    else if (slotEngine.freeSpinsWinMultiplier == 1) {
                        freeSpinsConclusionLabel.GetComponent<UILabel>().text = "You've won " + StringUtils.FormatNumberToString(slotEngine.freeSpinsCoins) + " coins!";
                    }
                    
                    freeSpinsConclusionLabel.SetActive(true);
                    UITweener[] tweener = freeSpinsConclusionLabel.GetComponents<UITweener>();
                    for (int i = 0; i < tweener.Length; i++) {
                        tweener[i].ResetToBeginning();
                        tweener[i].enabled = true;
                    }
                }
				
				slotEngine.winningLines.Clear();
				break;
		}
		
        // Both branches end by stopping animations and updating the coin display.
        StopTilesAnimationProcess();
        StopMainAnimationProcess();
        slotEngine.UIEngine.UpdateUserCoins(false, true);
    }
    
	
	/**
	 * Free Spin Multiplied Win
	 */
	public IEnumerator DelayedShowFSMMultipliedWinPopup() {
		// Marked active during the delay as well, not just once the popup shows.
		isFreeSpinsMultipliedWinAnimationActive = true;
		yield return new WaitForSeconds(freeSpinsMultipliedWinPopup_showDelay);
		ShowFSMMultipliedWinPopup();
    }
    
    public void ShowFSMMultipliedWinPopup() {
        isFreeSpinsMultipliedWinAnimationActive = true;

        slotEngine.UIEngine.UpdateLastWin();

        freeSpinsMultipliedWinPopup_TotalWinLabel.text = StringUtils.FormatNumberToString(slotEngine.freeSpinsCoins);
        // The base slot win shown is the total divided by the multiplier and rounded: 600 coins at
        // multiplier 3 gives 200.
        freeSpinsMultipliedWinPopup_SlotWinLabel.text = StringUtils.FormatNumberToString(Mathf.RoundToInt(slotEngine.freeSpinsCoins/slotEngine.freeSpinsWinMultiplier));
        freeSpinsMultipliedWinPopup_TotalMultiplierLabel.text = slotEngine.freeSpinsWinMultiplier.ToString();

        // The alpha tween is rewound before the popup activates and then played forward.
        freeSpinsMultipliedWinPopup_TweenAlpha.ResetToBeginning();
        freeSpinsMultipliedWinPopup.SetActive(true);
        freeSpinsMultipliedWinPopup_TweenAlpha.PlayForward();
        
        // Any earlier timer is stopped, so only the newest show schedules the auto-hide.
        if (autoHideFSMMultipliedWinPopupCoroutine != null) {
            StopCoroutine(autoHideFSMMultipliedWinPopupCoroutine);
        }
        autoHideFSMMultipliedWinPopupCoroutine = StartCoroutine(DelayedHideFSMMultipliedWinPopup());
    }
    
    /// <summary>
    /// Called by the timer or directly. The queue only advances when its current animation is the
    /// multiplied-win entry, so a hide at another time does not skip someone else's animation.
    /// </summary>
    public void HideFSMMultipliedWinPopup() {
        if (autoHideFSMMultipliedWinPopupCoroutine != null) {
            StopCoroutine(autoHideFSMMultipliedWinPopupCoroutine);
        }

        freeSpinsMultipliedWinPopup.SetActive(false);

        if(IZSingleton<AnimationQueue>.Instance.currentAnimation.isEqualTo(freeSpinsMultipliedWinAnimation)) {
            freeSpinsConclusionLabel.SetActive(false);
            IZSingleton<AnimationQueue>.Instance.NextAnimation();
        } else {
			Debug.Log("FSM multiplied win closed but it was not the current animation in the queue");
        }

        slotEngine.audioEngine.StopFreeSpinsLoop();
        slotEngine.RepeatSpinManager();
    }
    
    public IEnumerator DelayedHideFSMMultipliedWinPopup() {
		yield return new WaitForSeconds(FSMMultipliedWinPopupDuration);
		HideFSMMultipliedWinPopup();
    }
    
    /// <summary>
    /// Called through the model's end callback; isLastAnimation decides whether free spins end
    /// here.
    /// </summary>
    public void FreeSpinsMultipliedWinAnimationEnded(bool isLastAnimation) {
        Debug.Log("FreeSpinsMultipliedWinAnimation Ended");
        isFreeSpinsMultipliedWinAnimationActive = false;
		
		if(isLastAnimation){
			StopFreeSpinsAnimation();
		}
    }

    /// <summary>
    /// Level-up checks run first and may queue animations. Then free-spins mode is turned off, the
    /// layout's free-spins elements are hidden, the spin button refreshes and the engine's
    /// repeat-spin logic runs.
    /// </summary>
    public void StopFreeSpinsAnimation() {
        CheckUserLevelUp();
        slotEngine.UIEngine.UpdateBetContainer(false);
        
		if (slotEngine.isTournament) {
			slotEngine.UIEngine.UpdateTournamentTotalScore(false);
		}
        slotEngine.freeSpinsModeActive = false;

        //extensions hide their free spin layout elements in the AssetsManager function
        isFreeSpinsEndAnimationActive = false;
		switch (slotEngine.slotLayoutType) {
			case 0:	//Main
				slotEngine.FreeSpinsAssetsManager(false);
				
				//FSM popup
				freeSpinsConclusionLabel.SetActive(false);
				freeSpinsWelcomeBG.SetActive(false);
				freeSpinsMultipliedWinPopup.SetActive(false);

                rightBar.spriteName = "border_right";
                rightBar.GetComponent<AtlasSpriteParser>().UpdateAtlas();
                leftBar.spriteName = "border_left";
                leftBar.GetComponent<AtlasSpriteParser>().UpdateAtlas();
				break;
			case 1:	//Lord of the reels & Firewolf
				slotEngine.FreeSpinsAssetsManager(false);
				break;
		}

        slotEngine.UIEngine.UpdateSpinButton();
        slotEngine.RepeatSpinManager();
    }
    
    public void StartBonusGame(BonusGameType type) {
        // Delays are restored from the slot config before the game starts; the big-win delay adds
        // the engine's win sound delay.
        slotEngine.autoSpinWinDelay = slotEngine.slotMachineSettings.slotConfig.autoSpinDelay;
		slotEngine.autoSpinDelay = slotEngine.slotMachineSettings.slotConfig.autoSpinDelay;
		slotEngine.freeSpinsEventDelayTime = slotEngine.slotMachineSettings.slotConfig.freeSpinsEventDelayTime;
        slotEngine.animationsEngine.bigWinDelayAnimationTime = slotEngine.slotMachineSettings.slotConfig.bigWinDelayAnimationTime + slotEngine.winSoundAudioDelay;
        
        // None and unknown types only log an error.
        switch (type) {
            case BonusGameType.None:
                Debug.LogError("bonustype is NONE");
                break;
            case BonusGameType.RoyalReelsBonusGame:
                slotEngine.audioEngine.canPlayRoyalReelsBgMusic = true;
                StartRoyalReelsBonusGame();
                break;
            case BonusGameType.TripleWheelsBonusGame:
                StartTripleWheelsBonusGame();
                break;
            case BonusGameType.SingleWheelsBonusGame:
                StartSingleWheelBonusGame();
                break;
            default:
                Debug.LogError("bonustype is unrecognized");
                break;
        }
    }


    /**
     * Single wheel bonus game
     */
    public void StartSingleWheelBonusGame() {
        // Missing results are logged, but the game still starts.
        if (slotEngine.slotBonusWheelGameResults == null) {
            Debug.LogError("missing slotBonusWheelGameResults");
        }
        isBonusGameActive = true;
        
        // The wheels receive the current total bet cast to long.
        slotEngine.UIEngine.slotBonusWheels.currentTotalBet = (long)slotEngine.engineExtension.GetTotalBet();
        slotEngine.UIEngine.slotBonusWheels.StartBonusGame(slotEngine.slotBonusWheelGameResults, SingleWheelBonusGameBonusGameEnded);

		// The free-spins loop is turned down to 0.3 during the game; the end callback sets it back
		// to 1.0.
		if (slotEngine.freeSpinsModeActive) {
			slotEngine.audioEngine.SetFreeSpinsLoopVolume(0.3f);
		}
    }
    
    public void SingleWheelBonusGameBonusGameEnded() {
        // The wheel win is rounded and added to freeSpinsCoins whether or not free spins are
        // active.
        slotEngine.freeSpinsCoins += Mathf.RoundToInt(slotEngine.UIEngine.slotBonusWheels.totalWin);

        slotEngine.UIEngine.UpdateLastWin();
        isBonusGameActive = false;
        IZSingleton<AnimationQueue>.Instance.NextAnimation();

		slotEngine.audioEngine.SetFreeSpinsLoopVolume(1.0f);

        slotEngine.RepeatSpinManager();
    }

    /**
     * Triple wheels bonus game
     */
    public void StartTripleWheelsBonusGame() {
        if (slotEngine.slotBonusWheelGameResults == null) {
            Debug.LogError("missing slotBonusWheelGameResults");
        }
        isBonusGameActive = true;
        
        slotEngine.UIEngine.slotBonusWheels.currentTotalBet = (long)slotEngine.engineExtension.GetTotalBet();
        slotEngine.UIEngine.slotBonusWheels.StartBonusGame(slotEngine.slotBonusWheelGameResults, TripleWheelsBonusGameBonusGameEnded);

		if (slotEngine.freeSpinsModeActive) {
			slotEngine.audioEngine.SetFreeSpinsLoopVolume(0.3f);
		}
    }
    
    /// <summary>
    /// Same ending as the single wheel: coins added, last win updated, flag cleared, queue
    /// advanced, volume restored, spinning resumed.
    /// </summary>
    public void TripleWheelsBonusGameBonusGameEnded() {
        slotEngine.freeSpinsCoins += Mathf.RoundToInt(slotEngine.UIEngine.slotBonusWheels.totalWin);

        slotEngine.UIEngine.UpdateLastWin();
        isBonusGameActive = false;
        IZSingleton<AnimationQueue>.Instance.NextAnimation();

		slotEngine.audioEngine.SetFreeSpinsLoopVolume(1.0f);

        slotEngine.RepeatSpinManager();
    }

    /**
     * Royal Reels bonus game
     */
    public void StartRoyalReelsBonusGame() {
        if (slotEngine.royalReelsBonusGameMultipliers == null) {
            Debug.LogError("missing royalReelsBonusGameMultipliers");
        }
        // The controller gets the multipliers and big-win multipliers; tween group 1 opens the
        // game.
        royalReelsBonusGameController.Setup(slotEngine.royalReelsBonusGameMultipliers, slotEngine.royalReelsBonusGameMultipliersBigWin);
        isBonusGameActive = true;

        royalReelsBonusGamePlayTween.tweenGroup = 1;	//start
		royalReelsBonusGamePlayTween.Play(true);
        
        // The audio is chained: sound 1 plays, after its returned length sound 2 plays, and after
        // that length the background loop starts. canPlayRoyalReelsBgMusic is checked when each
        // step is scheduled and again after each wait, so clearing it cuts the chain.
        float startSound1Length = slotEngine.audioEngine.PlayRoyalReelsKingBonusGameStartSound1();
        DelayedPlayRoyalReelsKingBonusGameStartSound2(startSound1Length);
        
        // The free-spins loop stops while this game runs.
        if (slotEngine.freeSpinsModeActive) {
            slotEngine.audioEngine.StopFreeSpinsLoop();
        }
    }
    
    public void RoyalReelsBonusGameEnded() {
        // Tween group 2 closes the game before the flags are cleared.
        royalReelsBonusGamePlayTween.tweenGroup = 2;	//end
        royalReelsBonusGamePlayTween.Play(true);

        isBonusGameActive = false;
        slotEngine.slotGotBonus = false;
        inlineBonusGameEnded = true;

        StopCoroutine("DelayedPlayRoyalReelsKingBonusGameBgSoundCoroutine");
        slotEngine.audioEngine.StopRoyalReelsKingBonusGameBgSound();
        
        // Win and coin displays update here only without a big win, or during free spins;
        // otherwise the big-win count-up updates them.
        if (!slotEngine.slotGotBigWin || slotEngine.freeSpinsModeActive) {
            slotEngine.UIEngine.UpdateLastWin();
            slotEngine.UIEngine.UpdateUserCoins(false, false);
            if (slotEngine.isTournament) {
                slotEngine.UIEngine.UpdateTournamentTotalScore(false);
            }
        }
        // The queue moves on and the engine's repeat-spin logic runs.
        IZSingleton<AnimationQueue>.Instance.NextAnimation();
        
        slotEngine.RepeatSpinManager();
    }
    
    
    /// <summary>
    /// Starts the wait for the second start sound only if background music is still allowed.
    /// </summary>
    public void DelayedPlayRoyalReelsKingBonusGameStartSound2(float delay) {
        if (slotEngine.audioEngine.canPlayRoyalReelsBgMusic) {		
            StartCoroutine(DelayedPlayRoyalReelsKingBonusGameStartSound2Coroutine(delay));
        }
    }
    
    /// <summary>
    /// Checks the flag again after the wait, then schedules the background loop for the second
    /// sound's length.
    /// </summary>
    private IEnumerator DelayedPlayRoyalReelsKingBonusGameStartSound2Coroutine(float delay) {
		yield return new WaitForSeconds(delay);
        if (slotEngine.audioEngine.canPlayRoyalReelsBgMusic) {
    		float duration = slotEngine.audioEngine.PlayRoyalReelsKingBonusGameStartSound2();
    		DelayedPlayRoyalReelsKingBonusGameBgSound(duration);
        }
	}
    
    public void DelayedPlayRoyalReelsKingBonusGameBgSound(float delay) {
        if (slotEngine.audioEngine.canPlayRoyalReelsBgMusic) {		
            StartCoroutine(DelayedPlayRoyalReelsKingBonusGameBgSoundCoroutine(delay));
        }
    }
    
    /// <summary>
    /// The background loop plays only if the flag is still set after the wait.
    /// </summary>
    private IEnumerator DelayedPlayRoyalReelsKingBonusGameBgSoundCoroutine(float delay) {
		yield return new WaitForSeconds(delay);
        if (slotEngine.audioEngine.canPlayRoyalReelsBgMusic) {		
            slotEngine.audioEngine.PlayRoyalReelsKingBonusGameBgSound();
        }
	}
}
