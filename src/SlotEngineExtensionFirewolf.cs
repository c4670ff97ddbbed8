/*
 * Evaluates a five-reel "ways" slot spin and drives its win effects, free-spin popups and
 * reel-stop sounds. CheckLinesVictory reads the visible symbols from each reel's virtualReel and
 * builds per-column symbol counts. Wilds are folded into those counts. It then scans for left and
 * right runs of columns, storing them in winningSymbols, and grants free spins from scatters.
 * CalculatePayout turns those runs into coins through each symbol's payoutTable, while the effect
 * and sound methods reread winningSymbols and symbolsOccurrences. The evaluation therefore has to
 * run before payout, animation or stop sounds for the same spin.
 */
using UnityEngine;

public class SlotEngineExtensionFirewolf : SlotEngineExtension
{
    /// <summary>
    /// One entry per symbol index, holding its left and right column runs, ways multipliers, wild
    /// flag and which directions paid; rebuilt on every CheckLinesVictory.
    /// </summary>
    public WinningSymbolsFirewolf[] winningSymbols;

    /// <summary>
    /// Visible symbol indices per reel, as [reel][row]; reels 0 and 4 hold 3 rows, reels 1 to 3
    /// hold 4.
    /// </summary>
    public int[][] results;

    /// <summary>
    /// Count of each symbol index per reel, as [reel][symbol]; after wild adjustment, each regular
    /// symbol's count also includes that reel's wilds.
    /// </summary>
    public int[][] symbolsOccurrences;

    public bool winSoundsAlreadyPlayed;

    /// <summary>
    /// Border tint used by ShowTileBorder, parsed once in the constructor.
    /// </summary>
    public Color tileBorderColor;

    /// <summary>
    /// Product of scatter counts on reels 1 to 3 from the last evaluation; zero when any of those
    /// reels has no scatter, and also shown in the free-spin popups.
    /// </summary>
    public int freeSpinsColumnsAmount = 1;

#region slotFunctions
    public SlotEngineExtensionFirewolf(SlotEngineNGUI engine)
    {
        slotEngine = engine;

        // TryParseHtmlString writes the parsed colour into tileBorderColor through the out
        // argument.
        ColorUtility.TryParseHtmlString("#FEB954FF", out tileBorderColor);
    }

    /// <summary>
    /// Allocates fresh arrays on every call, so counts and runs start from their default values
    /// instead of accumulating across spins.
    /// </summary>
    public void InitializePayoutStructures()
    {
        //Initialize the structures
        winningSymbols = new WinningSymbolsFirewolf[slotEngine.symbols.Length];

        // The jagged row lengths fix how many visible rows are read from each reel: 3, 4, 4, 4, 3.
        results = new int[5][];
        results[0] = new int[3];
        results[1] = new int[4];
        results[2] = new int[4];
        results[3] = new int[4];
        results[4] = new int[3];

        // Sized by symbol count because a symbol index from a reel is used directly as the column
        // index into these arrays.
        symbolsOccurrences = new int[5][];
        symbolsOccurrences[0] = new int[slotEngine.symbols.Length];
        symbolsOccurrences[1] = new int[slotEngine.symbols.Length];
        symbolsOccurrences[2] = new int[slotEngine.symbols.Length];
        symbolsOccurrences[3] = new int[slotEngine.symbols.Length];
        symbolsOccurrences[4] = new int[slotEngine.symbols.Length];
    }

    /// <summary>
    /// Builds the counts and runs for the stopped reels, then computes the free-spin grant and
    /// updates the engine's free-spin state. It must run before CalculatePayout, which only reads
    /// winningSymbols.
    /// </summary>
    public override void CheckLinesVictory()
    {
        InitializePayoutStructures();

        for (int i = 0; i < results.Length; i++)
        {
            // Row j is read from virtualReel[Length - 2 - j], so rows are taken backwards starting
            // from the second-to-last entry. With 4 rows that means indices Length-2 down to
            // Length-5.
            for (int j = 0; j < results[i].Length; j++)
                results[i][j] = slotEngine.reels[i].virtualReel[slotEngine.reels[i].virtualReel.Length - 2 - j];
        }

        //Occurences
        for (int i = 0; i < results.Length; i++)
        {
            // Each visible symbol adds one to its own counter for that reel.
            for (int j = 0; j < results[i].Length; j++)
                symbolsOccurrences[i][results[i][j]]++;
        }

        //Adjust wild symbol occurences
        for (int i = 0; i < results.Length; i++)
        {
            // Every wild on a reel counts as one more match for each regular symbol on that reel.
            // Example: 2 wilds and 1 symbol X make X's count 3.
            int wildSymbolOccurrencesPerColumn = symbolsOccurrences[i][slotEngine.wildSymbolIndex];
            if (wildSymbolOccurrencesPerColumn > 0)
            {
                for (int j = 0; j < symbolsOccurrences[i].Length; j++)
                {
                    // Wild and scatter counts are left as they are, so scatters never gain from
                    // wilds and the wild count can be subtracted back out later.
                    if (j != slotEngine.wildSymbolIndex && j != slotEngine.scatterSymbolIndex)
                        symbolsOccurrences[i][j] += wildSymbolOccurrencesPerColumn;
                }
            }
        }

        // Wild and scatter entries are skipped and keep zero runs, so CalculatePayout can skip
        // them too.
        for (int i = 0; i < winningSymbols.Length; i++)
        {
            if (i == slotEngine.wildSymbolIndex || i == slotEngine.scatterSymbolIndex)
            {
                continue;
            }

            // A run's multiplier is the product of the symbol's counts across consecutive reels.
            // Example: counts 2, 1, 3 from the left give 3 columns and 6 ways.
            winningSymbols[i].multiplierFromLeft = 1;
            //Column and multiplier calculations from left
            for (int j = 0; j < symbolsOccurrences.Length; j++)
            {
                if (symbolsOccurrences[j][i] > 0)
                {
                    winningSymbols[i].columnsFromLeft++;
                    winningSymbols[i].multiplierFromLeft *= symbolsOccurrences[j][i];

                    // The count equals the wild count only when the symbol itself is absent, so
                    // this reel matched through wilds alone; the flag is set if that happens on
                    // any reel in either scan.
                    if (symbolsOccurrences[j][i] - symbolsOccurrences[j][slotEngine.wildSymbolIndex] == 0)
                        winningSymbols[i].wilds = true;
                }
                else
                {
                    // The left scan stops at the first reel without the symbol, so only unbroken
                    // runs starting at reel 0 count.
                    break;
                }
            }

            // Mirrors the left scan from reel 4 inward. A symbol on all 5 reels gets 5 columns
            // both ways, which CalculatePayout pays only once.
            winningSymbols[i].multiplierFromRight = 1;
            //Column and multiplier calculations from right
            for (int j = symbolsOccurrences.Length - 1; j >= 0; j--)
            {
                if (symbolsOccurrences[j][i] > 0)
                {
                    winningSymbols[i].columnsFromRight++;
                    winningSymbols[i].multiplierFromRight *= symbolsOccurrences[j][i];

                    if (symbolsOccurrences[j][i] - symbolsOccurrences[j][slotEngine.wildSymbolIndex] == 0)
                        winningSymbols[i].wilds = true;
                }
                else
                {
                    break;
                }
            }
        }

        //Free spins calculation
        freeSpinsColumnsAmount = 1;
        // Only the middle reels 1, 2 and 3 count for scatters. Example: scatter counts 1, 2, 1
        // give 2, while any zero gives 0 and no free spins.
        for (int i = 1; i < 4; i++)
        {
            freeSpinsColumnsAmount *= symbolsOccurrences[i][slotEngine.scatterSymbolIndex];
        }

        // A scatter win locks spinning and flags the engine; both flags are cleared again below if
        // the session cap leaves nothing to grant.
        if (freeSpinsColumnsAmount > 0)
        {
            slotEngine.slotGotScatter = true;
            slotEngine.spinLocked = true;

            //Multiplier and overflow limitation for per session
            int freeSpinsAmountTempCalc = freeSpinsColumnsAmount * slotEngine.freeSpinsColumnsMultiplier;
            // The grant is capped so the session total never passes freeSpinsMaxAmountPerSession.
            // Example: 2 times a multiplier of 5 is 10; with 45 already granted and a cap of 50,
            // min(55, 50) is 50, so 5 spins are granted.
            int currentSessionAmountTemp = slotEngine.freeSpinsCurrentSessionAmountGranted + freeSpinsAmountTempCalc;
            int currentSessionAmountTempLimited = Mathf.Min(currentSessionAmountTemp, slotEngine.freeSpinsMaxAmountPerSession);
            int freeSpinsAmountGranted = currentSessionAmountTempLimited - slotEngine.freeSpinsCurrentSessionAmountGranted;

            // Once the cap has been reached, scatters still land but grant nothing, so the scatter
            // flag and spin lock are undone.
            if (freeSpinsAmountGranted == 0)
            {
                slotEngine.slotGotScatter = false;
                slotEngine.spinLocked = false;
            }

            // The session total and the latest grant are stored separately, and freeSpinsAmount
            // holds the spins still to play.
            slotEngine.freeSpinsCurrentSessionAmountGranted = currentSessionAmountTempLimited;
            slotEngine.freeSpinsAmountGranted = freeSpinsAmountGranted;
            slotEngine.freeSpinsAmount += slotEngine.freeSpinsAmountGranted;

            // The simulator only tallies the spins; in play, the start popup is filled outside
            // free-spin mode and the retrigger popup inside it.
            if (slotEngine.simulatorMode)
            {
                slotEngine.slotSimulator.persistentFreeSpins += slotEngine.freeSpinsAmountGranted;
            }
            else if (!slotEngine.freeSpinsModeActive)
            {
                SetupFreeSpinsStartPopupLabel();
            }
            else
            {
                SetupFreeSpinsRetriggerPopupLabel();
            }
        }
    }

    /// <summary>
    /// In tournaments the fixed tournamentTotalBet is used; otherwise the value at the current bet
    /// step.
    /// </summary>
    public override float GetTotalBet()
    {
        float returnVal = 0;

        if (slotEngine.isTournament)
        {
            returnVal = slotEngine.tournamentTotalBet;
        }
        else
        {
            // An out-of-range betStepsIndex is logged with the array length, and the lookup below
            // still uses the same index.
            if (slotEngine.betStepsIndex < 0 || slotEngine.betStepsIndex >= slotEngine.betSteps.Length)
            {
                Debug.LogError("GetTotalBet: betStepsIndex: " + slotEngine.betStepsIndex + "betSteps.Length: " + slotEngine.betSteps.Length);
            }
            returnVal = slotEngine.betSteps[slotEngine.betStepsIndex];
        }

        return returnVal;
    }

    /// <summary>
    /// Tournaments check tournament credits against the tournament bet; otherwise the user's wallet
    /// chips must cover the bet.
    /// </summary>
    public override bool IsBetAllowed(float betValue = -1)
    {
        if (slotEngine.isTournament)
        {
            bool condition = slotEngine.tournamentAvailableCredits >= slotEngine.tournamentTotalBet;
            return condition;
        }

        // A betValue of -1 stands for the current bet step's value.
        if (betValue == -1)
            betValue = slotEngine.betSteps[slotEngine.betStepsIndex];
        
        bool returnVal = IZSingleton<UserManager>.Instance.currentUser.wallet.chips - betValue >= 0;

        return returnVal;
    }

    /// <summary>
    /// Converts the runs from CheckLinesVictory into coins, with each direction paying
    /// payoutTable[columns] times bet times ways. It then sets the big and huge win flags and the
    /// free-spin coin tally. Outside the simulator it also stretches the auto-spin delays to fit
    /// the win sound and reports the result.
    /// </summary>
    public override void CalculatePayout()
    {
        long totalWin = 0;
        long totalBet;

        for (int i = 0; i < winningSymbols.Length; i++)
        {
            // Wild, scatter and placeholder symbols are never paid here; the scatter is rewarded
            // only through free spins.
            if (i == slotEngine.wildSymbolIndex || i == slotEngine.scatterSymbolIndex || i == slotEngine.placeholderSymbolIndex)
            {
                //Let the free spins calculation do it's own logic
                continue;
            }

            bool slotGotScatter = false;

            // The simulator supplies its own bet; otherwise the current total bet is rounded to
            // whole coins.
            if (slotEngine.simulatorMode)
                totalBet = slotEngine.slotSimulator.totalBet;
            else
                totalBet = (long)Mathf.RoundToInt(GetTotalBet());

            float multiplier = 0;
            // Run lengths with no payoutTable entry pay nothing and leave wonFromLeft false, which
            // keeps the symbol out of the animations.
            if (slotEngine.symbols[i].payoutTable.ContainsKey(winningSymbols[i].columnsFromLeft))
            {
                multiplier = slotEngine.symbols[i].payoutTable[winningSymbols[i].columnsFromLeft];
                // Symbol index 1 on all 5 reels, with no reel matched by wilds alone, pays
                // jackpotPaytableMultiplier in place of its table value and sets slotGotJackpot.
                if (i == 1)
                {
                    multiplier = slotEngine.symbols[i].payoutTable[winningSymbols[i].columnsFromLeft];
                    if (winningSymbols[i].columnsFromLeft == 5 && !winningSymbols[i].wilds)
                    {
                        multiplier = slotEngine.jackpotPaytableMultiplier;
                        slotEngine.slotGotJackpot = true;
                        slotGotScatter = true;
                    }    
                }

                winningSymbols[i].wonFromLeft = true;
            }
            else
            {
                multiplier = 0;
            }

            int symbolMultiplier = winningSymbols[i].multiplierFromLeft;

            // Outside free-spin mode, a jackpot's multiplier is replaced by a progressive one
            // chosen by the player's level on this machine.
            if (slotGotScatter && slotEngine.progressiveJackpotMultipliers != null && !slotEngine.freeSpinsModeActive)
            {
                var slotOpeningSettings = IZSingleton<SlotSelectionController>.Instance;
                SlotMachine slotMachine = slotOpeningSettings.slotSettings.SlotMachineForMachineType(slotEngine.slotMachineSettings.machineType);
                var user = IZSingleton<UserManager>.Instance.currentUser;
                int chosenSlotMachineLevel = user.gamesData[(int)slotEngine.slotMachineSettings.machineType].levelNumber;

                int theMultiplier = 0;
                // Row 0 holds level thresholds and row 1 the matching multipliers, scanned from
                // the last entry down. Example: thresholds 1, 10, 20 with multipliers 2, 3, 5 and
                // level 15 give 3. A level below every threshold leaves 0.
                for (int j = slotMachine.slotConfig.progressiveJackpotMultipliers[0].Length - 1; j >= 0; j--)
                {
                    if (chosenSlotMachineLevel >= slotMachine.slotConfig.progressiveJackpotMultipliers[0][j])
                    {
                        theMultiplier = slotMachine.slotConfig.progressiveJackpotMultipliers[1][j];
                        break;
                    }
                }

                multiplier = theMultiplier;
            }

            // Example: bet 100, table value 2.5 and 6 ways add 1500 coins.
            totalWin += (long)Mathf.Round(totalBet * multiplier * symbolMultiplier);

            //Check wins from right side
            if (slotEngine.symbols[i].payoutTable.ContainsKey(winningSymbols[i].columnsFromRight))
            {
                //Don't check for the jackpot twice
                if (i == 1 && slotEngine.slotGotJackpot)
                    continue;

                //If we have a full hand we don't want to append the win again
                if (winningSymbols[i].columnsFromRight == 5)
                    continue;

                // This line is reached only when the run is shorter than 5 and there was no
                // jackpot on symbol index 1. A full 5-reel run is already paid from the left, and
                // the jackpot check is skipped here.
                multiplier = slotEngine.symbols[i].payoutTable[winningSymbols[i].columnsFromRight];
                winningSymbols[i].wonFromRight = true;
            }
            else
            {
                multiplier = 0;
            }

            symbolMultiplier = winningSymbols[i].multiplierFromRight;

            totalWin += (long)Mathf.Round(totalBet * multiplier * symbolMultiplier);
        }

        slotEngine.totalWin = totalWin;

        // In tournaments the coin win is scaled by the room's conversionRate, and the big-win
        // check below divides that rate back out before comparing with the bet.
        if (slotEngine.isTournament)
        {
            slotEngine.totalWin = (long)Mathf.Round(slotEngine.totalWin * slotEngine.tournamentRoom.conversionRate);
        }

        // During free spins the win is added to freeSpinsCoins, and the big and huge win flags
        // keep their previous values.
        if ((slotEngine.simulatorMode && slotEngine.slotSimulator.freeSpinsModeOn) || (!slotEngine.simulatorMode && slotEngine.freeSpinsModeActive))
        {
            slotEngine.freeSpinsCoins += slotEngine.totalWin;
        }
        else if (slotEngine.isTournament)
        {
            // Big and huge wins are win-to-bet ratios. Example: 2000 coins on a 100 bet gives 20,
            // compared with bigWinWinMultiplier and hugeWinWinMultiplier.
            slotEngine.slotGotBigWin = slotEngine.totalWin / slotEngine.tournamentRoom.conversionRate / slotEngine.engineExtension.GetTotalBet() >= slotEngine.bigWinWinMultiplier;
            slotEngine.slotGotHugeWin = slotEngine.totalWin / slotEngine.tournamentRoom.conversionRate / slotEngine.engineExtension.GetTotalBet() >= slotEngine.hugeWinWinMultiplier;
        }
        else
        {
            slotEngine.slotGotBigWin = slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet() >= slotEngine.bigWinWinMultiplier;
            slotEngine.slotGotHugeWin = slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet() >= slotEngine.hugeWinWinMultiplier;
        }
        
        slotEngine.lastWin = slotEngine.totalWin;

        // The bet sent with the result is zero for free spins, since those spins cost nothing.
        float totalBetForMP = GetTotalBet();

        if (slotEngine.simulatorMode && slotEngine.slotSimulator.freeSpinsModeOn || !slotEngine.simulatorMode && slotEngine.freeSpinsModeActive)
            totalBetForMP = 0f;
        
        if (!slotEngine.simulatorMode)
        {
            //Recalculate autoSpinDelay on basis of win sound audioClip length
            AudioClip winSoundClip = slotEngine.audioEngine.GetWinSoundForCurrentState();
            float audioClipLength = winSoundClip != null ? winSoundClip.length : 0f;

            // Each delay is the larger of its configured value and the win sound's length, plus
            // winSoundAudioDelay. Example: 1.5 and 2.2 plus 0.3 give 2.5; with no clip, the length
            // is 0.
            slotEngine.autoSpinWinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinWinDelay, audioClipLength) + slotEngine.winSoundAudioDelay;
            slotEngine.autoSpinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinDelay, audioClipLength) + slotEngine.winSoundAudioDelay;
            slotEngine.freeSpinsEventDelayTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.freeSpinsEventDelayTime, audioClipLength) + slotEngine.winSoundAudioDelay;
            slotEngine.animationsEngine.bigWinDelayAnimationTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.bigWinDelayAnimationTime, audioClipLength) + slotEngine.winSoundAudioDelay;

            // In free-spin mode the result is reported only once the last free spin is used, and
            // it carries the accumulated freeSpinsCoins.
            if (slotEngine.freeSpinsModeActive)
            {
                //If no more free spins win message shows at the end of FreeSpinsSpinSequence
                //But if bonus round happened during free spins after free spins sequence get initiated win message doesn't show
                if (slotEngine.freeSpinsAmount == 0)
                    slotEngine.GetSpinResult(slotEngine.freeSpinsCoins, (int)totalBetForMP);
            }
            else
            {
                slotEngine.GetSpinResult(slotEngine.totalWin, Mathf.RoundToInt(totalBetForMP));
            }

            Debug.Log("Won " + slotEngine.totalWin + " coins");
        }
    }
#endregion

#region effects

    /// <summary>
    /// Starts the tile animations for a paying symbol along each direction that paid. Wild tiles
    /// also animate on any counted reel that holds a wild. It relies on symbolsOccurrences from the
    /// same evaluation.
    /// </summary>
    public void AnimateSymbolTiles(int symbolIndex, WinningSymbolsFirewolf symbol)
    {
        //Left to right
        if (symbol.wonFromLeft)
        {
            for (int i = 0; i < symbol.columnsFromLeft; i++)
            {
                // The tile loop starts at index 1, so tiles[0] on each reel is never animated or
                // bordered.
                for (int j = 1; j < slotEngine.reels[i].tiles.Count; j++)
                {
                    if (slotEngine.reels[i].tiles[j].symbolIndex == symbolIndex || (symbolsOccurrences[i][slotEngine.wildSymbolIndex] > 0 && slotEngine.reels[i].tiles[j].symbolIndex == slotEngine.wildSymbolIndex))
                    {
                        slotEngine.reels[i].tiles[j].GetComponent<TileNGUI>().StartAnimationManager(false);
                    }
                }
            }
        }
        
        //Right to left
        if (symbol.wonFromRight)
        {
            // Walks from reel 4 inward over columnsFromRight reels. Example: with 5 reels and 2
            // columns, reels 4 and 3 are covered.
            for (int i = 4; i >= slotEngine.reels.Length - symbol.columnsFromRight; i--)
            {
                for (int j = 1; j < slotEngine.reels[i].tiles.Count; j++)
                {
                    if (slotEngine.reels[i].tiles[j].symbolIndex == symbolIndex || (symbolsOccurrences[i][slotEngine.wildSymbolIndex] > 0 && slotEngine.reels[i].tiles[j].symbolIndex == slotEngine.wildSymbolIndex))
                    {
                        slotEngine.reels[i].tiles[j].GetComponent<TileNGUI>().StartAnimationManager(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swaps each scatter tile on the reel to its alternative frames before starting its animation
    /// with true, unlike the win animation, which passes false.
    /// </summary>
    public void AnimateScatterAnticipation(int reelIndex)
    {
        for (int i = 1; i < slotEngine.reels[reelIndex].tiles.Count; i++)
        {
            if (slotEngine.reels[reelIndex].tiles[i].symbolIndex == slotEngine.scatterSymbolIndex)
            {
                var tile = slotEngine.reels[reelIndex].tiles[i].GetComponent<TileNGUI>();
                
                SetAlternativeSpriteAnimation(tile, slotEngine.scatterSymbolIndex);

                slotEngine.reels[reelIndex].tiles[i].GetComponent<TileNGUI>().StartAnimationManager(true);
            }
        }
    }

    /// <summary>
    /// Only the animator frames change; SetStandardSpriteAnimation restores the idle sprite, main
    /// sprite and first animation set.
    /// </summary>
    public void SetAlternativeSpriteAnimation(TileNGUI tile, int symbolIndex)
    {
        tile.spritesheetAnimator.frames = slotEngine.symbols[symbolIndex].alternativeAnimationSprite;
    }

    public void SetStandardSpriteAnimation(TileNGUI tile, int symbolIndex)
    {
        tile.idleSprite = slotEngine.symbols[symbolIndex].idleSprite[0];
        tile.mainSprite.sprite2D = slotEngine.symbols[symbolIndex].idleSprite[0];
        tile.spritesheetAnimator.frames = slotEngine.symbols[symbolIndex].animationSprite[0];
    }

    /// <summary>
    /// Uses the same reel and tile selection as AnimateSymbolTiles, but tints and shows each tile's
    /// border instead of animating it.
    /// </summary>
    public void ShowTileBorder(int symbolIndex, WinningSymbolsFirewolf symbol)
    {
        //Left to right
        if (symbol.wonFromLeft)
        {
            for (int i = 0; i < symbol.columnsFromLeft; i++)
            {
                for (int j = 1; j < slotEngine.reels[i].tiles.Count; j++)
                {
                    if (slotEngine.reels[i].tiles[j].symbolIndex == symbolIndex || (symbolsOccurrences[i][slotEngine.wildSymbolIndex] > 0 && slotEngine.reels[i].tiles[j].symbolIndex == slotEngine.wildSymbolIndex))
                    {
                        var borderSprite = slotEngine.reels[i].tiles[j].GetComponent<TileNGUI>().borderSprite;
                        borderSprite.color = tileBorderColor;
                        borderSprite.gameObject.SetActive(true);
                    }
                }
            }
        }
        
        //Right to left
        if (symbol.wonFromRight)
        {
            for (int i = 4; i >= slotEngine.reels.Length - symbol.columnsFromRight; i--)
            {
                for (int j = 1; j < slotEngine.reels[i].tiles.Count; j++)
                {
                    if (slotEngine.reels[i].tiles[j].symbolIndex == symbolIndex || (symbolsOccurrences[i][slotEngine.wildSymbolIndex] > 0 && slotEngine.reels[i].tiles[j].symbolIndex == slotEngine.wildSymbolIndex))
                    {
                        var borderSprite = slotEngine.reels[i].tiles[j].GetComponent<TileNGUI>().borderSprite;
                        borderSprite.color = tileBorderColor;
                        borderSprite.gameObject.SetActive(true);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Switches the background and foreground sprite names between the free-spin and default sets;
    /// UpdateAtlas is called after each change so the new name takes effect.
    /// </summary>
    public override void ChangeSlotBackground(bool freeSpinsAssets)
    {
        if (freeSpinsAssets)
        {
            slotEngine.animationsEngine.slotBackgroundFirewolf.GetComponent<UISprite>().spriteName = "fsm_bg";
            slotEngine.animationsEngine.slotBackgroundFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();

            slotEngine.animationsEngine.slotForegroundFirewolf.GetComponent<UISprite>().spriteName = "fsm_fg";
            slotEngine.animationsEngine.slotForegroundFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();
        }
        else
        {
            slotEngine.animationsEngine.slotBackgroundFirewolf.GetComponent<UISprite>().spriteName = "default_bg";
            slotEngine.animationsEngine.slotBackgroundFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();

            slotEngine.animationsEngine.slotForegroundFirewolf.GetComponent<UISprite>().spriteName = "default_fg";
            slotEngine.animationsEngine.slotForegroundFirewolf.GetComponent<AtlasSpriteParser>().UpdateAtlas();
        }
    }

#endregion

    /// <summary>
    /// Shows the parts of the free-spin grant before the session cap: the scatter product, the
    /// multiplier, and the amount actually granted.
    /// </summary>
    public void SetupFreeSpinsStartPopupLabel()
    {
        slotEngine.UIEngine.freeSpinsStartAnimationColumnsMultiplierFirewolf.text = slotEngine.freeSpinsColumnsMultiplier.ToString();
        slotEngine.UIEngine.freeSpinsStartAnimationCombinationAmountFirewolf.text = freeSpinsColumnsAmount.ToString();
        slotEngine.UIEngine.freeSpinsStartAnimationTotalFreeSpinsAmountFirewolf.text = slotEngine.freeSpinsAmountGranted.ToString();
    }

    public void SetupFreeSpinsRetriggerPopupLabel()
    {
        slotEngine.UIEngine.freeSpinsRetriggerAnimationColumnsMultiplierFirewolf.text = slotEngine.freeSpinsColumnsMultiplier.ToString();
        slotEngine.UIEngine.freeSpinsRetriggerAnimationCombinationAmountFirewolf.text = freeSpinsColumnsAmount.ToString();
        slotEngine.UIEngine.freeSpinsRetriggerAnimationTotalFreeSpinsAmountFirewolf.text = slotEngine.freeSpinsAmountGranted.ToString();
    }

    /// <summary>
    /// The summary shows the spins played, from freeSpinsSequenceCounter, and the formatted
    /// free-spin coin total.
    /// </summary>
    public void SetupFreeSpinsSummaryPopupLabel()
    {
        slotEngine.UIEngine.freeSpinsSummaryAnimationTotalFreeSpinsFirewolf.text = slotEngine.freeSpinsSequenceCounter.ToString();
        slotEngine.UIEngine.freeSpinsSummaryAnimationTotalFreeSpinsCoinsFirewolf.text = StringUtils.FormatNumberToString(slotEngine.freeSpinsCoins);
    }

    /// <summary>
    /// Called as each reel stops, and reads scatter counts from the last CheckLinesVictory.
    /// Anticipation builds only while scatters land on reels 1, 2 and 3 in unbroken order.
    /// </summary>
    public override void PlayStopReelSound(int reelIndex)
    {
        if (ProfileSettingsManager.SoundsActive)
        {
            // During a forced stop only the last reel plays a random stop sound, and the scatter
            // anticipation is skipped.
            if (slotEngine.mustStopSpin && reelIndex == (slotEngine.reels.Length - 1))
            {
                slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
            }
            else if (!slotEngine.mustStopSpin)
            {
                if (symbolsOccurrences[reelIndex][slotEngine.scatterSymbolIndex] >= 1)
                {
                    switch (reelIndex)
                    {
                        // A scatter on reel 1 always starts anticipation, using the first marker
                        // sound.
                        case 1:
                            slotEngine.audioEngine.anticipationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfBonusMarkerSounds[0]);
                            AnimateScatterAnticipation(1);
                            break;
                        // Reel 2 continues anticipation only if reel 1 also had a scatter;
                        // otherwise running tile animations are stopped and a plain stop sound
                        // plays.
                        case 2:
                            if (symbolsOccurrences[1][slotEngine.scatterSymbolIndex] >= 1)
                            {
                                slotEngine.audioEngine.anticipationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfBonusMarkerSounds[1]);
                                AnimateScatterAnticipation(2);
                            }
                            else
                            {
                                slotEngine.animationsEngine.StopTilesAnimationProcess();
                                slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
                            }
                            break;
                        // Reel 3 needs scatters on both reels 1 and 2; reels 0 and 4 fall to the
                        // default plain stop sound.
                        case 3:
                            if (symbolsOccurrences[1][slotEngine.scatterSymbolIndex] >= 1 && symbolsOccurrences[2][slotEngine.scatterSymbolIndex] >= 1)
                            {
                                slotEngine.audioEngine.anticipationSoundsSource.PlayOneShot(slotEngine.audioEngine.audioFiles.firewolfBonusMarkerSounds[2]);
                                AnimateScatterAnticipation(3);
                            }
                            else
                            {
                                slotEngine.animationsEngine.StopTilesAnimationProcess();
                                slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
                            }
                            break;
                        default:
                            slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
                            break;
                    }
                }
                //There is no scatter symbol
                else
                {
                    slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
                }
            }
        }
    }

}
