/*
 * Builds a slot machine's full description from one server JSON object. initWithJSONObject first
 * reads the plain fields, the user's progress and the optional bonus data. It then decrypts the
 * EncryptedConfig string, parses the result as JSON and fills a SlotConfig from it, plus a few
 * unencrypted fields of the same object. The bonus data decides the machine's bonus game type, and
 * that type selects which default symbol's index becomes bonusGameSymbolIndex. The helper methods
 * turn each symbol entry, and its animation and sound strings, into SymbolNGUI values and enums.
 */
using System;
using System.Collections.Generic;

public class SlotMachine
{
	/// <summary>
	/// Stays -1 unless a default symbol matching the bonus game type is found; the single-wheel
	/// type never sets it.
	/// </summary>
	public int bonusGameSymbolIndex = -1;
	public bool canBeUnlocked;
	public int goldPrice;
	public int gameXP;
	public bool isLocked;
	public MachineType machineType;
	public string slotName;
	public int order;
	public SlotConfig slotConfig;
	public string slotID;
	public BonusesData bonusesData;
		
	public string slotTheme;
	public BonusGameType bonusGameType;
		
	public UserInGameProgressData userInGameProgress;
		
	/// <summary>
	/// The object must contain every key that is read below without a presence check. slotConfig is
	/// assigned only at the very end, so if parsing throws partway, the earlier fields may already
	/// have changed while slotConfig keeps its previous value.
	/// </summary>
	public void initWithJSONObject (JSONObject slotSetting) 
	{
		canBeUnlocked = slotSetting["CanBeUnlocked"].b;
		goldPrice = Utilities.SafeIntExtraction(slotSetting, "GoldPrice");
		isLocked = slotSetting["IsLockedForUser"].b;
		// The JSON number is cast to int first and then to the enum, so a fractional value is
		// truncated.
		machineType = (MachineType) (int) slotSetting["MachineType"].n;
		slotName = slotSetting["Name"].str;
		order = Utilities.SafeIntExtraction(slotSetting, "Order");
		slotID = slotSetting["Id"].originalNumber;

		JSONObject userInGameProgressOBJ = slotSetting ["UserInGameProgressData"];
		userInGameProgress = new UserInGameProgressData(userInGameProgressOBJ);

		JSONObject bonusesDataJSON = slotSetting ["BonusesData"];
		// Without BonusesData, bonusesData keeps its current value (null on a fresh object), and
		// no bonus game type is derived from it below.
		if (bonusesDataJSON != null) {
			bonusesData = new BonusesData ();
			bonusesData.bonusGameSubType = Utilities.SafeIntExtraction(bonusesDataJSON, "BonusGameSubType");
			bonusesData.bonusGameType = Utilities.SafeIntExtraction(bonusesDataJSON, "BonusGameType");
			bonusesData.kingBonuses = new List<KingBonus>();
			JSONObject kingBonusDataJSON = bonusesDataJSON ["KingBonusData"];
			// King bonuses are added only when both KingBonusData and its Bonuses list exist;
			// otherwise the list stays empty.
			if (kingBonusDataJSON != null && kingBonusDataJSON["Bonuses"] != null) {
				foreach (JSONObject bonusJSON in kingBonusDataJSON["Bonuses"].list) {
					bonusesData.kingBonuses.Add (new KingBonus (bonusJSON));
				}
			}
			JSONObject bonusWheelsDataJSON = bonusesDataJSON ["BonusWheelsData"];
			// Wheel data is created only when the object has a Data field, and one
			// SlotWheelItemList is built per entry of Data.
			if (bonusWheelsDataJSON != null && bonusWheelsDataJSON.HasField ("Data")) {
				bonusesData.bonusWheelsData = new BonusWheelsData ();
				bonusesData.bonusWheelsData.wheelID = bonusWheelsDataJSON ["ID"].originalNumber;
				bonusesData.bonusWheelsData.wheelItemsLists = new List<SlotWheelItemList> ();
				List<JSONObject> dataListJSON = bonusWheelsDataJSON ["Data"].list;
				foreach (JSONObject itemsListJSON in dataListJSON) {
					SlotWheelItemList list = new SlotWheelItemList();
					list.wheelItemsType = (WheelSubType) (int)itemsListJSON ["WheelItemsType"].n;
					list.wheelItems = new List<SlotWheelItem> ();
					List<JSONObject> itemsJSONList = itemsListJSON["WheelItems"].list;
					foreach(JSONObject itemJSON in itemsJSONList){
						list.wheelItems.Add(new SlotWheelItem(itemJSON));
					}
					// Items are sorted ascending by order, so orders 3, 1, 2 end up as 1, 2, 3.
					// Equal orders compare as 0, and List.Sort does not fix their relative order.
					list.wheelItems.Sort(delegate (SlotWheelItem i1, SlotWheelItem i2) {
						if (i1.order < i2.order)
							return -1;
						else if (i1.order > i2.order)
							return 1;
						return 0;
					});
					bonusesData.bonusWheelsData.wheelItemsLists.Add(list);
				}
				UnityEngine.Debug.LogWarning("bonusWheelsData for slot: "+slotName+"  - wheelItemsLists"+bonusesData.bonusWheelsData.wheelItemsLists.Count);
			}
		}

		string encryptedConfig = slotSetting["EncryptedConfig"].str;
		string decryptedConfigString = StringUtils.DecryptString (encryptedConfig);
		// The first four characters of the decrypted text are replaced by an opening brace, a
		// quote and sp before parsing. For example, text of length 10 keeps its last 6 characters
		// after that prefix. Text shorter than four characters makes Substring throw.
		decryptedConfigString = "{\"sp" + decryptedConfigString.Substring (4, decryptedConfigString.Length - 4);

		// decryptedConfig supplies most SlotConfig fields below, while FreeSpinsMultipliers and
		// LevelBetSteps come from the unencrypted slotSetting.
		JSONObject decryptedConfig = new JSONObject(decryptedConfigString, -2, false, false);

		SlotConfig sConfig = new SlotConfig ();
		sConfig.freeSpinsMultipliers = new List<FreeSpinMultiplier> ();
		// Each entry becomes a FreeSpinMultiplier from its From, To and Multiplier values; without
		// the key, the list stays empty rather than null.
		if (slotSetting["FreeSpinsMultipliers"] != null) {
			List<JSONObject> freeSpinsMultipliersList = slotSetting ["FreeSpinsMultipliers"].list;
			foreach (JSONObject freeSpinsMultiplier in freeSpinsMultipliersList) {
				sConfig.freeSpinsMultipliers.Add (new FreeSpinMultiplier(Utilities.SafeIntExtraction(freeSpinsMultiplier, "From"),
				                                          Utilities.SafeIntExtraction(freeSpinsMultiplier, "To"),
				                                          Utilities.SafeIntExtraction(freeSpinsMultiplier, "Multiplier")));
			}
		}

		// These keys are optional: when absent, progressiveJackpotMultipliers and
		// progressiveJackpotBaseValue keep their SlotConfig defaults.
		if (decryptedConfig.HasField ("progressiveJackpotMultipliers")) {
			JSONObject progressiveJackpotMultipliersJSON = decryptedConfig ["progressiveJackpotMultipliers"];
			sConfig.progressiveJackpotMultipliers = Utilities.twoDimensionalIntArrayFromJSONObjectList (progressiveJackpotMultipliersJSON.list);
		}

		if (decryptedConfig.HasField ("progressiveJackpotBaseValue")) {
			sConfig.progressiveJackpotBaseValue = Utilities.SafeIntExtraction (decryptedConfig, "progressiveJackpotBaseValue");
		}

		// engineMode and engineLayout fall back to 0 when absent; the layoutType key feeds
		// engineLayout.
		if (decryptedConfig.HasField ("engineMode")) {
			sConfig.engineMode = Utilities.SafeIntExtraction (decryptedConfig, "engineMode");
		} else {
			sConfig.engineMode = 0;
		}
		if (decryptedConfig.HasField ("layoutType")) {
			sConfig.engineLayout = Utilities.SafeIntExtraction (decryptedConfig, "layoutType");
		} else {
			sConfig.engineLayout = 0;
		}
		// From here on, the timing values are read with no presence check, unlike the optional
		// keys above, so the decrypted config has to provide them.
		sConfig.spinProcessDuration = decryptedConfig ["spinProcessDuration"].f;
		sConfig.spinProcessSingleReelDelay = decryptedConfig ["spinProcessSingleReelDelay"].f;
		sConfig.spinSymbolsAmount = Utilities.SafeIntExtraction (decryptedConfig, "spinSymbolsAmount");
		sConfig.winAnimationAllLinesTime = decryptedConfig ["winAnimationAllLinesTime"].f;
		sConfig.winAnimationScatterBonusTime = decryptedConfig ["winAnimationScatterBonusTime"].f;
		sConfig.winAnimationSingleLineTime = decryptedConfig ["winAnimationSingleLineTime"].f;

		JSONObject lookUpTableDefaultJSON = decryptedConfig["lookUpTableSymbolsDefault"];
		// Each look-up table is a list of lists turned into a two-dimensional int array, one table
		// for normal play and one for free spins.
		sConfig.lookUpTableSymbolsDefault = Utilities.twoDimensionalIntArrayFromJSONObjectList (lookUpTableDefaultJSON.list);

		JSONObject lookUpTableFreeSpinsJSON = decryptedConfig["lookUpTableSymbolsFreeSpinsMode"];
		sConfig.lookUpTableSymbolsFreeSpinsMode = Utilities.twoDimensionalIntArrayFromJSONObjectList (lookUpTableFreeSpinsJSON.list);

		// Symbols are parsed once per mode; the two arrays are independent and may differ in
		// length.
		sConfig.symbolsDataDefault = symbolsArrayFromJSONObjectList (decryptedConfig["symbolsDataDefault"].list,false);
		sConfig.symbolsDataFreeSpinsMode = symbolsArrayFromJSONObjectList (decryptedConfig["symbolsDataFreeSpinsMode"].list,true);

		sConfig.freeSpinsColumnsMultiplier = Utilities.SafeIntExtraction (decryptedConfig, "freeSpinsColumnsMultiplier");
		sConfig.autoSpinWinDelay = decryptedConfig ["autoSpinWinDelay"].f;
		sConfig.autoSpinDelay = decryptedConfig ["autoSpinDelay"].f;

		// Absent placeholder keys are set to null explicitly, so code that uses them must check
		// for null.
		if (decryptedConfig.HasField ("placeholderSymbolPossibleIndexes")) {
			sConfig.placeholderSymbolPossibleIndexes = Utilities.monoDimensionalIntArrayFromJSONObjectList (decryptedConfig["placeholderSymbolPossibleIndexes"].list);
		} else {
			sConfig.placeholderSymbolPossibleIndexes = null;
		}

		if (decryptedConfig.HasField ("placeholderSymbolDistributionDefault")) {
			sConfig.placeholderSymbolDistributionDefault = new List<PlaceholderSymbolProbabilityDistribution>();
			List<JSONObject> probabilityDistributionDefaultList = decryptedConfig["placeholderSymbolDistributionDefault"].list;
			// Each entry wraps its runningWeight and placeholder values in config order; the
			// weights are stored as given, not summed here.
			for(int i=0;i<probabilityDistributionDefaultList.Count;i++) {
				JSONObject distribution = probabilityDistributionDefaultList[i];
				int runningWeight = Utilities.SafeIntExtraction(distribution, "runningWeight");
				int[] placeholderValues = Utilities.monoDimensionalIntArrayFromJSONObjectList(distribution ["placeholders"].list);
				PlaceholderSymbolProbabilityDistribution wrappedDistribution = new PlaceholderSymbolProbabilityDistribution();
				wrappedDistribution.runningWeight = runningWeight;
				wrappedDistribution.placeholderValues = placeholderValues;
				sConfig.placeholderSymbolDistributionDefault.Add(wrappedDistribution);
			}
		} else {
			sConfig.placeholderSymbolDistributionDefault = null;
		}

		// Same layout as the default distribution, read from the free-spins key.
		if (decryptedConfig.HasField ("placeholderSymbolDistributionFreeSpinsMode")) {
			sConfig.placeholderSymbolDistributionFreeSpinsMode = new List<PlaceholderSymbolProbabilityDistribution>();
			
			List<JSONObject> placeholderSymbolDistributionFreeSpinsModeList = decryptedConfig["placeholderSymbolDistributionFreeSpinsMode"].list;
			for(int i=0;i<placeholderSymbolDistributionFreeSpinsModeList.Count;i++) {
				JSONObject distribution = placeholderSymbolDistributionFreeSpinsModeList[i];
				int runningWeight = Utilities.SafeIntExtraction(distribution, "runningWeight");
				int[] placeholderValues = Utilities.monoDimensionalIntArrayFromJSONObjectList(distribution["placeholders"].list);
				PlaceholderSymbolProbabilityDistribution wrappedDistribution = new PlaceholderSymbolProbabilityDistribution();
				wrappedDistribution.runningWeight = runningWeight;
				wrappedDistribution.placeholderValues = placeholderValues;
				sConfig.placeholderSymbolDistributionFreeSpinsMode.Add(wrappedDistribution);
			}
		} else {
			sConfig.placeholderSymbolDistributionFreeSpinsMode = null;
		}

		// Keeps its SlotConfig default when the key is absent.
		if (decryptedConfig.HasField ("jackpotPaytableMultiplier")) {
			sConfig.jackpotPaytableMultiplier = decryptedConfig ["jackpotPaytableMultiplier"].f;
		}

		JSONObject levelBetStepsJSONObj = slotSetting["LevelBetSteps"];
		// LevelBetSteps is required: it is read from slotSetting, and its list is used without a
		// check.
		sConfig.allBetSteps = Utilities.twoDimensionalIntArrayFromJSONObjectList(levelBetStepsJSONObj.list);

		sConfig.freeSpinsEventStandardTrigger = Utilities.SafeIntExtraction (decryptedConfig, "freeSpinsEventStandardTrigger");
		sConfig.freeSpinsEventStandardAmount = Utilities.SafeIntExtraction (decryptedConfig, "freeSpinsEventStandardAmount");
		sConfig.freeSpinsPairing = decryptedConfig ["freeSpinsPairing"].b;
		sConfig.freeSpinsPairingTable = Utilities.monoDimensionalIntArrayFromJSONObjectList (decryptedConfig["freeSpinsPairingTable"].list);
		sConfig.freeSpinsEventDelayTime = decryptedConfig ["freeSpinsEventDelayTime"].f;
		sConfig.freeSpinsAnimationCountdownStartsFrom = Utilities.SafeIntExtraction (decryptedConfig, "freeSpinsAnimationCountdownStartsFrom");
		sConfig.freeSpinsMaxAmountPerSession = Utilities.SafeIntExtraction (decryptedConfig, "freeSpinsMaxAmountPerSession", 128);


		sConfig.bigWinWinMultiplier = decryptedConfig ["bigWinWinMultiplier"].f;
		sConfig.bigWinDelayAnimationTime = decryptedConfig ["bigWinDelayAnimationTime"].f;
		sConfig.bigWinCountupMinTime = decryptedConfig ["bigWinCountupMinTime"].f;
		sConfig.bigWinCountupMaxTime = decryptedConfig ["bigWinCountupMaxTime"].f;
		sConfig.bigWinCountupSpeed = decryptedConfig ["bigWinCountupSpeed"].f;

		sConfig.loopSpinSound = decryptedConfig ["loopSpinSound"].b;
		sConfig.timeBeforeFadingSpinSoundLoop = decryptedConfig ["timeBeforeFadingSpinSoundLoop"].f;
		sConfig.fadeTimeSpinSoundLoop = decryptedConfig ["fadeTimeSpinSoundLoop"].f;

		sConfig.bonusGameAllReelsSymbolIndex = Utilities.SafeIntExtraction (decryptedConfig, "bonusGameAllReelsSymbolIndex");
		sConfig.bonusGameEventStandardTrigger = Utilities.SafeIntExtraction (decryptedConfig, "bonusGameEventStandardTrigger");

		JSONObject linesRulesJSON = decryptedConfig ["lines_rules"];
		// Without lines_rules, linesRules keeps its SlotConfig default.
		if (linesRulesJSON != null)
			sConfig.linesRules = Utilities.twoDimensionalIntArrayFromJSONObjectList (linesRulesJSON.list);

		// King bonuses give RoyalReelsBonusGame. Wheel data, checked afterwards, overrides that:
		// one wheel list gives SingleWheelsBonusGame, and two or more give TripleWheelsBonusGame.
		// For example, three lists plus king bonuses end as TripleWheelsBonusGame.
		if (bonusesData != null && bonusesData.kingBonuses.Count > 0)
			bonusGameType = BonusGameType.RoyalReelsBonusGame;
		if (bonusesData != null && bonusesData.bonusWheelsData != null && bonusesData.bonusWheelsData.wheelItemsLists.Count>0){
			if (bonusesData.bonusWheelsData.wheelItemsLists.Count==1)
				bonusGameType = BonusGameType.SingleWheelsBonusGame;
			else
				bonusGameType = BonusGameType.TripleWheelsBonusGame;
		}

		// The first default symbol whose type matches the chosen game (RoyalReelsBonus or Bonus)
		// supplies bonusGameSymbolIndex and ends the scan. Free-spins symbols are not searched.
		if (bonusGameType != BonusGameType.NotConfigured) {
			foreach (SymbolNGUI symbolData in sConfig.symbolsDataDefault) {
				if (bonusGameType == BonusGameType.RoyalReelsBonusGame && symbolData.type == SymbolType.RoyalReelsBonus){
					bonusGameSymbolIndex = symbolData.symbolIndex;
					UnityEngine.Debug.Log("bonusGameType "+bonusGameType+"- bonusGameSymbolIndex = "+symbolData.symbolIndex);
					break;
				}
				else if (bonusGameType == BonusGameType.TripleWheelsBonusGame && symbolData.type == SymbolType.Bonus){
					bonusGameSymbolIndex = symbolData.symbolIndex;
					UnityEngine.Debug.Log("bonusGameType "+bonusGameType+"- bonusGameSymbolIndex = "+symbolData.symbolIndex);
					break;
				}
			}
		}


		// Defaults to 0 and is overridden only when the key exists.
		sConfig.winSoundAudioDelay = 0.0f;
		if (decryptedConfig.HasField ("winSoundAudioDelay")) {
			sConfig.winSoundAudioDelay = decryptedConfig ["winSoundAudioDelay"].f;
		}


		this.slotConfig = sConfig;
	}

	/// <summary>
	/// Builds one SymbolNGUI per list entry, in list order, so index i of the result matches entry
	/// i of the config.
	/// </summary>
	SymbolNGUI[] symbolsArrayFromJSONObjectList(List<JSONObject> symbolsList, bool freeSpinSymbol=false) 
	{
		SymbolNGUI[] symbolsArray = new SymbolNGUI[symbolsList.Count];

		for (int i=0; i<symbolsList.Count; i++) {
			JSONObject symbolObj = symbolsList[i];
			SymbolNGUI mySymbol = new SymbolNGUI();

			mySymbol.symbolIndex = Utilities.SafeIntExtraction(symbolObj, "symbolIndex");
			// A type string outside the eight listed values leaves mySymbol.type at its default.
			string symbolType = symbolObj["type"].str;
			if ( symbolType.Equals("wild")){
				mySymbol.type = SymbolType.Wild;
			} else if ( symbolType.Equals("normal")){
				mySymbol.type = SymbolType.Normal;
			} else if ( symbolType.Equals("scatter")){
				mySymbol.type = SymbolType.Scatter;
			} else if ( symbolType.Equals("bonus")){
				mySymbol.type = SymbolType.Bonus;
			}
			else if ( symbolType.Equals("split")){
				mySymbol.type = SymbolType.Split;
			}
			else if ( symbolType.Equals("scatter_split")){
				mySymbol.type = SymbolType.ScatterSplit;
			}
			else if ( symbolType.Equals("royalreel")){
				mySymbol.type = SymbolType.RoyalReelsBonus;
			}
			else if ( symbolType.Equals("placeholder")){
				mySymbol.type = SymbolType.Placeholder;
			}


			JSONObject splitJson = symbolObj["splitSymbol"];
			// The test uses JSONObject's own conversion to bool, and splitSymbol is set only when
			// it passes.
			if (splitJson){
				mySymbol.splitSymbol = (int)splitJson.n;
			}
			
			
			// create dictionary with repsect to symbols payoutTable parameters, for default symbols
			List<JSONObject> payoutTableList = symbolObj["payoutTable"].list;
			// payoutTable holds two parallel lists, with keys at index 0 and values at index 1.
			// Keys [3,4,5] with values [10,20,50] give {3:10, 4:20, 5:50}. A repeated key makes
			// Dictionary.Add throw.
			if (payoutTableList != null){
				List<JSONObject> keysList = payoutTableList[0].list;
				List<JSONObject> valuesList = payoutTableList[1].list;
				
				Dictionary<int, float> myPayoutDictionary = new Dictionary<int, float>();
				
				for (int j=0; j<keysList.Count; j++) {
					myPayoutDictionary.Add((int)keysList[j].n, valuesList[j].f);
				}
				
				mySymbol.payoutTable = myPayoutDictionary;
			}

			string symbolWinAnimation = symbolObj ["winAnimation"].str;
			// winAnimation is the symbol's single animation, and it is also the fill value when no
			// per-count list is given.
			mySymbol.winAnimation = WinAnimationForStringType(symbolWinAnimation);

			// Each per-count array has 5 slots. A config list of another length is reported, and
			// entries past the fifth are not read.
			int maxWildOccurenceInReel = 5;
			mySymbol.winAnimationsPerNumberOfSymbols = new WinAnimation[maxWildOccurenceInReel];
			// mixedAnimationTypes records whether the per-count animations came from config (true)
			// or were all copied from winAnimation (false).
			if (symbolObj.HasField ("animation_types") && symbolObj ["animation_types"].list.Count > 0) {
				List<JSONObject> symbolWinAnimations = symbolObj ["animation_types"].list;
				if (symbolWinAnimations.Count != maxWildOccurenceInReel)
					UnityEngine.Debug.LogError("invalid animation_types config for symbol "+mySymbol.symbolIndex+" (error_cardinality)");
				for (int j = 0; j < symbolWinAnimations.Count && j < maxWildOccurenceInReel; j++) {
					mySymbol.winAnimationsPerNumberOfSymbols [j] = WinAnimationForStringType (symbolWinAnimations [j].str);
				}
				mySymbol.mixedAnimationTypes = true;
			} else {
				for (int k = 0; k < mySymbol.winAnimationsPerNumberOfSymbols.Length; k++) {
					mySymbol.winAnimationsPerNumberOfSymbols [k] = mySymbol.winAnimation;
				}
				mySymbol.mixedAnimationTypes = false;
			}
			
			mySymbol.winSoundsPerNumberOfSymbols = new SymbolWinSoundType[maxWildOccurenceInReel];
			// With a win_sounds list, each string is mapped through
			// SymbolWinSoundTypeForStringType and mixedSoundsTypes becomes true; otherwise all
			// five entries are Default.
			if (symbolObj.HasField ("win_sounds") && symbolObj["win_sounds"].list.Count > 0) {
				List<JSONObject> symbolWinSound = symbolObj ["win_sounds"].list;

				if (symbolWinSound.Count != maxWildOccurenceInReel)
					UnityEngine.Debug.LogError("invalid win_sounds config for symbol "+mySymbol.symbolIndex+" (error_cardinality) and for Slot Machine: "+slotName+"("+machineType+") "+symbolWinSound.Count);
				for (int j = 0; j < symbolWinSound.Count; j++) {
					mySymbol.winSoundsPerNumberOfSymbols [j] = SymbolWinSoundTypeForStringType (symbolWinSound [j].str);
				}
				mySymbol.mixedSoundsTypes = true;
			} else {
				for (int k = 0; k < mySymbol.winAnimationsPerNumberOfSymbols.Length; k++) {
					mySymbol.winSoundsPerNumberOfSymbols [k] = SymbolWinSoundType.Default;
				}
				mySymbol.mixedSoundsTypes = false;
			}
			
			
			JSONObject mySymbolMultipleImgs = symbolObj ["multipleImgs"];
			// A missing multipleImgs or alternativeAnimationSprite key means false; a present key
			// takes its bool value.
			if (mySymbolMultipleImgs == null) {
				mySymbol.multipleImages = false;
			} else {
				mySymbol.multipleImages = mySymbolMultipleImgs.b;
			}

			JSONObject mySymbolAlternativeAnimationSprite = symbolObj ["alternativeAnimationSprite"];
			if (mySymbolAlternativeAnimationSprite == null) {
				mySymbol.hasAlternativeAnimationSprite = false;
			} else {
				mySymbol.hasAlternativeAnimationSprite = mySymbolAlternativeAnimationSprite.b;
			}
			

			symbolsArray [i] = mySymbol;
		}

		return symbolsArray;
	}

	/// <summary>
	/// Only the exact string win.mp3 maps to Win; any other string gives Default, and null also
	/// logs a warning.
	/// </summary>
	SymbolWinSoundType SymbolWinSoundTypeForStringType (string soundType) 
	{
		SymbolWinSoundType returnValue = SymbolWinSoundType.Default;
		
		if (soundType == null) {
			UnityEngine.Debug.LogWarning("SOUND SETUP IS WRONG, CHECK SymbolWinSoundTypeForStringType");
			return returnValue;
		}
		
		if ( soundType.Equals("win.mp3")) {
			returnValue = SymbolWinSoundType.Win;
		}
		
		return returnValue;
	}

	/// <summary>
	/// Maps spritesheet, flicker, glow and shine to their WinAnimation values; any other string
	/// gives WinAnimation.Null, and null does too, with a warning.
	/// </summary>
	WinAnimation WinAnimationForStringType (string animationType) 
	{
		WinAnimation returnValue = WinAnimation.Null;
		
		if (animationType == null) {
			UnityEngine.Debug.LogWarning("ANIMATION SETUP IS WRONG, CHECK WinAnimationForStringType");
			return returnValue;
		}
		
		if ( animationType.Equals("spritesheet")) {
			returnValue = WinAnimation.Spritesheet;
		} else if (animationType.Equals("flicker")) {
			returnValue = WinAnimation.Flicker;
		} else if (animationType.Equals("glow")) {
			returnValue = WinAnimation.Glow;
		} else if (animationType.Equals("shine")) {
			returnValue = WinAnimation.Shine;
		}

		return returnValue;
	}
}
