/*
 * Evaluates a finished spin on the Fever7s machine and turns it into wins, free spins or bonus
 * games, reading and writing all state through the SlotEngineNGUI given to the constructor.
 * CheckLinesVictory reads the symbol under each selected payline from every reel's virtualReel and
 * scores the run from the left, with wilds and split symbols. It records each paying run in
 * winningLines, counts scatters and bonus symbols, and applies in-line bonus multipliers before
 * deciding on free spins or a bonus game. CalculatePayout then works on those winningLines: it
 * sums payouts scaled by the per-line bet, sets the big and huge win flags, applies the tournament
 * conversion, sets audio-based delays and reports the result through GetSpinResult. A wheel bonus
 * result is requested from the server, and the loadingSpinAndCollectResult flag blocks a second
 * request until the success or failure callback clears it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Overrides some functions of SlotEngineNGUI specifically for the Fever7s slot machine.
/// </summary>
public class SlotEngineExtensionFever7s : SlotEngineExtension {

    // used for the wheels mechanic
    private bool loadingSpinAndCollectResult = false;

    /// <summary>
    /// Every method reads and writes through slotEngine, so the engine stored here is the shared
    /// state for the whole extension.
    /// </summary>
    public SlotEngineExtensionFever7s (SlotEngineNGUI engine) : base() {

        slotEngine = engine;

    }

    /// <summary>
    /// Checks the victory by looking at the active lines, only called when it's a normal game (not FreeSpins nor BonusRounds).
    /// </summary>
    public override void CheckLinesVictory () {

        // Holds one raw symbol index per reel for the line being checked, and is overwritten for
        // each line.
        int[] symbolSequence = new int[slotEngine.reels.Length];
        int baseSymbolIndex;
        int symbolCounter = 0;
        
        // Let's check on each line for victory (those that are selected)
        slotEngine.highestPayingSymbol = 100;
        // highestPayingSymbol was just set to 100 so that any symbol index below 100 with a win
        // sound can replace it, because a lower index takes priority for the win sound. Only the
        // first selectedLinesAmount rows of linesRules are checked.
        for (int j = 0; j < slotEngine.selectedLinesAmount; j++) {

            // Each line starts from the best sound candidate found so far, so it only changes the
            // candidate when it reaches a lower index that has a win sound.
            slotEngine.newHighestPayingSymbol = slotEngine.highestPayingSymbol;

            for (int i = 0; i < symbolSequence.Length; i++) {

                int virtualReelSlotsAmount = slotEngine.reels[i].virtualReel.Length;
                int tilesCount = slotEngine.reels[i].tiles.Count - 1;
                int tileIndex = (slotEngine.linesRules[j][i] -1) - slotEngine.tileReelModifier;

                // linesRules rows are 1-based and shifted by tileReelModifier, and symbols are
                // read counting back from the end of virtualReel. Example: virtualReel length 20,
                // 4 tiles (tilesCount 3), row 1, modifier 0 gives tileIndex 0 and entry 17, and
                // row 3 gives entry 15.
                symbolSequence[i] = slotEngine.reels[i].virtualReel[(virtualReelSlotsAmount - tilesCount - tileIndex)];

            }

            // Simulator data
            int linePosition = 1;

            // Calculating regular pairing
            int wildCounter = 0;
            // wildCounter counts only the wilds at the start of the line, while wildCounterSingle
            // counts every matched wild; the second is used only when a split symbol is involved.
            int wildCounterSingle = 0;
            bool hasSplitSymbol = false;
            bool wildsInARow = false;

            // A Split symbol on the first reel counts as two of its splitSymbol, and that symbol
            // becomes the base the other reels must match.
            if (slotEngine.symbols[symbolSequence[0]].type == SymbolType.Split) {

                baseSymbolIndex = slotEngine.symbols[symbolSequence[0]].splitSymbol;
                symbolCounter = 2;
                hasSplitSymbol = true;

            } else {

                baseSymbolIndex = symbolSequence[0];
                symbolCounter = 1;

            }

            // A wild base starts the leading wild run; the base is later replaced by the first
            // non-wild symbol that matches.
            if (slotEngine.symbols[baseSymbolIndex].type == SymbolType.Wild) {

                wildCounter = 1;
                wildCounterSingle = 1;
                wildsInARow = true;

            } else {

                wildCounter = 0;

            }
            
            // The scan goes left to right and ends at the first reel that does not match or that
            // holds a scatter or bonus symbol.
            for (int i = 1; i < slotEngine.reels.Length; i++) {

                // Once a non-wild appears, wildsInARow stays false for the rest of this line, so
                // later wilds no longer add to wildCounter.
                if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Wild && wildsInARow) {

                    wildCounter++;

                } else {
                    
                    wildsInARow = false;

                    // This sets the split flag before the match test below, so it is set even when
                    // this reel then ends the line.
                    if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Split || slotEngine.CheckSplitSymbolPresence(symbolSequence[i])) {

                        if (slotEngine.CheckSplitSymbolPresence(baseSymbolIndex)) {
                            
                            hasSplitSymbol = true;
                            
                        }

                    }

                }

                // A reel matches when it shows the base symbol, when the base or the current
                // symbol is wild, or when it is a Split whose splitSymbol is the base.
                if (symbolSequence[i] == baseSymbolIndex || slotEngine.symbols[baseSymbolIndex].type == SymbolType.Wild || slotEngine.symbols[symbolSequence[i]].type == SymbolType.Wild || (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Split && slotEngine.symbols[symbolSequence[i]].splitSymbol == baseSymbolIndex)) {

                    // Scatter, ScatterSplit and Bonus symbols never extend a payline, whether as
                    // base or as the current symbol. The break keeps the counts reached so far.
                    if (slotEngine.symbols[baseSymbolIndex].type == SymbolType.Scatter || slotEngine.symbols[baseSymbolIndex].type == SymbolType.ScatterSplit || slotEngine.symbols[baseSymbolIndex].type == SymbolType.Bonus || slotEngine.symbols[symbolSequence[i]].type == SymbolType.Scatter || slotEngine.symbols[symbolSequence[i]].type == SymbolType.ScatterSplit || slotEngine.symbols[symbolSequence[i]].type == SymbolType.Bonus) {
                        
                        break;
                        
                    }

                    // Simulator data
                    linePosition++;

                    // A wild that follows a Split, or a symbol for which CheckSplitSymbolPresence
                    // is true, also marks the line as having a split.
                    if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Wild) {

                        wildCounterSingle++;

                        if (slotEngine.symbols[symbolSequence[i-1]].type == SymbolType.Split || slotEngine.CheckSplitSymbolPresence(symbolSequence[i-1])) {

                            hasSplitSymbol = true;

                        }

                    }
                    
                    // A Split counts as two when its splitSymbol is the base or the base is still
                    // wild; otherwise it adds one like a normal symbol.
                    if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Split) {

                        if (slotEngine.symbols[symbolSequence[i]].splitSymbol == baseSymbolIndex || slotEngine.symbols[baseSymbolIndex].type == SymbolType.Wild) {

                            symbolCounter += 2;

                        } else {

                            symbolCounter++;

                        }

                    } else {

                        symbolCounter++;

                    }

                    // We check if we need to use the winning sound of the wild card
                    if (i == 1) {

                        // The second reel also checks the base symbol for the win sound, because
                        // the first reel is never visited by this loop.
                        if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Split || slotEngine.CheckSplitSymbolPresence(symbolSequence[i])) {

                            hasSplitSymbol = true;

                        }

                        // winSounds is indexed by symbol index, so it needs an entry for every
                        // index that can reach this point.
                        if (baseSymbolIndex < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[baseSymbolIndex] != null) {

                            slotEngine.newHighestPayingSymbol = baseSymbolIndex;

                        }

                        if (symbolSequence[i] < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[symbolSequence[i]] != null) {

                            slotEngine.newHighestPayingSymbol = symbolSequence[i];

                        }

                    } else {

                        if (symbolSequence[i] < slotEngine.newHighestPayingSymbol && slotEngine.audioEngine.audioFiles.winSounds[symbolSequence[i]] != null) {

                            slotEngine.newHighestPayingSymbol = symbolSequence[i];

                        }

                    }

                    // While the base is still wild, the first non-wild match (its splitSymbol if
                    // it is a Split) becomes the base. Example: W W A A X sets the base to A on
                    // the third reel, and ends with symbolCounter 4 and wildCounter 2.
                    if (slotEngine.symbols[baseSymbolIndex].type == SymbolType.Wild) {
                        
                        if (slotEngine.symbols[symbolSequence[i]].type == SymbolType.Split) {

                            baseSymbolIndex = slotEngine.symbols[symbolSequence[i]].splitSymbol;
                            hasSplitSymbol = true;
                            
                        } else {
                            
                            baseSymbolIndex = symbolSequence[i];

                            if (slotEngine.CheckSplitSymbolPresence(symbolSequence[i])) {

                                hasSplitSymbol = true;

                            }

                        }

                    }
                    
                } else {
                    
                    // The first reel that does not match ends the line.
                    break;
                    
                }

            }


            // With a split on the line, each matched wild is counted a second time. Example:
            // Split(A) W A starts at 2, reaches 4 in the loop, and wildCounterSingle 1 brings it
            // to 5.
            if (hasSplitSymbol) {

                symbolCounter += wildCounterSingle;

            }

            // Lines based on the bonus or scatter symbol are not paid here; the counters below
            // handle them.
            if (baseSymbolIndex != slotEngine.bonusSymbolIndex && baseSymbolIndex != slotEngine.scatterSymbolIndex) {

                // Only an exact count with an entry in the base payout table can pay. Without it,
                // not even the wild payout is checked.
                if (slotEngine.symbols[baseSymbolIndex].payoutTable.ContainsKey(symbolCounter)) {
                    
                    // The sound candidate is promoted only for a line that can pay, and
                    // winningLines.Count is the index this line takes if it is added below.
                    if (slotEngine.newHighestPayingSymbol < slotEngine.highestPayingSymbol) {

                        slotEngine.highestPayingSymbol = slotEngine.newHighestPayingSymbol;
                        slotEngine.highestPayingSymbolWinningLine = slotEngine.winningLines.Count;

                    }

                    int payout = 0;
                    int payoutWild = 0;

                    // A wild or scatter base has a payout of 0 here, so a line of only wilds can
                    // pay only through payoutWild.
                    if (slotEngine.symbols[baseSymbolIndex].type != SymbolType.Wild && slotEngine.symbols[baseSymbolIndex].type != SymbolType.Scatter) {

                        payout = (int) slotEngine.symbols[baseSymbolIndex].payoutTable[symbolCounter];

                    }

                    // The check and the value both use the wild symbol's own table.
                    if (slotEngine.symbols[slotEngine.wildSymbolIndex].payoutTable.ContainsKey(wildCounter)) {

                        payoutWild = (int) slotEngine.symbols[slotEngine.wildSymbolIndex].payoutTable[wildCounter];

                    }
                    
                    // Stores each symbol's symbolIndex property rather than the raw array index;
                    // the in-line bonus scan below compares against these values.
                    int[] allSymbols = new int[symbolSequence.Length];
                    
                    for (int i = 0; i < allSymbols.Length; i++) {

                        allSymbols[i] = slotEngine.symbols[symbolSequence[i]].symbolIndex;

                    }
                    
                    // The larger payout decides which line is recorded. On a tie the wild line is
                    // recorded if payoutWild is above zero, and when both are zero nothing is
                    // added. Example: payout 20 and payoutWild 20 records the wild line.
                    if (payout > payoutWild) {
                        
                        slotEngine.winningLines.Add(new WinningLine(baseSymbolIndex, symbolCounter, j, linePosition, allSymbols));

                        if (!slotEngine.simulatorMode) {

                            Debug.Log("Victory on line " + j + " with " + symbolCounter);

                        }

                    } else if (payoutWild > 0) {
                        
                        slotEngine.winningLines.Add(new WinningLine(slotEngine.wildSymbolIndex, wildCounter, j, linePosition, allSymbols));

                        if (!slotEngine.simulatorMode) {

                            Debug.Log("Victory on line " + j + " with " + wildCounter);

                        }

                    }

                }

            }
            
            // The jackpot flag needs a base that stayed wild through the whole scan and a count of
            // 5. It is set whether or not a line was paid.
            if (slotEngine.symbols[baseSymbolIndex].type == SymbolType.Wild && symbolCounter == 5) {

                slotEngine.slotGotJackpot = true;

            }

        }
        
        // Here I obtain the scatter count
        slotEngine.singleScatterSoundModeCounter = new int[5];
        // Scatters and bonus symbols are counted over every visible tile on every reel, apart from
        // any payline.
        slotEngine.scatterCounter = 0;
        slotEngine.bonusCounter = 0;
        
        for (int i = 0; i < slotEngine.reels.Length; i++) {

            // Each reel's entry starts with the scatters on earlier reels and then adds its own,
            // so it holds a running total up to and including that reel.
            slotEngine.singleScatterSoundModeCounter[i] = slotEngine.scatterCounter;

            // Ignoriamo il primo simbolo che è in realtà l'ultimo del virtualReel
            for (int j = 1; j < slotEngine.reels[i].tiles.Count; j++) {

                // Tiles 1 to Count-1 read virtualReel entries counting down from the
                // second-to-last. Example: 4 tiles and length 20 read entries 18, 17 and 16.
                int symbolIndex = slotEngine.reels[i].virtualReel[slotEngine.reels[i].virtualReel.Length - 1 - j];

                if (slotEngine.symbols[symbolIndex].type == SymbolType.Scatter) {

                    slotEngine.scatterCounter++;
                    slotEngine.singleScatterSoundModeCounter[i]++;
                    
                } else if (slotEngine.symbols[symbolIndex].type == SymbolType.ScatterSplit) {

                    // A ScatterSplit counts as two scatters.
                    slotEngine.scatterCounter += 2;
                    slotEngine.singleScatterSoundModeCounter[i] += 2;

                } else if (slotEngine.symbols[symbolIndex].type == SymbolType.Bonus) {

                    slotEngine.bonusCounter++;
                    
                }

            }

        }
        
        // Sweeping the winning lines to search for bonus game winning lines
        for (int i = 0; i < slotEngine.winningLines.Count; i++) {
            WinningLine wl = slotEngine.winningLines[i];

            //Checking if all the symbols after the first one were wilds (first one included)
            if (wl.symbolIndex == slotEngine.wildSymbolIndex) {

                // Scans a wild line from the first reel. Wilds set the flag, each in-line bonus
                // symbol turns the line into a bonus line and adds one to its count if a wild came
                // before it, and any other symbol ends the scan.
                bool roatedWild = false;
                for (int j = 0; j < wl.actualLineSymbols.Length; j++) {

                    if (wl.actualLineSymbols[j] == slotEngine.wildSymbolIndex) roatedWild = true;
                    else if (wl.actualLineSymbols[j] == slotEngine.bonusGameInlineSymbolIndex) {

                        wl.symbolIndex = slotEngine.bonusGameInlineSymbolIndex;
                        if (roatedWild) wl.symbolCounter++;

                    } else if (wl.actualLineSymbols[j] != slotEngine.wildSymbolIndex && wl.actualLineSymbols[j] != slotEngine.bonusGameInlineSymbolIndex) break;

                }

            }


            //Bonus game in line, in case we need it
            if (wl.symbolIndex == slotEngine.bonusGameInlineSymbolIndex && slotEngine.slotMachineSettings.bonusGameType == BonusGameType.RoyalReelsBonusGame) {

                List<BonusValue> bonusData = null;
                // The first kingBonuses range whose bounds (both inclusive) contain the count
                // supplies the bonus values.
                foreach (KingBonus b in slotEngine.slotMachineSettings.bonusesData.kingBonuses) {

                    if (wl.symbolCounter >= b.fromSymbol && wl.symbolCounter <= b.toSymbol) {

                        bonusData = b.values;
                        break;

                    }

                }

                //The bonusData SHOULD always be found
                if (bonusData == null) {

                    Debug.LogError("no bonus for count " + wl.symbolCounter);

                } else {

                    slotEngine.slotGotInLineBonus = true;

                    //We record only the best winning line
                    if (slotEngine.inLineBonusGameWinningLine == -1 || slotEngine.winningLines[slotEngine.inLineBonusGameWinningLine].symbolCounter < wl.symbolCounter) slotEngine.inLineBonusGameWinningLine = i;

                    //Selecting the BonusData by assigning probabilities on a range of 0 - 100
                    BonusValue b = null;
                    // p is in 0..99. Each range includes its start and not its end, so the ranges
                    // do not overlap. Example: with probabilities 30 and 70, p = 30 picks the second
                    // bonus.
                    int p = UnityEngine.Random.Range(0, 100);
                    int rangeStart = 0;

                    // If the probabilities add up to less than 100, a high p matches no range and
                    // falls through to the random choice below.
                    foreach (BonusValue bonus in bonusData) {

                        //If we are inside the range we assign the value
                        if (p >= rangeStart && p < rangeStart + bonus.probability) {

                            b = bonus;
                            break;

                        } else rangeStart += bonus.probability;

                    }

                    //if something's off with the probabilities, we still need a BonusData
                    if (b == null) {

                        Debug.LogError("no probability matches!, chosing completely random");
                        // Random.Range with integer bounds excludes the maximum, so any index of
                        // bonusData can be picked with equal chance.
                        b = bonusData[UnityEngine.Random.Range(0, bonusData.Count)];
                        
                    }

                    Debug.Log("Selected bonus multipliers: " + b.multipliers + "bigwin: " + b.isBigWin);

                    //Finally adding the multipliers
                    if (slotEngine.royalReelsBonusGameMultipliers == null) slotEngine.royalReelsBonusGameMultipliers = (int[])b.multipliers.Clone();
                    else {
                        // The first selected bonus seeds royalReelsBonusGameMultipliers with a
                        // Clone, so the additions here never write into the configured arrays.
                        // Each later in-line bonus adds element by element.
                        for (int m = 0; m < slotEngine.royalReelsBonusGameMultipliers.Length; m++) {
                            
                            if (m < b.multipliers.Length) slotEngine.royalReelsBonusGameMultipliers[m] += b.multipliers[m];
                            else Debug.LogError("wrong cardinality for the selected bonus multipliers");
                        
                        }
                    
                    }

                    // Once any selected bonus is a big win, the flag stays set.
                    slotEngine.royalReelsBonusGameMultipliersBigWin = slotEngine.royalReelsBonusGameMultipliersBigWin || b.isBigWin;

                }

            }

        }

        // Free spins take priority over the bonus game. They trigger on the standard scatter
        // threshold, or in pairing mode on a positive table entry for the scatter count. Example:
        // freeSpinsPairingTable[3] = 10 grants 10 spins for three scatters.
        if ((!slotEngine.freeSpinsPairing && slotEngine.scatterCounter >= slotEngine.freeSpinsEventStandardTrigger) || (slotEngine.freeSpinsPairing && slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter] > 0)) {

            slotEngine.slotGotScatter = true;
            slotEngine.spinLocked = true;

            if (slotEngine.freeSpinsPairing && slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter] > 0) {

                slotEngine.freeSpinsAmountGranted = slotEngine.freeSpinsPairingTable[slotEngine.scatterCounter];

            } else {

                slotEngine.freeSpinsAmountGranted = slotEngine.freeSpinsEventStandardAmount;

            }
            
            // Granted spins are added to the remaining ones, so a retrigger during free spins
            // extends them.
            slotEngine.freeSpinsAmount += slotEngine.freeSpinsAmountGranted;

            if (slotEngine.simulatorMode) {

                slotEngine.slotSimulator.persistentFreeSpins += slotEngine.freeSpinsAmountGranted;

                // In simulator mode the multiplier resets to 1 and then takes the first configured
                // range containing the scatter count.
                slotEngine.freeSpinsWinMultiplier = 1;

                foreach (FreeSpinMultiplier m in slotEngine.slotMachineSettings.slotConfig.freeSpinsMultipliers) {

                    if (slotEngine.scatterCounter >= m.minNumberOfSymbols && slotEngine.scatterCounter <= m.maxNumberOfSymbols) {

                        slotEngine.freeSpinsWinMultiplier = m.multiplier;
                        Debug.Log("SETTING FSM MULTIPLIER TO: " + slotEngine.freeSpinsWinMultiplier);
                        break;
                        
                    }

                }

            }
            
        } else if (slotEngine.bonusCounter >= slotEngine.bonusGameEventStandardTrigger || ((slotEngine.bonusGameAllReelsSymbolIndex != -1) && (slotEngine.IsSymbolOnAllTheReels(slotEngine.bonusGameAllReelsSymbolIndex)))) {

            // The bonus triggers on enough bonus symbols, or on one symbol present on all reels;
            // bonusGameAllReelsSymbolIndex -1 turns the second check off.
            slotEngine.slotGotBonus = true;

            if (!slotEngine.simulatorMode) {

                if (slotEngine.slotMachineSettings.bonusGameType == BonusGameType.TripleWheelsBonusGame || slotEngine.slotMachineSettings.bonusGameType == BonusGameType.SingleWheelsBonusGame) {

                    slotEngine.slotGotBonusWheelGame = true;
                    // The wheel result is requested from the server only outside simulator mode.
                    GetWheelsSpinAndCollectResult();

                }

            }

        }

    }


    /// <summary>
    /// Gets the total bet.
    /// </summary>
    /// <returns>The total bet</returns>
    public override float GetTotalBet () {

        float result = 0;

        // Tournaments use a fixed total bet, otherwise the bet step is multiplied by the active
        // lines. Example: step 50 with 20 lines gives 1000.
        if (slotEngine.isTournament) {

            result = slotEngine.tournamentTotalBet;
            
        } else {

            if (slotEngine.betStepsIndex < 0 || slotEngine.betStepsIndex >= slotEngine.betSteps.Length) {
                
                // This only logs the index, and execution continues to the lookup below.
                Debug.LogError("GetTotalBet: betStepsIndex: "+slotEngine.betStepsIndex+"betSteps.Length: " + slotEngine.betSteps.Length);
                
            }
            
            result = slotEngine.betSteps[slotEngine.betStepsIndex] * slotEngine.selectedLinesAmount;
            
        }
        return result;
        
    }


    /// <summary>
    /// Determines whether the bet is allowed in base of the active lines.
    /// </summary>
    /// <returns><c>true</c> if the current bet is allowed; otherwise, <c>false</c>.</returns>
	public override bool IsBetAllowed(float betValue = -1) {
        
        if (slotEngine.isTournament) {

            return (slotEngine.tournamentAvailableCredits >= GetTotalBet());

        } else {

            // -1 means no value was given, so the current bet step is used. In tournaments
            // betValue is not used and the tournament credits are compared with GetTotalBet.
            if (betValue == -1) {

                betValue = slotEngine.betSteps[slotEngine.betStepsIndex];

            }

            float totalBet = betValue * slotEngine.selectedLinesAmount;

            // The bet is allowed when the wallet would not go negative. Example: 1000 chips and a
            // total bet of 1000 is allowed.
            return ((IZSingleton<UserManager>.Instance.currentUser.wallet.chips - totalBet) >= 0);
            
        }

    }


    /// <summary>
    /// Calculates the payout.
    /// </summary>
    public override void CalculatePayout () {

        slotEngine.winningLines.Sort();
        
        for (int i = 0; i < slotEngine.winningLines.Count; i++) {

            // I don't apply payout on scatter and bonus game symbols
            SymbolType st = slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].type;
            // Bonus, Scatter and RoyalReelsBonus lines add no coins.
            if (st != SymbolType.Bonus && st != SymbolType.Scatter && st != SymbolType.RoyalReelsBonus) {

                if (slotEngine.simulatorMode) {

                    // The simulator divides its total bet over all linesRules, not just the
                    // selected ones, and truncates. Example: 1000 over 25 lines is 40, times a
                    // payout of 5 adds 200.
                    slotEngine.totalWin += (int) (slotEngine.slotSimulator.totalBet / slotEngine.linesRules.Length) * (int) slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].payoutTable[slotEngine.winningLines[i].symbolCounter];

                } else {

                    // The per-line bet is rounded. Example: a 1000 total bet on 20 lines is 50,
                    // times a 10x payout adds 500.
                    slotEngine.totalWin += Mathf.RoundToInt(GetTotalBet() / slotEngine.selectedLinesAmount) * (int) slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].payoutTable[slotEngine.winningLines[i].symbolCounter];
                    Debug.Log("Sequence of " + slotEngine.winningLines[i].symbolCounter + " for the symbol " + slotEngine.winningLines[i].symbolIndex + " = " + slotEngine.symbols[slotEngine.winningLines[i].symbolIndex].payoutTable[slotEngine.winningLines[i].symbolCounter] + "x");

                }

            }

        }

        // The ratios use the win before the tournament conversion below. Example: a win of 15000
        // on a 1000 bet gives 15, which is big when bigWinWinMultiplier is 15 or less.
        slotEngine.slotGotBigWin = ((float) slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet()) >= slotEngine.bigWinWinMultiplier;
        slotEngine.slotGotHugeWin = ((float) slotEngine.totalWin / slotEngine.engineExtension.GetTotalBet()) >= slotEngine.hugeWinWinMultiplier;
        

        if (slotEngine.isTournament) {

            // The win is converted at the rate itself and then rounded. Example: 1.4 turns a win
            // of 10 into 14.
            slotEngine.totalWin = (long)Mathf.Round(slotEngine.totalWin * slotEngine.tournamentRoom.conversionRate);

        }


        if (slotEngine.freeSpinsModeActive) {

            // Free-spin winnings build up across spins and are reported once at the end.
            slotEngine.freeSpinsCoins = slotEngine.freeSpinsCoins + slotEngine.totalWin;

        }

        slotEngine.lastWin = slotEngine.totalWin;

        if (!slotEngine.simulatorMode) {

            AudioClip victoryClip = slotEngine.audioEngine.GetWinSoundForCurrentState();
            float winAudioLength = victoryClip != null ? victoryClip.length : 0;

            // Each delay is the larger of its configured value and the win clip length, plus
            // winSoundAudioDelay. Example: config 2, clip 3.5 and delay 0.5 give 4.
            slotEngine.autoSpinWinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinWinDelay, winAudioLength) + slotEngine.winSoundAudioDelay;
            slotEngine.autoSpinDelay = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.autoSpinDelay, winAudioLength) + slotEngine.winSoundAudioDelay;
            slotEngine.freeSpinsEventDelayTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.freeSpinsEventDelayTime, winAudioLength) + slotEngine.winSoundAudioDelay;
            slotEngine.animationsEngine.bigWinDelayAnimationTime = Mathf.Max(slotEngine.slotMachineSettings.slotConfig.bigWinDelayAnimationTime, winAudioLength) + slotEngine.winSoundAudioDelay;


            if (slotEngine.freeSpinsModeActive) {


                // Only after the last free spin is used are the coins multiplied and reported,
                // with a bet of 0.
                if (slotEngine.freeSpinsAmount == 0) {
                    
                    slotEngine.freeSpinsCoins *= slotEngine.freeSpinsWinMultiplier;

                    slotEngine.GetSpinResult(slotEngine.freeSpinsCoins, 0);

                }

            } else {

                // A normal spin reports the win together with the rounded total bet.
                slotEngine.GetSpinResult(slotEngine.totalWin, Mathf.RoundToInt(GetTotalBet()));

            }

            Debug.Log("Won " + slotEngine.totalWin + " coins");

        }

    }


    /// <summary>
    /// Changes the slot background in case of free spins or regular game mode.
    /// </summary>
    /// <param name="freeSpinsAssets">If set to <c>true</c> free spins assets, <c>false</c> regular assets.</param>
    public override void ChangeSlotBackground (bool freeSpinsAssets) {

        // The sprite name is set first, then UpdateAtlas is called to apply it.
        if (freeSpinsAssets) {
            
            slotEngine.animationsEngine.slotBackground.GetComponent<UISprite>().spriteName = "fsm_bg";
            slotEngine.animationsEngine.slotBackground.GetComponent<AtlasSpriteParser>().UpdateAtlas();
            
        } else {

            slotEngine.animationsEngine.slotBackground.GetComponent<UISprite>().spriteName = "default_bg";
            slotEngine.animationsEngine.slotBackground.GetComponent<AtlasSpriteParser>().UpdateAtlas();
            
        }

    }


    /// <summary>
    /// Play a stop reel sound.
    /// </summary>
    /// <param name="reelIndex">Reel index.</param>
    public override void PlayStopReelSound (int reelIndex) {

        // When sounds are off, nothing plays.
        if (!ProfileSettingsManager.SoundsActive) return;

        // The reel's scatter sound plays when the running scatter total up to this reel reaches
        // its threshold in singleScatterSoundModeTable.
        if (slotEngine.singleScatterSoundMode && slotEngine.audioEngine.audioFiles.singleScatterModeSounds[reelIndex] != null && slotEngine.singleScatterSoundModeCounter[reelIndex] >= slotEngine.singleScatterSoundModeTable[reelIndex]) {

            // When mustStopSpin is set and reelIndex differs from that reel's tile count minus
            // one, a random stop sound plays before the scatter sound.
            if (slotEngine.mustStopSpin && reelIndex != slotEngine.reels[reelIndex].tiles.Count - 1) {
                
                slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[UnityEngine.Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
                
            }
            
            slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.singleScatterModeSounds[reelIndex]);
            
        } else {
            
            slotEngine.audioEngine.spinStopSource.PlayOneShot(slotEngine.audioEngine.audioFiles.spinStopSounds[UnityEngine.Random.Range(0, slotEngine.audioEngine.audioFiles.spinStopSounds.Length)]);
            
        }

    }


    /// <summary>
    /// Gets the wheels spin and collect result.
    /// </summary>
    public void GetWheelsSpinAndCollectResult () {

        // The flag blocks a second request while one is pending, and both callbacks clear it.
        if (!loadingSpinAndCollectResult) {
            
            loadingSpinAndCollectResult = true;
            IZSingleton<Connection>.Instance.SlotWheelSpinAndCollect (
                GetWheelsSpinAndCollectResultSuccess, GetWheelsSpinAndCollectResultFailure,
                IZSingleton<UserManager>.Instance.currentUser.appToken,
                IZSingleton<UserManager>.Instance.currentUser.userId, 
                slotEngine.slotMachineSettings.bonusesData.bonusWheelsData.wheelID);
            
        } else {
            
            Debug.LogWarning("already loading SpinAndCollect");
            
        }
        
    }
    
    /// <summary>
    /// Get wheels spin and collect result success.
    /// </summary>
    /// <param name="www">WWW Triggered Event</param>
    private void GetWheelsSpinAndCollectResultSuccess(WWW www) {
        
        // The flag is cleared before parsing, so a new request can be made even if this response
        // carries an error status.
        loadingSpinAndCollectResult = false; //SpinAndCollect
        string response = System.Text.Encoding.UTF8.GetString(www.bytes);
        JSONObject jsonResponse = new JSONObject (response);
        string error = jsonResponse["Error"].str;
        // Status arrives as a JSON number and is cast to StatusEnum.
        StatusEnum status = (StatusEnum)(int)jsonResponse["Status"].n;
        
        if (status == StatusEnum.Success) {
            
            SlotWheelSpinAndCollectResult temp = new SlotWheelSpinAndCollectResult(response);
            Debug.Log("Loaded SpinAndCollectResult:" + temp);
            slotEngine.slotBonusWheelGameResults = temp.resultList;

            //Setting results
            if (!slotEngine.UIEngine.slotBonusWheels.resultIsSet) {

                slotEngine.UIEngine.slotBonusWheels.SetResults(temp.resultList);

            }
            
        } else {
            
            Debug.LogError("SpinAndCollect failed with status: " + status + " and error: " + error);
            // A failed status clears the results, so no results from an earlier request are kept.
            slotEngine.slotBonusWheelGameResults = null;
            
        }
        
    }
    
    /// <summary>
    /// Get wheels spin and collect result failure.
    /// </summary>
    /// <param name="www">WWW Triggered Event</param>
    /// <param name="parsedError">Parsed error received</param>
    private void GetWheelsSpinAndCollectResultFailure(WWW www, int parsedError) {
        
        Debug.LogError("GetProfileResponseFailure: " + www.error);
        // The flag is cleared so that a new wheel request can be sent.
        loadingSpinAndCollectResult = false;
        
    }

}
