/*
 * Evaluates a classic payline spin and settles its payout, working entirely on the shared state of
 * the SlotEngineNGUI given to the constructor. CheckLinesVictory reads each selected payline off
 * the reels' virtual strips and adds a WinningLine for each line that pays. It also counts scatter
 * and bonus symbols to raise free-spin or bonus flags, and draws Royal Reels inline bonus
 * multipliers. CalculatePayout then sorts those lines, prices them against the per-line share of
 * GetTotalBet, adds the inline bonus win, and sets the big-win flags and auto-spin delays.
 * IsBetAllowed checks a bet against tournament credits or the user's chips, and PlayStopReelSound
 * uses the per-reel scatter counts left by CheckLinesVictory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ShatterToolkit;

public class SlotEngineExtensionClassic : SlotEngineExtension
{
    public SlotEngineExtensionClassic(SlotEngineNGUI engine)
    {
        // Every method reads and writes through this engine reference.
        slotEngine = engine;
    }

    /// <summary>
    /// CalculatePayout reads the winning lines and flags this method leaves on the engine, so it
    /// must run first for a spin.
    /// </summary>
    public override void CheckLinesVictory()
    {
        int[] reelSymbols = new int[slotEngine.reels.Length];
        int originalSymbol;
        int symbolCounter = 0;
        // 100 serves as a ceiling: a line can only lower it to a smaller symbol index that has a
        // win sound, so the smallest such index across all paying lines ends up here, and 100
        // stays if none qualifies.
        slotEngine.highestPayingSymbol = 100;
        for (int lineIndex = 0; lineIndex < slotEngine.selectedLinesAmount; lineIndex++)
        {

            // Each line starts its candidate from the best value so far, so it only becomes the
            // new best if it beats earlier lines.
            slotEngine.newHighestPayingSymbol = slotEngine.highestPayingSymbol;

            for (int i = 0; i < reelSymbols.Length; i++)
            {
                int virtualReelLenght = slotEngine.reels[i].virtualReel.Length;
                int tilesCount = slotEngine.reels[i].tiles.Count - 1;
                // The line rule is one-based, so subtracting one gives the row, shifted by
                // tileReelModifier.
                int lineRule = (slotEngine.linesRules[lineIndex][i] - 1) - slotEngine.tileReelModifier;

                // Rows are read from the end of the virtual reel: with 30 entries, 4 tiles
                // (tilesCount 3), a rule of 2 and modifier 0, lineRule is 1 and the symbol comes
                // from index 30 - 3 - 1 = 26.
                reelSymbols[i] = slotEngine.reels[i].virtualReel[virtualReelLenght - tilesCount - lineRule];
                
        }

            // winLength counts matched reels, including the first one. symbolCounter is the count
            // looked up in the payout table, where splits can count twice. wildCounter counts only
            // the unbroken run of wilds from the first reel, and countedSequence counts every
            // matched wild.
            int winLength = 1;
            int wildCounter = 0;
            int countedSequence = 0;
            bool splitActivated = false;
            bool currentlyCountingWilds = false;
            // A split on the first reel stands for its splitSymbol and counts as two of it.
            if (slotEngine.symbols[reelSymbols[0]].type == SymbolType.Split)
            {
                originalSymbol = slotEngine.symbols[reelSymbols[0]].splitSymbol;
                symbolCounter = 2;
                splitActivated = true;

            }
            else
            {
                originalSymbol = reelSymbols[0];
                symbolCounter = 1;
            }

            // A leading wild starts the wild run that feeds the wild payout.
            if (slotEngine.symbols[originalSymbol].type == SymbolType.Wild)
            {
                wildCounter = 1;
                countedSequence = 1;
                currentlyCountingWilds = true;
            }
            else
            {
                wildCounter = 0;
            }

            for (int i = 1; i < slotEngine.reels.Length; i++)
            {
                // wildCounter grows only while every reel so far has shown a wild; the first
                // non-wild ends the run for the rest of the line.
                if ((slotEngine.symbols[reelSymbols[i]].type == SymbolType.Wild) && currentlyCountingWilds)
                {
                    wildCounter++;
                }
                else
                {
                    currentlyCountingWilds = false;

                    // A split-type symbol after the wild run turns on split doubling only when the
                    // counted symbol also passes CheckSplitSymbolPresence.
                    if (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Split || slotEngine.CheckSplitSymbolPresence(reelSymbols[i]))
                    {

                        if (slotEngine.CheckSplitSymbolPresence(originalSymbol))
                        {

                            splitActivated = true;
                        }

                    }
                }

                // A reel matches if it shows the counted symbol, a wild, or a split of the counted
                // symbol, or shows anything at all while the counted symbol is still a wild.
                if (reelSymbols[i] == originalSymbol || (slotEngine.symbols[originalSymbol].type == SymbolType.Wild) ||
                     (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Wild) ||
                    (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Split && slotEngine.symbols[reelSymbols[i]].splitSymbol == originalSymbol))
                {
                    //Stop checking if these special symbols are present
                    if ((slotEngine.symbols[originalSymbol].type == SymbolType.Scatter
                        || slotEngine.symbols[originalSymbol].type == SymbolType.ScatterSplit
                        || slotEngine.symbols[originalSymbol].type == SymbolType.Bonus
                        || slotEngine.symbols[reelSymbols[i]].type == SymbolType.Scatter
                        || slotEngine.symbols[reelSymbols[i]].type == SymbolType.ScatterSplit
                        || slotEngine.symbols[reelSymbols[i]].type == SymbolType.Bonus))
                        break;

                    // The break above comes before this increment, so a scatter or bonus neither
                    // extends the line nor adds to its count.
                    winLength++;

                    // A wild directly after a split-type symbol also turns on split doubling.
                    if (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Wild)
                    {
                        countedSequence++;

                        if ((slotEngine.symbols[reelSymbols[i - 1]].type == SymbolType.Split ||
                        slotEngine.CheckSplitSymbolPresence(reelSymbols[i - 1])))
                        {

                            splitActivated = true;
                        }
                    }

                    // A split counts as two when it splits the counted symbol or the counted
                    // symbol is still a wild; otherwise it counts as one.
                    if (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Split)
                    {
                        if (slotEngine.symbols[reelSymbols[i]].splitSymbol == originalSymbol
                            || slotEngine.symbols[originalSymbol].type == SymbolType.Wild)
                        {
                            symbolCounter += 2;
                        }
                        else
                            symbolCounter++;
                    }
                    else
                        symbolCounter++;

                    // On the second reel, both of the first two symbols compete for the win-sound
                    // symbol; later reels offer only their own symbol. A smaller index replaces
                    // the candidate, but only if that symbol has a win sound.
                    if (i == 1)
                    {
                        if ((slotEngine.symbols[reelSymbols[i]].type == SymbolType.Split || slotEngine.CheckSplitSymbolPresence(reelSymbols[i])))
                        {
                            splitActivated = true;
                        }

                        if (originalSymbol < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[originalSymbol] != null)
                        {
                            slotEngine.newHighestPayingSymbol = originalSymbol;
                        }

                        if (reelSymbols[i] < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[reelSymbols[i]] != null)
                        {
                            slotEngine.newHighestPayingSymbol = reelSymbols[i];
                        }

                    }
                    else
                    {
                        if (reelSymbols[i] < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[reelSymbols[i]] != null)
                        {
                            slotEngine.newHighestPayingSymbol = reelSymbols[i];

                        }
                    }

                    // While the counted symbol is a wild, the first non-wild match takes its
                    // place, or its splitSymbol if it is a split. So W, W, A counts as three A
                    // with wildCounter 2, and a wild followed by a wild keeps a wild as the
                    // counted symbol.
                    if (slotEngine.symbols[originalSymbol].type == SymbolType.Wild)
                    {
                        if (slotEngine.symbols[reelSymbols[i]].type == SymbolType.Split)
                        {
                            originalSymbol = slotEngine.symbols[reelSymbols[i]].splitSymbol;
                            splitActivated = true;
                        }
                        else
                        {
                            originalSymbol = reelSymbols[i];
                            if (slotEngine.CheckSplitSymbolPresence(reelSymbols[i]))
                            {

                                splitActivated = true;
                            }
                        }

                    }
                }
                else
                {
                    break;
                }

            }

            if (splitActivated)
            {
                // With doubling on, each counted wild adds once more. For example, split A, W, A
                // gives 2 + 1 + 1 = 4, and the wild adds 1 more for a total of 5.
                symbolCounter += countedSequence;
            }

            // The line pays only when the counted symbol is neither the bonus nor the scatter
            // symbol and its table has an entry for exactly this count.
            bool symbolPaysOnThisLine = originalSymbol != slotEngine.bonusSymbolIndex &&
                                        originalSymbol != slotEngine.scatterSymbolIndex &&
                                        slotEngine.symbols[originalSymbol].payoutTable.ContainsKey(symbolCounter);

            if (symbolPaysOnThisLine)
            {
                if (slotEngine.newHighestPayingSymbol < slotEngine.highestPayingSymbol)
                {
                    // winningLines.Count is the index the line will get when it is added below.
                    slotEngine.highestPayingSymbol = slotEngine.newHighestPayingSymbol;
                    slotEngine.highestPayingSymbolWinningLine = slotEngine.winningLines.Count; //Refers to line about to be added next
                }


                bool progressiveJackolt = false;
                // The counted symbol stays a wild only if every matched reel showed a wild, so
                // this means five wilds.
                if (slotEngine.symbols[originalSymbol].type == SymbolType.Wild && symbolCounter == 5)
                {
                    slotEngine.slotGotJackpot = true;
                    progressiveJackolt = true;
                }

                int regularSpinPayout = 0;
                int alternativePayout = 0;


                // Wild and scatter symbols get no regular payout; a wild line is priced only from
                // the wild table below.
                if (slotEngine.symbols[originalSymbol].type != SymbolType.Wild &&
                    slotEngine.symbols[originalSymbol].type != SymbolType.Scatter)
                {
                    regularSpinPayout = (int) slotEngine.symbols[originalSymbol].payoutTable[symbolCounter];
                }

                // The wild payout is looked up in and read from the wild symbol's own table.
                if (slotEngine.symbols[slotEngine.wildSymbolIndex].payoutTable.ContainsKey(wildCounter))
                {
                    // For the jackpot, a multiplier chosen by player level replaces the wild table
                    // value.
                    if (progressiveJackolt && slotEngine.progressiveJackpotMultipliers != null)
                    {

                        SlotSelectionController slotSelectionController = IZSingleton<SlotSelectionController>.Instance;
                        SlotMachine slotMachine =
                            slotSelectionController.slotSettings.SlotMachineForMachineType(slotEngine.slotMachineSettings.machineType);
                        User user = IZSingleton<UserManager>.Instance.currentUser;
                        int userLevel = user.gamesData[(int)slotEngine.slotMachineSettings.machineType].levelNumber;
                        int selectedMultiplier = 0;
                        // Row 0 of the config's progressiveJackpotMultipliers holds level
                        // thresholds and row 1 holds the matching multipliers. Scanning from the
                        // end picks the highest threshold the level reaches: with thresholds {1,
                        // 10, 20}, multipliers {5, 10, 20} and level 15, the result is 10. A level
                        // below every threshold leaves 0.
                        for (int i = slotMachine.slotConfig.progressiveJackpotMultipliers[0].Length-1; i >=0 ; i--)
                        {
                            if (userLevel >= slotMachine.slotConfig.progressiveJackpotMultipliers[0][i])
                            {
                                selectedMultiplier =
                                    slotMachine.slotConfig.progressiveJackpotMultipliers[1][i];
                                break;
                            }
                        }
                        alternativePayout = selectedMultiplier;
                    }
                    else
                    {
                        alternativePayout = (int) slotEngine.symbols[slotEngine.wildSymbolIndex].payoutTable[wildCounter];
                    }
                }


                // Each reel's symbolIndex is kept on the line for the inline bonus pass below.
                int[] symbolIndexes = new int[reelSymbols.Length];
                for (int i = 0; i < symbolIndexes.Length; i++)
                {
                    symbolIndexes[i] = slotEngine.symbols[reelSymbols[i]].symbolIndex;
                }

                // Only the larger of the two payouts becomes a winning line. On a tie above zero
                // the wild run is recorded, and when both are zero nothing is added.
                if (regularSpinPayout > alternativePayout)
                {
                    slotEngine.winningLines.Add(new WinningLine(originalSymbol, symbolCounter, lineIndex, winLength,
                        symbolIndexes));
                    if (!slotEngine.simulatorMode)
                        Debug.Log("Victory on line " + lineIndex + " with " + symbolCounter);
                }
                else if (alternativePayout > 0)
                {
                    slotEngine.winningLines.Add(new WinningLine(slotEngine.wildSymbolIndex, wildCounter, lineIndex,
                        winLength, symbolIndexes));
                    if (!slotEngine.simulatorMode)
                        Debug.Log("Victory on line " + lineIndex + " with " + wildCounter);
                }

            }
        }

        // Scatter and bonus counts are rebuilt from zero each spin; the per-reel array has five
        // slots.
        slotEngine.singleScatterSoundModeCounter = new int[5];
        slotEngine.scatterCounter = 0;
        slotEngine.bonusCounter = 0;
        for (int j = 0; j < slotEngine.reels.Length; j++)
        {
            // Each reel's entry starts from the total of the reels before it, so it becomes a
            // running count up to and including that reel. For example, scatters of 1, 0, 1 give
            // 1, 1, 2.
            slotEngine.singleScatterSoundModeCounter[j] = slotEngine.scatterCounter;
            // Rows 1 to tiles.Count - 1 are read, counted back from the end of the virtual reel; a
            // scatter split counts as two scatters.
            for (int i = 1; i < slotEngine.reels[j].tiles.Count; i++)
            {
                int symbol = slotEngine.reels[j].virtualReel[slotEngine.reels[j].virtualReel.Length - 1 - i];
                if (slotEngine.symbols[symbol].type == SymbolType.Scatter)
                {
                    slotEngine.scatterCounter++;
                    slotEngine.singleScatterSoundModeCounter[j]++;
                }
                else if (slotEngine.symbols[symbol].type == SymbolType.ScatterSplit)
                {
                    slotEngine.scatterCounter += 2;
                    slotEngine.singleScatterSoundModeCounter[j] += 2;
                }
                else if (slotEngine.symbols[symbol].type == SymbolType.Bonus)
                {
                    slotEngine.bonusCounter++;
                }
            }
        }

        // With pairing, the scatter count indexes freeSpinsPairingTable, and any positive entry
        // both triggers the free spins and sets their number. Without pairing, the standard
        // trigger and amount apply. Free spins take precedence over the bonus game when both
        // qualify.
        if ((!slotEngine.freeSpinsPairing && slotEngine.scatterCounter >= slotEngine.freeSpinsEventStandardTrigger) ||
            (slotEngine.freeSpinsPairing && slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter] > 0))
        {
            slotEngine.slotGotScatter = true;
            slotEngine.spinLocked = true;

            if (slotEngine.freeSpinsPairing && slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter] > 0)
            {
                slotEngine.freeSpinsAmountGranted = slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter];
            }
            else
            {
                slotEngine.freeSpinsAmountGranted = slotEngine.freeSpinsEventStandardAmount;
            }

            // Granted spins add to any free spins still left.
            slotEngine.freeSpinsAmount += slotEngine.freeSpinsAmountGranted;
            if (slotEngine.simulatorMode)
            {
                slotEngine.slotSimulator.persistentFreeSpins += slotEngine.freeSpinsAmountGranted;
            }

            //Setting free spins multiplier
            slotEngine.freeSpinsWinMultiplier = 1; //set to default. changed in case of scatter wins
            
            // The first multiplier range that contains the scatter count wins, and the multiplier
            // stays 1 if none does. CalculatePayout applies it on the last free spin.
            foreach (FreeSpinMultiplier freeSpinMultiplier in slotEngine.slotMachineSettings.slotConfig.freeSpinsMultipliers)
            {
             if(slotEngine.scatterCounter>=freeSpinMultiplier.minNumberOfSymbols && 
                slotEngine.scatterCounter <= freeSpinMultiplier.maxNumberOfSymbols)
             {
                   slotEngine.freeSpinsWinMultiplier = freeSpinMultiplier.multiplier;
                 Debug.Log("SETTING FSM MULTIPLIER TO: " + slotEngine.freeSpinsWinMultiplier);
                 break; //stop searching now
             }
            }
            
        }
        else if (slotEngine.bonusCounter >= slotEngine.bonusGameEventStandardTrigger ||
                 (slotEngine.bonusGameAllReelsSymbolIndex != -1 &&
                  slotEngine.IsSymbolOnAllTheReels(slotEngine.bonusGameAllReelsSymbolIndex)))
        {
            // A bonus game needs enough bonus symbols, or, when bonusGameAllReelsSymbolIndex is
            // not -1, that symbol on every reel.
            slotEngine.slotGotBonus = true;
        }

        // This second pass can turn wild lines into inline bonus lines; on Royal Reels machines
        // those lines then draw bonus multipliers.
        for (int i = 0; i < slotEngine.winningLines.Count; i++)
        {
            var winningLine = slotEngine.winningLines[i];
            if (winningLine.symbolIndex == slotEngine.wildSymbolIndex)
            {
                //check inline bonus on wild line
                bool wildStarted = false;
                // Walking from the first reel, each inline bonus symbol makes the line an inline
                // bonus line and adds one to its count if a wild came earlier; any other symbol
                // ends the walk. For example, W, W, K, K, A with count 2 becomes K with count 4.
                for (int j = 0; j < winningLine.actualLineSymbols.Length; j++)
                {
                    var symbolIndex = winningLine.actualLineSymbols[j];
                    if (symbolIndex == slotEngine.wildSymbolIndex)
                    {
                        wildStarted = true;
                    }
                    else if (symbolIndex == slotEngine.bonusGameInlineSymbolIndex)
                    {
                        //inline bonus found change the winning line symbol
                        winningLine.symbolIndex = slotEngine.bonusGameInlineSymbolIndex;
                        if (wildStarted)
                        {
                            winningLine.symbolCounter++;
                        }
                    }
                    else if (symbolIndex != slotEngine.wildSymbolIndex &&
                             symbolIndex != slotEngine.bonusGameInlineSymbolIndex)
                    {
                        break;
                    }
                }
            }

            if (winningLine.symbolIndex == slotEngine.bonusGameInlineSymbolIndex &&
                slotEngine.slotMachineSettings.bonusGameType == BonusGameType.RoyalReelsBonusGame)
            {
                List<BonusValue> bonuses = null;
                // The first kingBonuses range containing the line's count supplies the choices; a
                // count that no range covers is logged, and the line is skipped.
                foreach (KingBonus kingBonuse in slotEngine.slotMachineSettings.bonusesData.kingBonuses)
                {
                    if (winningLine.symbolCounter >= kingBonuse.fromSymbol && winningLine.symbolCounter <= kingBonuse.toSymbol)
                    {
						bonuses = kingBonuse.values;
						break;
					}
                }
                if (bonuses == null)
                {
                    Debug.LogError("no bonus for count " + winningLine.symbolCounter);
                    continue;
                }
                slotEngine.slotGotInLineBonus = true;
                // Among inline bonus lines, the one with the highest count is kept; on a tie the
                // earlier line stays.
                if (slotEngine.inLineBonusGameWinningLine == -1 || slotEngine.winningLines[slotEngine.inLineBonusGameWinningLine].symbolCounter < winningLine.symbolCounter)
                {
                    slotEngine.inLineBonusGameWinningLine = i;
                }
                
                //for now is true ramdom
                BonusValue selectedBonus = null;
                // rand is 0 to 99; each bonus covers p up to, not including, p + probability, so
                // with probabilities 30 and 70 the value 30 matches the second one.
                int rand = UnityEngine.Random.Range(0, 100);
                int p = 0;
                foreach (BonusValue bonusValue in bonuses)
                {
                    if (rand >= p && rand < p + bonusValue.probability)
                    {
                        selectedBonus = bonusValue;
                        break;
                    }
                    p += bonusValue.probability;
                }
                // This is reached when the probabilities sum to less than 100 and rand falls past
                // them; a uniform pick is made instead.
                if (selectedBonus == null)
                {
                    Debug.LogError("no probability matches!, chosing completely random");
                    selectedBonus = bonuses[UnityEngine.Random.Range(0, bonuses.Count)];
                }
                Debug.Log("Selected bonus multipliers: " + selectedBonus.multipliers + "bigwin: " + selectedBonus.isBigWin);
                // The game's multipliers start as a copy of the first selected bonus's, so adding
                // later bonuses leaves the machine's bonus data as they are.
                if (slotEngine.royalReelsBonusGameMultipliers == null)
                {
                    slotEngine.royalReelsBonusGameMultipliers = (int[])selectedBonus.multipliers.Clone();
                }
                else
                {
                    // Later bonuses add element by element. Slots beyond the selected bonus's
                    // array are logged and left unchanged, and any extra entries in the selected
                    // bonus are ignored.
                    for (int j = 0; j < slotEngine.royalReelsBonusGameMultipliers.Length; j++)
                    {
                        if (j < selectedBonus.multipliers.Length)
                        {
                            slotEngine.royalReelsBonusGameMultipliers[j] += selectedBonus.multipliers[j];
                        }
                        else
                        {
                            Debug.LogError("wrong cardinality for the selected bonus multipliers");
						}
					}
				}
                // Once any selected bonus is a big win, the flag stays on.
                slotEngine.royalReelsBonusGameMultipliersBigWin = slotEngine.royalReelsBonusGameMultipliersBigWin || selectedBonus.isBigWin;
			}
        }
    }

    /// <summary>
    /// Tournaments use a fixed total. Otherwise the total is the current bet step times the
    /// selected lines, so a step of 50 with 20 lines gives 1000. An out-of-range index is logged
    /// before the lookup.
    /// </summary>
    public override float GetTotalBet()
    {
        float totalBet = 0f;

        if (slotEngine.isTournament)
        {
            totalBet = slotEngine.tournamentTotalBet;
        }
        else
        {
            if (slotEngine.betStepsIndex<0||slotEngine.betStepsIndex>=slotEngine.betSteps.Length)
            {
                Debug.LogError("GetTotalBet: betStepsIndex: "+ slotEngine.betStepsIndex +"betSteps.Length: "+slotEngine.betSteps.Length);
            }
            totalBet = (float)slotEngine.betSteps[slotEngine.betStepsIndex] * slotEngine.selectedLinesAmount;
        }

        return totalBet;
    }

    /// <summary>
    /// A betValue of -1 means the current bet step. In tournaments betValue is ignored, and the
    /// current total bet is compared with the tournament credits.
    /// </summary>
    public override bool IsBetAllowed(float betValue = -1)
    {
        if (slotEngine.isTournament)
        {
            bool returnValue = (slotEngine.tournamentAvailableCredits >= GetTotalBet());
            return returnValue;
        }
        else
        {
            if (betValue == -1){
                betValue = slotEngine.betSteps[slotEngine.betStepsIndex];
            }
            float bet = betValue * slotEngine.selectedLinesAmount;

            // Spending the whole balance is allowed: 1000 chips against 50 times 20 lines leaves
            // 0.
            bool returnValue = (IZSingleton<UserManager>.Instance.currentUser.wallet.chips - bet) >= 0;

            return returnValue;
        }
    }

    /// <summary>
    /// Adds each priced line to totalWin, which is not reset here, then sets the win flags,
    /// free-spin coins, delays, and the GetSpinResult call.
    /// </summary>
    public override void CalculatePayout()
    {
        //Calculate payout
        slotEngine.winningLines.Sort();
        // Bonus, scatter and Royal Reels bonus lines pay nothing here; the inline bonus is priced
        // separately below.
        for (int i = 0; i < slotEngine.winningLines.Count; i++)
        {
            SymbolType winningLineSymbolType =
                slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].type;
            if (winningLineSymbolType != SymbolType.Bonus && 
                winningLineSymbolType != SymbolType.Scatter && 
                winningLineSymbolType != SymbolType.RoyalReelsBonus)
            {
                // The simulator divides its own total bet by the count of all line rules and
                // truncates the result. Live play divides the current total bet by the selected
                // lines and rounds, so 1000 over 20 lines is 50 per line, and a 10x entry adds
                // 500.
                if (slotEngine.simulatorMode)
                {
                    slotEngine.totalWin += (int)(slotEngine.slotSimulator.totalBet / slotEngine.linesRules.Length) *
                                           (int)slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].
                                               payoutTable[slotEngine.winningLines[i].symbolCounter];
					
                }
                else
                {
                    slotEngine.totalWin +=
                        Mathf.RoundToInt(GetTotalBet() / slotEngine.selectedLinesAmount) *
                        (int)slotEngine.symbols[slotEngine.winningLines[i].symbolIndex]
                            .payoutTable[slotEngine.winningLines[i].symbolCounter];
                    Debug.Log("Sequence of " + slotEngine.winningLines[i].symbolCounter + " for the symbol " +
                              slotEngine.winningLines[i].symbolIndex + " = " +
                              slotEngine.symbols[slotEngine.winningLines[i].symbolIndex]
                                  .payoutTable[
                                      slotEngine.winningLines[i].symbolCounter
                                  ] + "x");
                }
            }
        }
        
		if (slotEngine.slotGotInLineBonus)
        {
            // The Royal Reels inline bonus adds one amount for the whole spin.
            slotEngine.totalWin += slotEngine.CalculateRoyalReelsBonusGameWin();
        }

        // Big and huge wins compare the win with the total bet before any tournament conversion;
        // 5000 on a 1000 bet is a ratio of 5.
        slotEngine.slotGotBigWin = (slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet()) >=
                              slotEngine.bigWinWinMultiplier;
        slotEngine.slotGotHugeWin = (slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet()) >=
                               slotEngine.hugeWinWinMultiplier;

        if (slotEngine.isTournament)
        {
            // The win is converted at the rate itself and then rounded, so a rate of 1.4 turns 10
            // into 14.
            slotEngine.totalWin = (long)Mathf.Round(slotEngine.totalWin * slotEngine.tournamentRoom.conversionRate);
        }

        if (slotEngine.freeSpinsModeActive)
        {
            // During free spins, the converted win accumulates in freeSpinsCoins.
            slotEngine.freeSpinsCoins += slotEngine.totalWin;
        }

        slotEngine.lastWin = slotEngine.totalWin;

        if (!slotEngine.simulatorMode)
        {
            var currentWinSound = slotEngine.audioEngine.GetWinSoundForCurrentState();
            var currentWinSoundDuration = currentWinSound != null ? currentWinSound.length : 0f;
            
            // Each delay is the longer of its configured value and the current win sound, plus
            // winSoundAudioDelay: a 1.5 s setting, a 2.2 s sound and 0.3 s extra give 2.5 s.
            slotEngine.autoSpinWinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinWinDelay,currentWinSoundDuration) + slotEngine.winSoundAudioDelay;
            slotEngine.autoSpinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinDelay,currentWinSoundDuration) + slotEngine.winSoundAudioDelay;
            slotEngine.freeSpinsEventDelayTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.freeSpinsEventDelayTime,currentWinSoundDuration) + slotEngine.winSoundAudioDelay;
            slotEngine.animationsEngine.bigWinDelayAnimationTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.bigWinDelayAnimationTime,currentWinSoundDuration) + slotEngine.winSoundAudioDelay;
            
			if (slotEngine.freeSpinsModeActive)
            {          
                // A freeSpinsAmount of zero marks the last free spin. Only then are the
                // accumulated coins multiplied by the multiplier set in CheckLinesVictory and
                // passed on with a bet of 0; earlier free spins call nothing.
                if (slotEngine.freeSpinsAmount == 0)
                {
                    //last free spin
                    //apply multiplier
                    slotEngine.freeSpinsCoins *= slotEngine.freeSpinsWinMultiplier;

						slotEngine.GetSpinResult(slotEngine.freeSpinsCoins, 0);
                }
            }
            else
            {
                // Outside free spins, the spin's win and its rounded total bet are passed on.
                slotEngine.GetSpinResult(slotEngine.totalWin,Mathf.RoundToInt(GetTotalBet()));
            }
            Debug.Log("Won " + slotEngine.totalWin + " coins");
        }
    }

	/// <summary>
	/// Switches the background sprite between its free-spins and default names, calling UpdateAtlas
	/// after each change.
	/// </summary>
	public override void ChangeSlotBackground(bool freeSpinsAssets)
	{
		if (freeSpinsAssets)
		{
			slotEngine.animationsEngine.slotBackground.GetComponent<UISprite>().spriteName = "fsm_bg";
			slotEngine.animationsEngine.slotBackground.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		}
		else
		{
			slotEngine.animationsEngine.slotBackground.GetComponent<UISprite>().spriteName = "default_bg";
			slotEngine.animationsEngine.slotBackground.GetComponent<AtlasSpriteParser>().UpdateAtlas();
		}
	}

    public override void PlayStopReelSound(int reelIndex)
    {
        // Returns with no sound when sounds are off.
        if (!ProfileSettingsManager.SoundsActive)
        {
            return;
        }
        // The scatter sound plays when this reel has one and the running scatter count up to this
        // reel reaches that reel's threshold in singleScatterSoundModeTable.
        if (slotEngine.singleScatterSoundMode && slotEngine.audioEngine.audioFiles.singleScatterModeSounds[reelIndex] != null &&
            slotEngine.singleScatterSoundModeCounter[reelIndex] >= slotEngine.singleScatterSoundModeTable[reelIndex])
        {
            // A plain stop sound also plays first when mustStopSpin is set and reelIndex differs
            // from that reel's tile count minus one.
            if (slotEngine.mustStopSpin && reelIndex != (slotEngine.reels[reelIndex].tiles.Count - 1))
            {
                slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[UnityEngine.Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
            }

            slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.singleScatterModeSounds[reelIndex]);
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so the pick always falls
            // inside the array.
            slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[UnityEngine.Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
        }
    }
}
