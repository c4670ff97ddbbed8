/*
 * Drives the lobby screen: it builds the scrolling list of slot machines and promotions, keeps the
 * coin, gold, experience and wheel-spin labels in step with the current user, and runs the bonus
 * wheel from spin request to win popup. A spin moves through the SpinPhase values. SpinWheel takes
 * a spin from the wallet and starts the acceleration tween while a server request runs, Update and
 * tween finish callbacks advance the phases in SpinPhaseEnded, and the deceleration lands on the
 * item the server chose before ConsumeSpinAndCollectUpdatingUI applies it. Shared boolean flags
 * for the wheel container, the win popup and the big-hit animation decide which taps are honored.
 * The wallet and experience counters share one pattern: a shown value is animated towards a target
 * value by a coroutine. Paywall, alert and purchase events arrive as callbacks registered in
 * Awake, LobbyViewDidLoadAndShow and BuyIAPByPackage, and most of them end in UpdateUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Registered with the alert helper's acceptedAlertDelegates only once the lobby has been shown
/// (LobbyViewDidLoadAndShow), and removed again in OnDestroy; OnAlertAcceptedSuccess is the
/// callback that registration enables.
/// </summary>
public class LobbySceneController : MonoBehaviour, AlertAcceptResponseDelegate
{
	// BINDINGS

	public UILabel coinsLabel;
	public UILabel goldsLabel;
	public UILabel userLevelLabel;
	public UILabel userExperienceLabel;
	public UISlider userExperienceSlider;
	public UILabel wheelSpins;
	public GameObject wheel0SpinsLabel;

	/// <summary>
	/// Each of these pairs a shownValue, the number currently on its label, with a targetValue. The
	/// Update methods create one when the binding is null and compare the two values to tell
	/// whether a count-up tween has not yet reached its target.
	/// </summary>
	public LabelAnimationParams coinsAnimationParams;
	public LabelAnimationParams goldsAnimationParams;
	public LabelAnimationParams userExperienceParams;
	public LabelAnimationParams wheelSpinsParams;
	public LabelAnimationParams wheelWinAmountParams;

	public LobbyDepthManager lobbyDepthManager;
	public UIScrollView lobbyElementsScrollView;
	public UIWrapContent lobbyElementsWrapper;
	public UIGrid lobbyElementsGrid;
	public GameObject[] lobbyElementsReferences;
	public GameObject lobbyElementInfoPromotionReference;
	public GameObject lobbyElementSalePromotionDirectReference;
	public GameObject lobbyElementSalePromotionPaywallReference;

	public UILabel winPopupWinAmountLabel;
	public UILabel winPopupWinMultiplayerLabel;
	public UILabel winPopupMultipliedWinAmountLabel;
	public UILabel winPopupMultiplayerExplanationLabel;
	public UISprite winPopupSpecialMultiplierImg;
	public UIWidget winPopupSpecialMultiplayerContainer;
	public UILabel winPopupSpecialMultiplayerLabel;
	public UILabel spinsLeftAmountLabel;
	public UILabel nextFreeSpinTimerTitleLabel;
	public UILabel nextFreeSpinTimerLabel;
	public Countdown freeSpinsCountdown;

	public WheelArrowClicker wheelSoundManager;

	/// <summary>
	/// Filled by GetSpinAndCollectResultSuccess while the wheel turns and set back to null once
	/// consumed. If it is still null when stable rotation ends, the request failed or returned a
	/// bad status, and the spin ends through WheelSpinFailed.
	/// </summary>
	private SpinAndCollectResult bonusWheelSpinAndCollectResult = null;
	/// <summary>
	/// True from GetSpinAndCollectResult until either server callback runs. While it is set, Update
	/// and SpinPhaseEnded keep the wheel in stable rotation instead of starting the deceleration.
	/// </summary>
	private bool loadingSpinAndCollect = false;
	
	private DateTime lastSpinStartTime = DateTime.MinValue;
	/// <summary>
	/// Stable rotation cannot end until at least this many milliseconds have passed since
	/// lastSpinStartTime; Update measures the gap with DateTime.Now.
	/// </summary>
	public float wheelSpinMinDurationInMillis = 100;

	/// <summary>
	/// Tween group numbers that AnimateWheelContainer and AnimateWheelWinPopup put on their
	/// UIPlayTween, so the tweeners under each play tween must carry these group numbers.
	/// </summary>
	public int openWheelContainerTweenGroup = 1;
	public int closeWheelContainerTweenGroup = 2;
	public int openWinPopupTweenGroup = 1;
	public int closeWinPopupTweenGroup = 2;
	
	public UIPlayTween wheelContainerPlayTween;
	public UIPlayTween winPopupPlayTween;
	
	/// <summary>
	/// Guards AnimateWheelContainer against restarting the same animation; cleared by
	/// WheelContainerOpened or WheelContainerClosed.
	/// </summary>
	private bool animatingWheelContainer = false;
	
	private bool animatingWheelWinPopup = false;
	private bool animatingWheelWinAmount = false;
	
	private bool wheelWinPopupOpen = false;
	public float wheelWinPopupCloseDelaySeconds = 2.5f;
	
	/// <summary>
	/// Set to false when a spin lands and back to true when the player taps through, the popup
	/// closes or the spin fails. TweenWheelWinPopupNumber stops counting as soon as it turns true.
	/// </summary>
	private bool wheelWinAnimationEnded = true;
	/// <summary>
	/// True while any part of the win sequence still runs, which makes SpinWheel treat a tap as
	/// skip or close instead of a new spin.
	/// </summary>
	private bool wheelWinAnimationActive {
		get {
			return !wheelWinAnimationEnded || animatingWheelWinAmount || wheelWinPopupOpen || animatingWheelWinPopup;
		}
	}

    /// <summary>
    /// While the container tween runs this holds the opposite of the requested state (see
    /// AnimateWheelContainer); the finish callbacks then set the real value. Music, walk-in and
    /// tournament handlers read it to know whether the wheel is showing.
    /// </summary>
    private bool wheelContainerOpen = false;
	
	/// <summary>
	/// wheelLabelContainers has one widget per wheel slot, and the negated z angle of a container
	/// is the wheel rotation that brings that slot to the pointer. The server result's item order
	/// is used as an index into this array.
	/// </summary>
	public UILabel[] wheelLabels;
	public UIWidget[] wheelLabelContainers;
	public UIWidget wheel;
	/// <summary>
	/// Advanced only by StartSpinProcess, SpinPhaseEnded and InitialWheelSpinFinished;
	/// IsWheelReadyToSpin needs it back at InitialPosition before a new spin.
	/// </summary>
	private SpinPhase spinPhase = SpinPhase.InitialPosition;
	
	private bool animatingWheel = false;

	public float constantRotationSpeed = 2; // in 360 degrees rotations per second 
	public float accelerationRotationAmount = 720; // in degrees
	public float decelerationSpinsAmount = 2; // in 360 degrees rotations

	public float decelerationSpinDuration = 2; // in seconds
	public float accelerationSpinDuration = 2; // in seconds
	
	private bool spinInProgress = false;

	public UIPlayTween spinPlayTween;
	public TweenRotation initialSpinTweener;
	public TweenRotation accelerationSpinTweener;
	public TweenRotation constantSpeedSpinTweener;
	public TweenRotation decelerationSpinTweener;
	
	public bool debugMode = false;

	private EventDelegate paywallClosedDelegate;
	
	private EventDelegate paywallPurchaseCompletedAndVerifiedDelegate;

	Dictionary<string, Package> salesPromotionPackages = new Dictionary<string, Package> ();

	public TweenAlpha topBarTweenAlpha;

	public bool isWalkinAnimationActive = false;

	public bool enteringSlot = false;

	public GameObject UITouchPreventingWidget;

	public LoadingAnimationController slotLoadingAnimationController;
	public LoadingAnimationController lobbyLoadingAnimationController;
	
	public TournamentViewController tournamentViewController;

	public AudioSource lobbyBackgroundMusicSource;
	public AudioSource wheelSoundsSource;
	public AudioClip wheelRegularWinSound;
	public AudioClip wheelBigWinSound;
	public AudioClip wheelPrizeDisappearSound;
	public AudioClip wheelDisappearSound;
	
	public float volumeTweenerFadeInTime = 0.1f;
	public float volumeTweenerFadeOutTime = 1.5f;
	public float backgroundMusicVolumeReduced = 0.2f;
	public float backgroundMusicVolumeNormal = 0.8f;

	// internals
	
	private int currentWheelValueIndex;

	/// <summary>
	/// Big-hit state: isWheelBigHitAnimationActive blocks a second start, and
	/// wheelBigHitAnimationEnded stops the coin count-up coroutine.
	/// </summary>
	public bool isWheelBigHitAnimationActive = false;
	public GameObject wheelBigHitAnimationsRoot;
	public UIPlayTween wheelBigHitPlayTween;
	public UILabel wheelBigHitCountupLabel;

	/// <summary>
	/// Set by UpdateWinPopup for a BigWin result and read by WinPopupOpened to choose between the
	/// big-hit sequence and the timed auto-close.
	/// </summary>
	private bool shouldStartWheelBigHitAnimation = false;
	
	private int currentWheelBigHitAnimationStep = 0;
	public bool wheelBigHitAnimationEnded = true;
	
	private int coinsCountUpWheelBigHitAnimationStopStep = 2; // step after which the countup can be stopped
	/// <summary>
	/// The big-hit sequence plays tween groups 1 through this value in turn, one per finish
	/// callback.
	/// </summary>
	private int wheelBigHitAnimationTotalSteps = 3;
	private int particlesWheelBigHitAnimationStep = 2;
	
	/// <summary>
	/// Multiplied win of the last BigWin result, kept for the count-up and for the final label
	/// value in WheelBigHitAnimationFinished.
	/// </summary>
	private long wheelBigHitCoinsAmount = 0;
	private float wheelBigHitCoinsCountupMaxTime = 2; // in seconds
	private float wheelBigHitCoinsCountupMinTime = 1; // in seconds
	/// <summary>
	/// Coins per second for the big-hit count-up; the resulting duration is then clamped between
	/// the min and max times above.
	/// </summary>
	private float wheelBigHitCoinsCountupSpeed = 100;
	private float wheelBigHitCoinsCountupAnimationTime = 0;

	/// <summary>
	/// The delegate objects are kept in fields because OnDestroy must remove the same instances
	/// from the PaywallManager lists. The lobby loading container shown here is hidden by
	/// HideLoadingScreen once the elements are built.
	/// </summary>
	void Awake()
	{
		UITouchPreventingWidget.SetActive (false);

		// Replaces any inspector value with the LobbyDepthManager found on the scroll view's own
		// GameObject.
		lobbyDepthManager = lobbyElementsScrollView.gameObject.GetComponent<LobbyDepthManager> ();
		
		paywallClosedDelegate = new EventDelegate (this, "PaywallPopupClosed");
		IZSingleton<PaywallManager>.Instance.OnPaywallPopupClosed.Add (paywallClosedDelegate);
		
		paywallPurchaseCompletedAndVerifiedDelegate = new EventDelegate (this, "PaywallPurchaseCompletedAndVerified");
		IZSingleton<PaywallManager>.Instance.OnPaywallPurchaseCompletedAndVerified.Add (paywallPurchaseCompletedAndVerifiedDelegate);

		lobbyLoadingAnimationController.ShowLoadingContainer (true);
	}

	void OnDestroy(){
		IZSingleton<PaywallManager>.Instance.OnPaywallPopupClosed.Remove (paywallClosedDelegate);
		IZSingleton<PaywallManager>.Instance.OnPaywallPurchaseCompletedAndVerified.Remove (paywallPurchaseCompletedAndVerifiedDelegate);

		IZSingleton<UserManager>.Instance.alertHelper.acceptedAlertDelegates.Remove(this);
	}

	/// <summary>
	/// After a scene load, unloads unused assets, forces a garbage collection, preloads a rewarded
	/// video and sends a lobby-return analytics event 3.5 seconds later.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	
		IZSingleton<AdManager>.Instance.PreloadRewardedVideo ();
		StartCoroutine (Analytics.DelayedLobbyReturnEvent ("lobby", 3.5f));
	}
	
	private void Start()
	{
		// Puts the container and win popup tweeners at their start so both begin in the closed
		// state.
		Utilities.ResetToBeginningTweeners (wheelContainerPlayTween);
		Utilities.ResetToBeginningTweeners (winPopupPlayTween);
		
		// Writes each wheel item's rounded absolute amount onto the label at the same position, so
		// wheelLabels needs at least as many entries as orderedItems.
		for (int i=0; i<BonusWheelItems().orderedItems.Count; i++) {
			string spinPercentageAmount = Utilities.FormatNumberMBK ((ulong)Mathf.Round (Mathf.Abs (BonusWheelItems ().orderedItems [i].amount)), true, 5, false, 100000);
            wheelLabels[i].text = spinPercentageAmount;
        }

		// this is a stupid hack to fix a really stupid bug
		if (IZSingleton<UserManager>.Instance.currentUser.isFirstTimeLogin && 
			IZSingleton<UserManager>.Instance.currentUser.welcomeBonusChips > 0 && 
			IZSingleton<UserManager>.Instance.currentUser.welcomeBonusChips == IZSingleton<UserManager>.Instance.currentUser.wallet.chips) 
		{
			// Runs only on a first login when the wallet holds exactly the welcome bonus, so it
			// always leaves zero chips; for example a bonus of 5000 with 5000 chips gives 0, while
			// 5100 chips would be left untouched.
			IZSingleton<UserManager>.Instance.currentUser.wallet.chips -= IZSingleton<UserManager>.Instance.currentUser.welcomeBonusChips;
		}	

		// Instant mode so the labels start on the wallet values without a count-up.
		UpdateUI(true);
	}
	
	/// <summary>
	/// With instant false each counter animates from what it shows to the new value; the level
	/// label and the wheel spin and timer labels are always set directly.
	/// </summary>
	public void UpdateUI(bool instant)
	{
		UpdateUserCoins(instant);
		UpdateUserGolds(instant);
		UpdateUserLevel();
		UpdateUserExperience(instant);
		UpdateWheelSpins(instant);
		UpdateWheelUI();
	}
	
	/// <summary>
	/// Adds an info promotion card as a child of the wrap content, tilted 20 degrees on Y like the
	/// other cards, and appends its LobbyElement so list position equals progressiveIndex.
	/// </summary>
	private void InstantiateInfoPromotion(InfoPromotion infoPromotion, int progressiveIndex){
		GameObject infoPromotionObject = NGUITools.AddChild (lobbyElementsWrapper.gameObject, lobbyElementInfoPromotionReference);
		infoPromotionObject.transform.localRotation = Quaternion.Euler (0, 20, 0);
	
		lobbyDepthManager.lobbyElements.Add (infoPromotionObject.GetComponent<LobbyElement> ());
		int currentIndex = lobbyDepthManager.lobbyElements.Count - 1;
		
		// set a name for this game so we can sort it in the list
		string promotionName = string.Empty;
		// Names follow "index-xxx-yyy-zzz" with three-digit zero padding, e.g. index 4 gives
		// "004-999-100-999". SortAlphabetically orders children by name, and since each index is
		// unique the first segment alone fixes the order; string order matches numeric order only
		// for indices 0 to 999.
		promotionName += progressiveIndex.ToString ("000");
		// start some bogus numbers with progressions levels and what not
		promotionName += ("-" + (999).ToString ("000"));
		promotionName += ("-" + (100).ToString ("000"));
		promotionName += ("-" + (999).ToString ("000"));
		
		infoPromotionObject.name =  promotionName + "-" + infoPromotionObject.name;
		
		infoPromotion.promotionImageObjectReference = lobbyDepthManager.lobbyElements [currentIndex].mainTexure;
		// lobbyOrder is the element's position in lobbyElements, which at this point is the last
		// slot.
		lobbyDepthManager.lobbyElements [currentIndex].lobbyOrder = lobbyDepthManager.lobbyElements.Count - 1;
		lobbyDepthManager.lobbyElements[currentIndex].mainTexure.mainTexture =  infoPromotion.promotionImageTexture;
		
		// Without button text the card's main button is hidden; with text, the action text is
		// stored on the element for its button.
		if (!string.IsNullOrEmpty (infoPromotion.buttonText)) {
			lobbyDepthManager.lobbyElements [currentIndex].mainButtonLabel.text = infoPromotion.buttonText;
			LobbyElement lobbyElement = infoPromotionObject.GetComponent<LobbyElement>();
			lobbyElement.infoPromotionActionText = infoPromotion.actionText;
		} else {
			NGUITools.SetActive(lobbyDepthManager.lobbyElements[currentIndex].mainButton.gameObject, false);
		}
	}
	
	/// <summary>
	/// Adds a sale promotion card using the direct-purchase or paywall prefab chosen by subTypeID,
	/// and records its first package so a later button press can be resolved by package ID.
	/// </summary>
	private void InstantiateSalePromotion(SalesPromotion salePromotion, int progressiveIndex){
	
		GameObject salePromotionObject;
		GameObject salePromotionObjectReference = null;
		switch (salePromotion.subTypeID) {
		case (int)SalesPromotionSubType.PAYWALL: {
			salePromotionObjectReference = lobbyElementSalePromotionPaywallReference;
			break;
		}
		case (int)SalesPromotionSubType.DIRECT_IAP: {
			salePromotionObjectReference = lobbyElementSalePromotionDirectReference;
			break;
		}
		default:
			break;
		}

		// we only want one package for the lobby
		Package salesPromotionPackage = salePromotion.packages [0];
		// Only the first package is registered for SelectedPromotionWithPackageID; when a package
		// ID repeats, the Package object stored first is kept. An empty packages list throws on
		// the line above.
		if (!salesPromotionPackages.ContainsKey (salesPromotionPackage.packageID)) {
			salesPromotionPackages.Add (salesPromotionPackage.packageID, salesPromotionPackage);
		}

		salePromotionObject = NGUITools.AddChild (lobbyElementsWrapper.gameObject, salePromotionObjectReference);
		salePromotionObject.transform.localRotation = Quaternion.Euler (0, 20, 0);
		
		lobbyDepthManager.lobbyElements.Add (salePromotionObject.GetComponent<LobbyElement> ());
		int currentIndex = lobbyDepthManager.lobbyElements.Count - 1;
		
		// set a name for this game so we can sort it in the list
		string promotionName = string.Empty;
		promotionName += progressiveIndex.ToString ("000");
		// start some bogus numbers with progressions levels and what not
		promotionName += ("-" + (999).ToString ("000"));
		promotionName += ("-" + 100.ToString("000"));
		promotionName += ("-" + (999).ToString ("000"));
		
		salePromotionObject.name =  promotionName + "-" + salePromotionObject.name;
		
		salePromotion.promotionImageObjectReference = lobbyDepthManager.lobbyElements [currentIndex].mainTexure;
		lobbyDepthManager.lobbyElements [currentIndex].lobbyOrder = lobbyDepthManager.lobbyElements.Count - 1;
		
		// set texture
		lobbyDepthManager.lobbyElements [currentIndex].mainTexure.mainTexture =  salePromotion.promotionImageTexture;
		
		// set button
		lobbyDepthManager.lobbyElements [currentIndex].mainButtonLabel.text = salePromotion.buttonText;
		
		// set expiration
        lobbyDepthManager.lobbyElements [currentIndex].expirationDate = DateTime.Now + TimeSpan.FromSeconds(8);

		// The element keeps the registered package ID for its button, but receives the whole
		// package list.
		LobbyElement lobbyElement = salePromotionObject.GetComponent<LobbyElement>();
		lobbyElement.salePromotionPackageID = salesPromotionPackage.packageID;
		lobbyElement.SetPackages (salePromotion.packages);
	}
	
	/// <summary>
	/// lobbyElementsReferences is indexed by the numeric machine type, so the array needs a prefab
	/// at every type value used by the configuration. The walk-in callbacks hooked here are what
	/// drive the touch blocker, the top bar fade and the saving of the free-spin countdown.
	/// </summary>
	private void InstantiateMachine(SlotMachine slot, int progressiveIndex){
	
		GameObject slotMachine;
		GameObject slotMachineReference = null;
		
		int machineType = ((int)slot.machineType);
		
		Debug.LogWarning ("instantiate "+ machineType);
		slotMachineReference = lobbyElementsReferences [machineType];
		
		slotMachine = NGUITools.AddChild (lobbyElementsWrapper.gameObject, slotMachineReference);

		LobbyElement lobbyElement = slotMachine.GetComponent<LobbyElement>();
		lobbyElement.OnGameWalkInStarted.Add (LobbyElementWalkInAnimationStarted);
		lobbyElement.OnGameWalkInWillStart.Add (LobbyElementWalkInAnimationWillStart);
		
		slotMachine.transform.localRotation = Quaternion.Euler (0, 20, 0);
		
		lobbyDepthManager.lobbyElements.Add (lobbyElement);
		
		// set a name for this game so we can sort it in the list
		string gameName = string.Empty;
		gameName += progressiveIndex.ToString ("000");
		// Higher level and progress give smaller segments, e.g. level 12 gives 987 and 40 percent
		// gives 060. gameProgressDictionary must contain every slotID or this lookup throws.
		gameName += ("-" + (999 - IZSingleton<UserManager>.Instance.currentUser.gameProgressDictionary[slot.slotID].gameLevelNumber).ToString ("000"));
		gameName += ("-" + (100 - IZSingleton<UserManager>.Instance.currentUser.gameProgressDictionary[slot.slotID].gameLevelProgressPercent).ToString ("000"));
		gameName += ("-" + (999 - slot.order).ToString ("000"));
		
		slotMachine.name =  gameName + "-" + slotMachine.name;
		
		// set the order
		lobbyDepthManager.lobbyElements [progressiveIndex].lobbyOrder = lobbyDepthManager.lobbyElements.Count - 1;
		lobbyDepthManager.lobbyElements [progressiveIndex].SetLocked(slot.isLocked);
		
		Debug.Log ("MACHINE: " + slot.machineType + ", LOCKED: " + slot.isLocked);
	}
	
	/// <summary>
	/// Coroutine that rebuilds the lobby list: zero-order promotions first, then machines sorted by
	/// user progress with each promotion placed after the machine its order names. After a wait it
	/// centers the saved focus element, turns on depth handling and starts hiding the loading
	/// screen.
	/// </summary>
	public IEnumerator InstantiateLobbyElements(){
		int totalSlots = IZSingleton<SlotSelectionController>.Instance.slotSettings.slotConfigurations.Count;
		int progressiveIndex = 0;
		
		lobbyDepthManager.lobbyElements = new List<LobbyElement> ();
		
		// target element index (preferable slot machine type)
		int targetElementIndex = IZSingleton<UserManager>.Instance.currentUser.lastLobbyFocusElement;

		// info promotions
		
		List<InfoPromotion> infoPromotionSortedList = new List<InfoPromotion>(IZSingleton<SlotSelectionController>.Instance.slotSettings.promotions.infoPromotions);
		// Ordering by order lets the loops below consume each list from its head, stopping at the
		// first order that does not match.
		infoPromotionSortedList = infoPromotionSortedList.OrderBy(o=>o.order).ToList();

		List<SalesPromotion> salePromotionSortedList = new List<SalesPromotion> (IZSingleton<SlotSelectionController>.Instance.slotSettings.promotions.salesPromotions);
		salePromotionSortedList = salePromotionSortedList.OrderBy (o=>o.order).ToList ();
		
		List<SlotMachine> slotsSortedList = new List<SlotMachine>(IZSingleton<SlotSelectionController>.Instance.slotSettings.slotConfigurations.Values);
		
		// Descending sort key: level × 1,000,000 + progress percent × 1000 + 999 − order. For
		// example level 3 at 50 percent with order 2 gives 3,050,997, so any level-3 machine comes
		// before every level-2 machine.
		slotsSortedList = slotsSortedList.OrderByDescending(s=>IZSingleton<UserManager>.Instance.currentUser.gameProgressDictionary[s.slotID].gameLevelNumber * 1000000 
			+ (int)IZSingleton<UserManager>.Instance.currentUser.gameProgressDictionary[s.slotID].gameLevelProgressPercent * 1000
			+ 999 - s.order).ToList();
		
		// instantiate all 0 order promotions
		while (infoPromotionSortedList.Count > 0 && infoPromotionSortedList [0].order == 0) {
			InstantiateInfoPromotion(infoPromotionSortedList[0], progressiveIndex);
			// A saved focus of -1 makes the first zero-order promotion the centered element.
			if (targetElementIndex == -1) {
				targetElementIndex = progressiveIndex;
			}
			
			infoPromotionSortedList.RemoveAt(0);
			progressiveIndex++;
		}

		// Zero-order sale promotions follow the zero-order info promotions, so info cards come
		// first at the top of the list.
		while (salePromotionSortedList.Count > 0 && salePromotionSortedList [0].order == 0) {
			InstantiateSalePromotion(salePromotionSortedList[0], progressiveIndex);
			if (targetElementIndex == -1) {
				targetElementIndex = progressiveIndex;
			}
			
			salePromotionSortedList.RemoveAt(0);
			progressiveIndex++;
		}
		
		int slotIndex = 0;
		SlotMachine slot = null;
		
		// machines
		while (slotIndex < totalSlots) {
			// totalSlots and slotsSortedList both come from slotConfigurations, so the index stays
			// in range.
			slot = slotsSortedList[slotIndex];
			InstantiateMachine(slot, progressiveIndex);
			progressiveIndex++;
			slotIndex++;

			// Once the saved machine type is found, it is replaced by that machine's position in
			// the list. Later machines are still compared with the saved type, not that position.
			if (targetElementIndex != -1 && (int)slot.machineType == IZSingleton<UserManager>.Instance.currentUser.lastLobbyFocusElement) {
				targetElementIndex = progressiveIndex - 1;
			}

			// slotIndex has already been advanced, so a promotion with order k goes right after
			// the k-th machine; e.g. order 1 follows the first machine. Promotions whose order is
			// larger than the machine count are never placed.
			while (infoPromotionSortedList.Count > 0 && infoPromotionSortedList[0].order == slotIndex) {
				InstantiateInfoPromotion(infoPromotionSortedList[0], progressiveIndex);
				infoPromotionSortedList.RemoveAt(0);
				progressiveIndex++;
			}

			while (salePromotionSortedList.Count > 0 && salePromotionSortedList [0].order == slotIndex) {
				InstantiateSalePromotion(salePromotionSortedList[0], progressiveIndex);
				salePromotionSortedList.RemoveAt(0);
				progressiveIndex++;
			}
		}
		
		// do the initial sort
		lobbyElementsWrapper.SortAlphabetically();
		
		// Centering, depth activation and the loading-screen hide all happen 1.2 seconds after the
		// alphabetical sort.
		yield return new WaitForSeconds(1.2f);
		
		// No saved focus and no zero-order promotion falls back to the first element.
		if (targetElementIndex == -1) {
			targetElementIndex = 0;
		}
		UICenterOnChild center = lobbyElementsWrapper.GetComponent <UICenterOnChild>();
		// targetElementIndex indexes lobbyElements in creation order; this matches the sorted
		// child order because every name starts with its progressive index.
		center.CenterOn(lobbyDepthManager.lobbyElements [targetElementIndex].transform);

		lobbyDepthManager.ActivateDepthManagement();
		// update depth
		lobbyDepthManager.PerformOneTimeUpdateDepth();
		
		
		// The rest of the start-up sequence is another 1.0 second here and 1.0 more inside
		// HideLoadingScreen before LobbyViewDidLoadAndShow runs.
		StartCoroutine (HideLoadingScreen (1.0f));
	}

	/// <summary>
	/// Restarts the lobby music when music is on and it was faded to zero, or whenever the wheel is
	/// open. Playback resumes from the position saved by FadeOutLobbyMusic, and the volume then
	/// tweens to the reduced level if the wheel is open, otherwise to normal.
	/// </summary>
	public void FadeInLobbyMusic()
	{
		if (
			(ProfileSettingsManager.MusicActive && lobbyBackgroundMusicSource.volume == 0f) ||
             wheelContainerOpen
		) {
			lobbyBackgroundMusicSource.time = IZSingleton<UserManager>.Instance.lobbyMusicSavedTime;
			lobbyBackgroundMusicSource.enabled = true;
			lobbyBackgroundMusicSource.volume = backgroundMusicVolumeNormal;
			lobbyBackgroundMusicSource.Play();

			if (wheelContainerOpen){
				TweenVolume.Begin(gameObject, volumeTweenerFadeInTime, backgroundMusicVolumeReduced);
			}
			else{
				TweenVolume.Begin(gameObject, volumeTweenerFadeInTime, backgroundMusicVolumeNormal);
			}
		}
	}

	/// <summary>
	/// Fades the music to zero only from the normal level or while the wheel is open, and saves
	/// where playback will be once the fade ends.
	/// </summary>
	public void FadeOutLobbyMusic()
	{
		if (
			lobbyBackgroundMusicSource.volume == backgroundMusicVolumeNormal ||
			wheelContainerOpen) {
			TweenVolume.Begin(gameObject, volumeTweenerFadeOutTime, 0f);
			// The saved time includes the fade length, e.g. 42.0 s plus a 1.5 s fade stores 43.5
			// s, so FadeInLobbyMusic resumes where the faded sound had reached.
			IZSingleton<UserManager>.Instance.lobbyMusicSavedTime = lobbyBackgroundMusicSource.time + volumeTweenerFadeOutTime;
		}
	}
	
	/// <summary>
	/// Hides the loading container after the optional delay, brings the music back and, one second
	/// later, runs the post-show work.
	/// </summary>
	public IEnumerator HideLoadingScreen(float delay = 0)
	{
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}
		
		lobbyLoadingAnimationController.HideLoadingContainer (true);
		FadeInLobbyMusic ();
		
		yield return new WaitForSeconds (1.0f);

		LobbyViewDidLoadAndShow();
	}

	void LobbyViewDidLoadAndShow(){

		// The popup queue, rate-app check, alerts and tournament views are only triggered once the
		// lobby is visible.
		IZSingleton<SlotSelectionController>.Instance.FillPopupQueue();
		GlobalPopups.ShowRateAppPopupIfNecessary ();
		
		// Added here and removed in OnDestroy, so OnAlertAcceptedSuccess only fires after the
		// lobby has been shown.
		IZSingleton<UserManager>.Instance.alertHelper.acceptedAlertDelegates.Add(this);
		IZSingleton<UserManager>.Instance.alertHelper.UpdateAlertsAndShowPopups ();

		// update tournament view
		if (tournamentViewController != null) {
			tournamentViewController.UpdateMyTournamentsView(false);
			tournamentViewController.UpdateAllTournamentsView (false);
		}
	}
	
	/// <summary>
	/// Accepted alerts can change the wallet, so the counters are refreshed with animation.
	/// </summary>
	public void OnAlertAcceptedSuccess(AcceptAlertResult result){

		UpdateUI(instant: false);
	}

	/// <summary>
	/// Finds list entries by GameObject name, which is unique because of the progressive prefix,
	/// removes and destroys the match, re-sorts the children and recenters.
	/// </summary>
	public void RemoveLobbyElement(GameObject expiredLobbyElement){

		for (int i=0; i< lobbyDepthManager.lobbyElements.Count ; i++) {

			if (expiredLobbyElement.name.Equals(lobbyDepthManager.lobbyElements[i].gameObject.name)) {
				lobbyDepthManager.lobbyElements.RemoveAt(i);
				DestroyImmediate(expiredLobbyElement, allowDestroyingAssets: false);

				// do the initial sort
				lobbyElementsWrapper.SortAlphabetically();
				// do the initial sort
				UICenterOnChild center = lobbyElementsWrapper.GetComponent <UICenterOnChild>();
				// Recenters on the element that took the removed one's place, or on the new last
				// element when the last was removed; e.g. removing index 7 of 8 centers the new
				// index 6.
				center.CenterOn(lobbyDepthManager.lobbyElements [Mathf.Min (i, lobbyDepthManager.lobbyElements.Count - 1)].transform);
			}

		}
	}
	
	/// <summary>
	/// Stores the centered element's machine type, not its index, so InstantiateLobbyElements can
	/// find the same machine even after the sort order has changed.
	/// </summary>
	public void SaveLobbyState(){
		// save the current lobby element since is the last time we sure are in the lobby
		UICenterOnChild center = lobbyElementsWrapper.GetComponent <UICenterOnChild>();
		if (center != null) {
			for (int i =0 ;i < lobbyDepthManager.lobbyElements.Count; i++) {
				if (center.centeredObject == lobbyDepthManager.lobbyElements[i].gameObject) {
	                Debug.LogWarning("SAVING MACHINE TYPE: " + (int)lobbyDepthManager.lobbyElements[i].gameObject.GetComponent<LobbyElement>().machineType);
					IZSingleton<UserManager>.Instance.currentUser.lastLobbyFocusElement = (int)lobbyDepthManager.lobbyElements[i].gameObject.GetComponent<LobbyElement>().machineType;
					break;
				}
			}
		} else {
			Debug.LogWarning("CenterOnChild component is missing");
		}
	}

	/// <summary>
	/// Called just before a machine's walk-in starts: the touch blocker and alert suppression
	/// follow finalStateZoomed, and the tournament view and wheel container are closed so nothing
	/// sits over a zoomed machine.
	/// </summary>
	public void LobbyElementWalkInAnimationWillStart(LobbyElement element, bool finalStateZoomed){
		// activate UITouchPreventingWidget if the animation will stop zoomed in
		UITouchPreventingWidget.SetActive((finalStateZoomed) ? true : false);

		if (tournamentViewController.isOpen) {
			tournamentViewController.CloseContainer();
		}

		// Alert popups are allowed again only when the walk-in ends zoomed out.
		IZSingleton<UserManager>.Instance.alertHelper.canShowAlertPopups = !finalStateZoomed;

		if (wheelContainerOpen) {
			CloseWheelContainer();
		}
	}
	
	/// <summary>
	/// On zooming in, saves the remaining free-spin countdown so UpdateWheelUI can resume it on
	/// return, then fades the top bar. A missing topBarTweenAlpha aborts the whole handler,
	/// including the touch-blocker update.
	/// </summary>
	public void LobbyElementWalkInAnimationStarted(LobbyElement element, bool finalStateZoomed){
	
		if (topBarTweenAlpha == null) {
			Debug.LogError("topBarTweenAlpha is null");
			return;
		}
		
		if (finalStateZoomed) {
			
			if (!IZSingleton<UserManager>.Instance.currentUser.FreeSpinGranted &&
				freeSpinsCountdown.IsCoundownRunning ()) {
				
				// Saves the remaining milliseconds and the moment they were taken; UpdateWheelUI
				// later subtracts the time elapsed since then.
				IZSingleton<UserManager>.Instance.currentUser.freeSpinTimerStartTime = DateTime.Now;
				IZSingleton<UserManager>.Instance.currentUser.TimeInMilisecondsUntilWheelFreeSpin = Convert.ToInt32 (freeSpinsCountdown.GetMillisecondsToCountDownEnd ());
				Debug.Log ("Saving countdown to TimeInMilisecondsUntilWheelFreeSpin = " + IZSingleton<UserManager>.Instance.currentUser.TimeInMilisecondsUntilWheelFreeSpin);
			}
		}

		// activate UITouchPreventingWidget if the animation will stop zoomed in
		UITouchPreventingWidget.SetActive((finalStateZoomed) ? true : false);

		Debug.LogWarning ("LobbyElementWalkInAnimationStarted");
		// Starting from the current alpha lets a reversed walk-in fade back smoothly without
		// jumping; the target is 0 when zooming in and 1 when zooming out.
		topBarTweenAlpha.SetStartToCurrentValue ();
		topBarTweenAlpha.to = (finalStateZoomed) ? 0 : 1;
		topBarTweenAlpha.ResetToBeginning ();
		topBarTweenAlpha.PlayForward ();
	}
	
	/// <summary>
	/// Ends stable rotation once the minimum spin time has passed, the server request is no longer
	/// pending and, if a result exists, the wheel is within 180 degrees of the winning slot. This
	/// lets stable rotation end before its tween finishes.
	/// </summary>
	void Update()
	{
		if (spinPhase == SpinPhase.StableRotation && !loadingSpinAndCollect) {
			TimeSpan t = DateTime.Now - lastSpinStartTime;
			double diffInMilliSeconds = t.TotalMilliseconds;
			if (diffInMilliSeconds > wheelSpinMinDurationInMillis) {
				if (bonusWheelSpinAndCollectResult != null) {
                    // stop the wheel when we arrive to the correct one
					int indexWinning = bonusWheelSpinAndCollectResult.resultWheelItem.order;
					// Both angles get +360 before comparing. For example, a container at 30
					// degrees gives 390; a wheel at 100 degrees gives 460; the gap is 70, so the
					// phase ends.
					float targetAngle = wheelLabelContainers[indexWinning].transform.localEulerAngles.z + 360;
					if (Mathf.Abs(wheel.transform.localEulerAngles.z + 360 - targetAngle) > 180)
                    {
						return;
					}
                    SpinPhaseEnded();
                }
				else {
					// With no result the phase still ends; the deceleration then lands on a random
					// slot and ConsumeSpinAndCollectUpdatingUI returns false, which refunds the
					// spin.
					Debug.LogError("Spin stable rotation ended with no bonusWheelSpinAndCollectResult");
					SpinPhaseEnded ();
				}
			}
		}
	}
	
	/// <summary>
	/// Wheel items come from the current user, so labels and the wheelID sent to the server follow
	/// the user's data.
	/// </summary>
	private BonusWheelItems BonusWheelItems(){
		return IZSingleton<UserManager>.Instance.currentUser.bonusWheelItems;
	}

	/// <summary>
	/// Shows the wallet's spin count rounded to an int. If an earlier count-up has not reached its
	/// target, the label is first snapped to that target and the new count-up starts from there.
	/// </summary>
	public void UpdateWheelSpins(bool instant)
	{
		if (wheelSpinsParams == null) {
			wheelSpinsParams = new LabelAnimationParams();
		}
		
		int newAmount = (int)Mathf.Round(IZSingleton<UserManager>.Instance.currentUser.wallet.spins);
		
		// A shown value that differs from the target means a count-up has not yet finished.
		bool labelHasWrongStartingValue = !(wheelSpinsParams.shownValue == wheelSpinsParams.targetValue);
		
		// Runs on a new amount, or on an instant update while a count-up is unfinished, so an
		// instant call always leaves the label exact.
		if (wheelSpinsParams.targetValue != newAmount || (labelHasWrongStartingValue && instant)){
			
			// check if the current counter value animation has finished
			if (labelHasWrongStartingValue){
				StopCoroutine("TweenWheelSpinsNumber");
				wheelSpins.text = StringUtils.FormatNumberToString(wheelSpinsParams.targetValue);
				wheelSpinsParams.shownValue = wheelSpinsParams.targetValue;
			}
			
			wheelSpinsParams.targetValue = newAmount;
			
			if (instant) {
				wheelSpins.text = StringUtils.FormatNumberToString(wheelSpinsParams.targetValue);
				UpdateSpinsAmountLabelVisibility(wheelSpinsParams.targetValue);
				wheelSpinsParams.shownValue = wheelSpinsParams.targetValue;
			} else {

				// Duration is span times animationSpeed, capped at animationMaxTime; e.g. a span
				// of 500 with speed 0.002 gives 1 s, unless the cap is lower.
				var spanValue = Mathf.Abs(wheelSpinsParams.targetValue - wheelSpinsParams.shownValue);
				float tweenDuration = wheelSpinsParams.animationSpeed;
				
				// Visibility follows the starting value during the count-up; TweenWheelSpinsNumber
				// sets it for the final value when it ends.
				UpdateSpinsAmountLabelVisibility(wheelSpinsParams.shownValue);
				StartCoroutine(TweenWheelSpinsNumber(wheelSpinsParams.shownValue, wheelSpinsParams.targetValue, Mathf.Min(spanValue*tweenDuration, wheelSpinsParams.animationMaxTime)));
			}
		}
	}
	
	private void UpdateSpinsAmountLabelVisibility(float amount) {
		if (amount == 0) {
			wheelSpins.enabled = false;
			wheel0SpinsLabel.SetActive(true);
		} else {
			wheelSpins.enabled = true;
			wheel0SpinsLabel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Counts the spin label from start to end over duration seconds, writing the rounded value and
	/// shownValue each frame. Once the interpolated offset passes the span it writes the exact end
	/// value.
	/// </summary>
	public IEnumerator TweenWheelSpinsNumber(float numberToBeginWith, float numberToReach, float duration)
	{
		if (numberToReach != numberToBeginWith) {
			
			float spanToTween = numberToReach - numberToBeginWith;
			
			float t = 0;
			float i = 0;
			while (t < 1)
			{
				t += Time.deltaTime / duration;
				i = t * spanToTween;
				// this should do the job for the cases when we either increase or decrease
				if ((i >= spanToTween && numberToReach > numberToBeginWith) || (i <= spanToTween && numberToReach < numberToBeginWith)) {
					i = numberToReach;
					break;
				}
				
				int currentValue = (int)Mathf.Round(numberToBeginWith + i);
				wheelSpins.text = StringUtils.FormatNumberToString(currentValue);
				wheelSpinsParams.shownValue = currentValue;
				
				yield return null;
			}
		}
		
		// The end value is written here, and zero spins swap in the separate zero-spins object.
		wheelSpins.text = StringUtils.FormatNumberToString(numberToReach);
		UpdateSpinsAmountLabelVisibility(numberToReach);
	}

	/// <summary>
	/// Same snap-and-retarget pattern as the spin counter, applied to experience within the current
	/// level; the slider shows how far the value is between the level's fromXP and toXP.
	/// </summary>
	public void UpdateUserExperience(bool instant){
		
		if (userExperienceParams == null) {
			userExperienceParams = new LabelAnimationParams();
		}
		
		Level currentLevel = IZSingleton<UserManager>.Instance.XPLevels.levelsDictionary[IZSingleton<UserManager>.Instance.currentUser.GetUserLevel()];
		float experiencePercentage = IZSingleton<UserManager>.Instance.currentUser.GetUserExperiencePercentage();
		
		long newAmount = IZSingleton<UserManager>.Instance.currentUser.GetUserExperience(currentLevel, experiencePercentage);
		
		bool labelHasWrongStartingValue = !(userExperienceParams.shownValue == userExperienceParams.targetValue);
		
		if (userExperienceParams.targetValue != newAmount || (labelHasWrongStartingValue && instant)){
			// check if the current counter value animation has finished
			if (labelHasWrongStartingValue){
				StopCoroutine("TweenUserExperienceNumber");
				userExperienceLabel.text = GetUserExperienceString (userExperienceParams.targetValue);
				// Slider fraction of the level range, e.g. fromXP 1000, toXP 3000 and 2000
				// experience give 0.5.
				userExperienceSlider.value = (userExperienceParams.targetValue-currentLevel.fromXP)/(currentLevel.toXP - currentLevel.fromXP);
				userExperienceParams.shownValue = userExperienceParams.targetValue;
			}
			
			userExperienceParams.targetValue = newAmount;
			
			if (instant) {
				userExperienceLabel.text = GetUserExperienceString (userExperienceParams.targetValue);
				userExperienceSlider.value = (userExperienceParams.targetValue-currentLevel.fromXP)/(currentLevel.toXP - currentLevel.fromXP);
				userExperienceParams.shownValue = userExperienceParams.targetValue;
			} else {
				var spanValue = Mathf.Abs(userExperienceParams.targetValue - userExperienceParams.shownValue);
				float tweenDuration = userExperienceParams.animationSpeed;
				
				StartCoroutine(TweenUserExperienceNumber(userExperienceParams.shownValue, userExperienceParams.targetValue, Mathf.Min(spanValue*tweenDuration, userExperienceParams.animationMaxTime)));
			}
		}
	}
	
	/// <summary>
	/// The level is read once at the start, so the slider range stays fixed even if the level
	/// changes mid count-up.
	/// </summary>
	public IEnumerator TweenUserExperienceNumber(float numberToBeginWith, float numberToReach, float duration)
	{
		Level currentLevel = IZSingleton<UserManager>.Instance.XPLevels.levelsDictionary[IZSingleton<UserManager>.Instance.currentUser.GetUserLevel()];
		
		if (numberToReach != numberToBeginWith) {
			
			float spanToTween = numberToReach - numberToBeginWith;
			
			float t = 0;
			float i = 0;
			while (t < 1)
			{
				t += Time.deltaTime / duration;
				i = t * spanToTween;
				
				if ((i >= spanToTween && numberToReach > numberToBeginWith) || (i <= spanToTween && numberToReach < numberToBeginWith)) {
					i = numberToReach;
					break;
				}
				
				float currentValue = numberToBeginWith + i;
				userExperienceLabel.text = GetUserExperienceString(currentValue);
				userExperienceSlider.value = (currentValue - currentLevel.fromXP)/(currentLevel.toXP - currentLevel.fromXP);
				
				userExperienceParams.shownValue = currentValue;
				
				yield return null;
			}
		}
		
		// The final label uses the end value rounded to a long, while the slider uses the
		// unrounded value.
		userExperienceLabel.text = GetUserExperienceString((long)Mathf.Round(numberToReach));
		userExperienceSlider.value = (numberToReach - currentLevel.fromXP)/(currentLevel.toXP - currentLevel.fromXP);
	}
	
	/// <summary>
	/// Formats the given experience followed by "/" and the current level's toXP.
	/// </summary>
	public string GetUserExperienceString(float actualExperience){
		Level currentLevel = IZSingleton<UserManager>.Instance.XPLevels.levelsDictionary[IZSingleton<UserManager>.Instance.currentUser.GetUserLevel()];
		
		float currentUserExperience = actualExperience;

		string result = StringUtils.FormatNumberToString(currentUserExperience);
		result += "/" + StringUtils.FormatNumberToString ((float)currentLevel.toXP);
		return result;
	}
	
	public void UpdateUserLevel(){
		userLevelLabel.text = IZSingleton<UserManager>.Instance.currentUser.appProgress.levelNumber.ToString();
	}
	
	/// <summary>
	/// Same snap-and-retarget pattern for golds, using the wallet value rounded to an int.
	/// </summary>
	public void UpdateUserGolds(bool instant){
		if (goldsAnimationParams == null) {
			goldsAnimationParams = new LabelAnimationParams();
		}
		
		int newAmount = (int)Mathf.Round(IZSingleton<UserManager>.Instance.currentUser.wallet.golds);
		
		bool labelHasWrongStartingValue = !(goldsAnimationParams.shownValue == goldsAnimationParams.targetValue);
		
		if (goldsAnimationParams.targetValue != newAmount || (labelHasWrongStartingValue && instant)){
			
			// check if the current counter value animation has finished
			if (labelHasWrongStartingValue){
				StopCoroutine("TweenUserGoldsNumber");
				goldsLabel.text = StringUtils.FormatNumberToString(goldsAnimationParams.targetValue);
                goldsAnimationParams.shownValue = goldsAnimationParams.targetValue;
			}
			
			goldsAnimationParams.targetValue = newAmount;
			
			if (instant) {
				goldsLabel.text = StringUtils.FormatNumberToString(goldsAnimationParams.targetValue);
				goldsAnimationParams.shownValue = goldsAnimationParams.targetValue;
			} else {
				var spanValue = Mathf.Abs(goldsAnimationParams.targetValue - goldsAnimationParams.shownValue);
				float tweenDuration = goldsAnimationParams.animationSpeed;
				
				StartCoroutine(TweenUserGoldsNumber(goldsAnimationParams.shownValue, goldsAnimationParams.targetValue, Mathf.Min(spanValue*tweenDuration, goldsAnimationParams.animationMaxTime)));
			}
		}
	}
	
	public IEnumerator TweenUserGoldsNumber(float numberToBeginWith, float numberToReach, float duration)
	{
		if (numberToReach != numberToBeginWith) {
			
			float spanToTween = numberToReach - numberToBeginWith;
			
			float t = 0;
			float i = 0;
			while (t < 1)
			{
				t += Time.deltaTime / duration;
				i = t * spanToTween;
				
				if ((i >= spanToTween && numberToReach > numberToBeginWith) || (i <= spanToTween && numberToReach < numberToBeginWith)) {
					i = numberToReach;
					break;
				}
				
				int currentValue = (int)Mathf.Round(numberToBeginWith + i);
				goldsLabel.text = StringUtils.FormatNumberToString(currentValue);
				
				goldsAnimationParams.shownValue = currentValue;
				
				yield return null;
			}
		}
		
		goldsLabel.text = StringUtils.FormatNumberToString(numberToReach);
	}
	
	/// <summary>
	/// Same pattern for coins, with the target rounded to a long.
	/// </summary>
	public void UpdateUserCoins(bool instant){
		
		if (coinsAnimationParams == null) {
			coinsAnimationParams = new LabelAnimationParams();
		}
		
		long newAmount = (long)Mathf.Round(IZSingleton<UserManager>.Instance.currentUser.wallet.chips);
		
		bool labelHasWrongStartingValue = !(coinsAnimationParams.shownValue == coinsAnimationParams.targetValue);
		
		if (coinsAnimationParams.targetValue != newAmount || (labelHasWrongStartingValue && instant)){
			
			// check if the current counter value animation has finished
			if (labelHasWrongStartingValue){
				StopCoroutine("TweenUserCoinsNumber");
				coinsLabel.text = StringUtils.FormatNumberToString(coinsAnimationParams.targetValue);
				coinsAnimationParams.shownValue = coinsAnimationParams.targetValue;
			}
			
			coinsAnimationParams.targetValue = newAmount;
			
			if (instant) {
				coinsLabel.text = StringUtils.FormatNumberToString(coinsAnimationParams.targetValue);
				coinsAnimationParams.shownValue = coinsAnimationParams.targetValue;
			} else {
				var spanValue = Mathf.Abs(coinsAnimationParams.targetValue - coinsAnimationParams.shownValue);
				float tweenDuration = coinsAnimationParams.animationSpeed;
				
				StartCoroutine(TweenUserCoinsNumber(coinsAnimationParams.shownValue, coinsAnimationParams.targetValue, Mathf.Min(spanValue*tweenDuration, coinsAnimationParams.animationMaxTime)));
			}
		}
	}
	
	/// <summary>
	/// The running value is rounded to a long before display; shownValue tracks it so an
	/// interrupted count-up can restart from what is on screen.
	/// </summary>
	public IEnumerator TweenUserCoinsNumber(float numberToBeginWith, float numberToReach, float duration)
	{
		if (numberToReach != numberToBeginWith) {
			
			float spanToTween = numberToReach - numberToBeginWith;
			
			float t = 0;
			float i = 0;
			while (t < 1)
			{
				t += Time.deltaTime / duration;
				i = t * spanToTween;
				
				if ((i >= spanToTween && numberToReach > numberToBeginWith) || (i <= spanToTween && numberToReach < numberToBeginWith)) {
					i = numberToReach;
					break;
				}
				
				long currentValue = (long)Mathf.Round(numberToBeginWith + i);
				coinsLabel.text = StringUtils.FormatNumberToString(currentValue);
				
				coinsAnimationParams.shownValue = currentValue;
				
				yield return null;
			}
		}
		
		coinsLabel.text = StringUtils.FormatNumberToString(numberToReach);
	}
	
	/// <summary>
	/// Sets the multiplied win label in the win popup. Unlike the other counters, an animated
	/// update always counts from 0, but its duration is still based on the gap from the previous
	/// shown value.
	/// </summary>
	public void UpdateWheelWinPopupWinAmount(bool instant, float winAmount){
	
		if (wheelWinAmountParams == null) {
			wheelWinAmountParams = new LabelAnimationParams();
		}
		
		UILabel winAmountLabel = winPopupMultipliedWinAmountLabel;
		
		int newAmount = (int)Mathf.Round(winAmount);
		
		bool labelHasWrongStartingValue = !(wheelWinAmountParams.shownValue == wheelWinAmountParams.targetValue);
		
		if (wheelWinAmountParams.targetValue != newAmount || (labelHasWrongStartingValue && instant)){
			
			// check if the current counter value animation has finished
			if (labelHasWrongStartingValue){
				StopCoroutine("TweenWheelWinPopupNumber");
				winAmountLabel.text = StringUtils.FormatNumberToString(wheelWinAmountParams.targetValue);
				wheelWinAmountParams.shownValue = wheelWinAmountParams.targetValue;
			}
			
			wheelWinAmountParams.targetValue = newAmount;
			
			if (instant) {
				winAmountLabel.text = StringUtils.FormatNumberToString(wheelWinAmountParams.targetValue);
				wheelWinAmountParams.shownValue = wheelWinAmountParams.targetValue;
				// An instant update also clears animatingWheelWinAmount, so the win sequence is no
				// longer considered active.
				animatingWheelWinAmount = false;
			} else {
				var spanValue = Mathf.Abs(wheelWinAmountParams.targetValue - wheelWinAmountParams.shownValue);
				float tweenDuration = wheelWinAmountParams.animationSpeed;
				
				animatingWheelWinAmount = true;
				StartCoroutine(TweenWheelWinPopupNumber(0, wheelWinAmountParams.targetValue, Mathf.Min(spanValue*tweenDuration, wheelWinAmountParams.animationMaxTime)));
			}
		}
	}

	/// <summary>
	/// Counts the popup win label up, but only while wheelWinAnimationEnded is false. A tap that
	/// ends the animation jumps straight to the final value and clears animatingWheelWinAmount.
	/// </summary>
	public IEnumerator TweenWheelWinPopupNumber (float numberToBeginWith, float numberToReach, float duration) {

		UILabel label = winPopupMultipliedWinAmountLabel;

		if (numberToReach != numberToBeginWith && !wheelWinAnimationEnded) {

			float spanToTween = numberToReach - numberToBeginWith;
			
			float t = 0;
			float i = 0;
			while (t < 1 && !wheelWinAnimationEnded)
			{
				t += Time.deltaTime / duration;
				i = t * spanToTween;
				
				if ((i >= spanToTween && numberToReach > numberToBeginWith) || (i <= spanToTween && numberToReach < numberToBeginWith)) {
					i = numberToReach;
					break;
				}
				
				int currentValue = (int)Mathf.Round(numberToBeginWith + i);
				label.text = StringUtils.FormatNumberToString(currentValue);

				wheelWinAmountParams.shownValue = currentValue;

				yield return null;
			}
		}
		
		label.text = StringUtils.FormatNumberToString(numberToReach);
		animatingWheelWinAmount = false;
	}

	/// <summary>
	/// Fills the win popup from a result: base amount, multiplier text and description, and an
	/// optional special multiplier. It then either prepares the big-hit sequence or starts the
	/// animated multiplied amount.
	/// </summary>
	private void UpdateWinPopup(SpinAndCollectResult result){
		
		int winAmountToDisplayInt = (int)Mathf.Round(result.resultWheelItem.amount);
		winPopupWinAmountLabel.text = StringUtils.FormatNumberToString(winAmountToDisplayInt);
		winPopupWinMultiplayerLabel.text = "X " + result.multiplier;
		winPopupMultiplayerExplanationLabel.text = result.multiplierDescription;

		// The special multiplier label and icon are shown only when specialMultiplier is above 1.
		bool notMuliplying = result.specialMultiplier > 1;
		winPopupSpecialMultiplayerLabel.text = "X " + result.specialMultiplier;
		winPopupSpecialMultiplayerContainer.gameObject.SetActive (notMuliplying);
		winPopupSpecialMultiplierImg.gameObject.SetActive (notMuliplying);

		winAmountToDisplayInt = (int)Mathf.Round(result.multipliedWinAmount);
		// A BigWin leaves the multiplied label blank and drops the params, so the instant update
		// in WheelBigHitAnimationFinished builds fresh ones and writes the amount.
		if (result.WinningType == BonusWheelWinningType.BigWin) {
			winPopupMultipliedWinAmountLabel.text = string.Empty;
			wheelWinAmountParams = null;
			wheelBigHitCoinsAmount = winAmountToDisplayInt;
			shouldStartWheelBigHitAnimation = true;
		}
		else {
			this.shouldStartWheelBigHitAnimation = false;
			UpdateWheelWinPopupWinAmount (false, winAmountToDisplayInt);
		}
	}
	
	/// <summary>
	/// Updates the spin count label and the next-free-spin timer. When no free spin is granted, no
	/// spin is running and the countdown is stopped, it restarts the countdown from the saved
	/// remaining time minus the time since it was saved.
	/// </summary>
	private void UpdateWheelUI(){
	
		int numberOfSpins = (int)IZSingleton<UserManager>.Instance.currentUser.wallet.spins;
        spinsLeftAmountLabel.text = numberOfSpins.ToString();

		// The timer label is shown only with no spins left and no spin taken in this session.
		bool showingNextFreeSpinTimerLabel = (numberOfSpins <= 0 && !IZSingleton<UserManager>.Instance.currentUser.dirtySpinNumber);
		
		User user = IZSingleton<UserManager>.Instance.currentUser;

		if (user.FreeSpinGranted == false && !spinInProgress && !freeSpinsCountdown.IsCoundownRunning()
		) {
			nextFreeSpinTimerLabel.text = string.Empty;
			
			if (user.freeSpinTimerStartTime == null) {
				// A missing start time is set to now, so the saved remaining time is used in full.
				user.freeSpinTimerStartTime = DateTime.Now;
            }

			// For example, 600,000 ms saved with 240,000 ms elapsed leaves 360,000; more elapsed
			// time than saved is clamped to 0 below.
			long millisecondsTimeDifferenceFromStart = Convert.ToUInt32((DateTime.Now - user.freeSpinTimerStartTime.Value).TotalMilliseconds);
			long correctRemainingCountdownMilliseconds = user.TimeInMilisecondsUntilWheelFreeSpin - millisecondsTimeDifferenceFromStart;
			
			if (correctRemainingCountdownMilliseconds < 0) {
				correctRemainingCountdownMilliseconds = 0;
			}
			
			Debug.LogWarning("starting freeSpinsCountdown, remaining millis: " + correctRemainingCountdownMilliseconds + " millisecondsTimeDifferenceFromStart: " + millisecondsTimeDifferenceFromStart);
			
			// FreeSpinCountdownEnded receives whether the countdown ran out.
			freeSpinsCountdown.StartCountdown(correctRemainingCountdownMilliseconds, end => FreeSpinCountdownEnded(end));
		}

		// A finished countdown hides the timer labels even when they would otherwise show.
		if (freeSpinsCountdown.GetMillisecondsToCountDownEnd() <= 0) {
			showingNextFreeSpinTimerLabel = false;
		}

		nextFreeSpinTimerLabel.enabled = showingNextFreeSpinTimerLabel;
		nextFreeSpinTimerTitleLabel.enabled = showingNextFreeSpinTimerLabel;
	}
	
	/// <summary>
	/// Clears the start time so the next UpdateWheelUI starts timing again from now. Only a
	/// countdown that ran out, with GrantFreeSpin returning true, adds a spin and animates the
	/// label.
	/// </summary>
	private void FreeSpinCountdownEnded(bool reachedTheEnd) {
		User user = IZSingleton<UserManager>.Instance.currentUser;
		user.freeSpinTimerStartTime = null;
		
		if (reachedTheEnd && user.GrantFreeSpin()) {
			UpdateWheelUI();
			UpdateWheelSpins(instant: false);
			Debug.Log("FreeSpinCountdownEnded adding a spin to the user");
		}
		else {
			Debug.Log("FreeSpinCountdownEnded not reaching the end");
		}
	}
	
	/// <summary>
	/// True only when no spin or initial spin is running, i.e. the phase is InitialPosition and no
	/// wheel tween is playing.
	/// </summary>
	private bool IsWheelReadyToSpin(){
		if (spinPhase != SpinPhase.InitialPosition) {
			return false;
		}
		
		return !animatingWheel;
	}
	
	/// <summary>
	/// Opens or closes the win popup after a delay, skipping when it is already in that state or
	/// animating.
	/// </summary>
	private IEnumerator DelayedCloseToggleWinPopup(bool open, float delay = 0.1f) {
		if (delay > 0){
			yield return new WaitForSeconds (delay);
		}
		
		if (wheelWinPopupOpen != open && !animatingWheelWinPopup){
			AnimateWheelWinPopup(open);
		}
	}
	
	/// <summary>
	/// A tap is handled in strict order: skip a running win animation, close an open popup, ignore
	/// while anything is still animating, open the paywall on zero spins, otherwise start a spin.
	/// Only the last case spends a spin.
	/// </summary>
	public void SpinWheel(){
		
		// stop animation case
		if (wheelWinAnimationActive && !wheelWinAnimationEnded) {
			Debug.Log ("stopping win animation");
			// Ending the animation stops the count-up; the popup closes 0.15 s later.
			wheelWinAnimationEnded = true;
			StartCoroutine(DelayedCloseToggleWinPopup(false, 0.15f));
			return;
		}

		// close wheel win popup case
		if (wheelWinPopupOpen) {
			if (animatingWheelWinPopup) {
				Debug.Log ("the wheel win popup is closing");
				return;
			}
			else {
				CloseWheelWinPopup();
			}
			return;
		}

		// check if any animation is still running
		if (wheelWinAnimationActive) {
			Debug.Log("the wheel win animation is still active");
			return;
		}

		// Blocks taps during a spin, or while the initial spin plays after opening the container.
		if (!IsWheelReadyToSpin()) {
			Debug.Log("the wheel is not ready to spin yet or it's already spinning");
			return;
		}

		// check that the user has spins left
		if (IZSingleton<UserManager>.Instance.currentUser.wallet.spins <= 0) {
			Debug.LogWarning("the user has 0 spins left");
			// With no spins the paywall opens on its spins tab.
			IZSingleton<PaywallManager>.Instance.paywallStatusPreselected = PaywallTab.Spins;
			OpenPaywallPopup();
			return;
		}
		
		Debug.Log ("Starting spin (0), the user has " + IZSingleton<UserManager>.Instance.currentUser.wallet.spins + " spins");
		IZSingleton<UserManager>.Instance.currentUser.ResetFreeSpinGranted();
		spinInProgress = true;
		
		// The spin is taken from the local wallet before the server answers; WheelSpinFailed gives
		// it back if the result is missing or unsuccessful.
		IZSingleton<UserManager>.Instance.currentUser.wallet.spins--;
		// Marks the spin count as changed, which keeps UpdateWheelUI from showing the free-spin
		// timer.
		IZSingleton<UserManager>.Instance.currentUser.dirtySpinNumber = true;
		UpdateUI(true);
		Debug.Log ("Starting spin (1), the user now has " + IZSingleton<UserManager>.Instance.currentUser.wallet.spins + " spins left");

		// Start time for the minimum stable-rotation duration checked in Update.
		lastSpinStartTime = DateTime.Now;
		SetupSpin();
		StartSpinProcess();
	}
	
	/// <summary>
	/// Prepares the three spin tweeners from the wheel's current angle: a one-shot acceleration
	/// turn, a looping constant turn, and a one-shot deceleration whose end angle is set later. It
	/// also clears the win amounts from the last spin.
	/// </summary>
	private void SetupSpin(){
	
		float currentSpinValue = wheel.transform.localEulerAngles.z;
		
		accelerationSpinTweener.steeperCurves = true;
		accelerationSpinTweener.from = new Vector3 (0f, 0f, currentSpinValue);
		// Rotation runs towards negative angles; e.g. at 90 degrees with 720 degrees of
		// acceleration the tween goes from 90 to -630.
		accelerationSpinTweener.to = new Vector3 (0f, 0f, currentSpinValue - accelerationRotationAmount);
		accelerationSpinTweener.tweenGroup = (int)SpinPhase.Acceleration;
		accelerationSpinTweener.ResetToBeginning();

		accelerationSpinTweener.style = UITweener.Style.Once;
		accelerationSpinTweener.duration = accelerationSpinDuration;
		
		// setup the constant rotation
		constantSpeedSpinTweener.from = new Vector3 (0f, 0f, currentSpinValue);
		constantSpeedSpinTweener.ResetToBeginning();
		constantSpeedSpinTweener.from = accelerationSpinTweener.to;
		constantSpeedSpinTweener.to = new Vector3 (0f, 0f, currentSpinValue - 360);
		constantSpeedSpinTweener.tweenGroup = (int)SpinPhase.StableRotation;

		constantSpeedSpinTweener.style = UITweener.Style.Loop;

		// setup the deceleration spins based on the chosen angle
		decelerationSpinTweener.from = new Vector3 (0f, 0f, currentSpinValue);
		decelerationSpinTweener.ResetToBeginning();

		decelerationSpinTweener.tweenGroup = (int)SpinPhase.Deceleration;

		decelerationSpinTweener.style = UITweener.Style.Once;

		// Zeroing both values makes the next win count-up start from a label that already shows 0.
		if (wheelWinAmountParams != null) {
			winPopupWinAmountLabel.text = StringUtils.FormatNumberToString(0f);
			wheelWinAmountParams.shownValue = 0f;
			wheelWinAmountParams.targetValue = 0f;
		}
	}
	
	/// <summary>
	/// Starts the acceleration group with SpinPhaseEnded as its finish callback, then sends the
	/// server request, so the request runs while the wheel accelerates.
	/// </summary>
	private void StartSpinProcess(){
		
		if (spinPhase != SpinPhase.InitialPosition) {
			Debug.LogError("the wheel is not in the initial position phase");
			return;
		}
	
		animatingWheel = true;

		spinPhase = SpinPhase.Acceleration;
		spinPlayTween.tweenGroup = (int)SpinPhase.Acceleration;

		// setup the callback
		EventDelegate spinPhaseEnded = new EventDelegate (this, "SpinPhaseEnded");
		spinPlayTween.onFinished = new List<EventDelegate> () { spinPhaseEnded };
		spinPlayTween.gameObject.SetActive (true);
		spinPlayTween.Play (true);
		
		GetSpinAndCollectResult ();
	}
	
	/// <summary>
	/// Advances the spin state machine. After acceleration it starts a one-second constant turn.
	/// After stable rotation it aims the deceleration at the result's slot. After deceleration it
	/// applies the result, opens the win popup or refunds the spin, and returns to InitialPosition.
	/// </summary>
	private void SpinPhaseEnded(){
	
		Debug.Log("SpinPhaseEnded: "+spinPhase);
		
		float currentSpinValue = wheel.transform.localEulerAngles.z;
		
		switch (spinPhase) {
		case SpinPhase.Acceleration:
			spinPhase = SpinPhase.StableRotation;
			spinPlayTween.tweenGroup = (int)spinPhase;

			// set the duration to 1 second for now so we don't move too much
			constantSpeedSpinTweener.duration = 1f;

			// The constant turn covers 360 × constantRotationSpeed degrees in one second; e.g.
			// speed 2 gives 720 degrees.
			float constantSpinRotationAmount = 360*constantRotationSpeed;
			constantSpeedSpinTweener.from = new Vector3 (0f, 0f, currentSpinValue);
			constantSpeedSpinTweener.to = new Vector3 (0f, 0f, currentSpinValue - constantSpinRotationAmount);
			constantSpeedSpinTweener.ResetToBeginning();

			spinPlayTween.Play(true);
			break;
		case SpinPhase.StableRotation:

			// wait for the real spinner if we hurried too much here
			if (loadingSpinAndCollect) {
				Debug.Log("waiting for the server SpinAndCollect response");
				return;
			}

			if (bonusWheelSpinAndCollectResult == null || bonusWheelSpinAndCollectResult.resultStatus != StatusEnum.Success) {
				Debug.LogError("error with the bonusWheelSpinAndCollectResult: " + bonusWheelSpinAndCollectResult);
			}
			
			// Past the loading check, the phase moves on even when the result is missing or
			// failed.
			spinPhase = SpinPhase.Deceleration;
			spinPlayTween.tweenGroup = (int)spinPhase;

			constantSpeedSpinTweener.enabled = false;

			int targetIndex;
			// The result's item order picks the slot to land on; with no result a random slot is
			// used.
			if (bonusWheelSpinAndCollectResult != null) {
				targetIndex = bonusWheelSpinAndCollectResult.resultWheelItem.order;
			}
			else {
				targetIndex = UnityEngine.Random.Range(0, wheelLabelContainers.Count() - 1);
			}

			// For example, a container at 45 degrees with 2 deceleration spins gives -45 − 720 =
			// -765.
			float targetAngle = -wheelLabelContainers[targetIndex].transform.localEulerAngles.z - 360*decelerationSpinsAmount;
			
			// Raises the start by whole turns until it is no lower than the target, so the wheel
			// always turns towards negative angles; a start already above the target is left
			// unchanged.
			for (; currentSpinValue < targetAngle; currentSpinValue += 360) { }
			
			decelerationSpinTweener.steeperCurves = true;
			decelerationSpinTweener.duration = decelerationSpinDuration;
			decelerationSpinTweener.from = new Vector3 (0f, 0f, currentSpinValue);
			decelerationSpinTweener.to = new Vector3 (0f, 0f, targetAngle);
			decelerationSpinTweener.ResetToBeginning();
			
			spinPlayTween.Play(true);
			break;
		case SpinPhase.Deceleration:
			animatingWheel = false;
			spinInProgress = false;
			
			// Cleared before the result is consumed, because the win count-up started inside
			// ConsumeSpinAndCollectUpdatingUI stops at once while this flag is true.
			wheelWinAnimationEnded = false;

			// Read before consuming, because ConsumeSpinAndCollectUpdatingUI sets the stored
			// result to null.
			bool isBigWin = bonusWheelSpinAndCollectResult != null && bonusWheelSpinAndCollectResult.WinningType == BonusWheelWinningType.BigWin;

			bool successfullyReceivedSpinResults = ConsumeSpinAndCollectUpdatingUI();
			if (successfullyReceivedSpinResults) {
				if (ProfileSettingsManager.SoundsActive) {
					// play the final win sound
					if (isBigWin) {
						// play big win
						wheelSoundsSource.PlayOneShot (wheelBigWinSound);
					}
					else {
						wheelSoundsSource.PlayOneShot (wheelRegularWinSound);
					}
				}
				
				OpenWheelWinPopup();
			}
			else {
				wheelWinAnimationEnded = true;
				WheelSpinFailed();
			}
			
			// Back at InitialPosition, IsWheelReadyToSpin allows the next spin.
			spinPhase = SpinPhase.InitialPosition;
			break;
		default:
			Debug.LogWarning("Weird SpinPhaseEnded: "+spinPhase);
			break;
		}
	}
	
	/// <summary>
	/// Applies a successful spin result: fills the win popup, updates the user from the result, and
	/// refreshes the spin count and timer. It returns false without changes when the result is
	/// missing or failed.
	/// </summary>
	private bool ConsumeSpinAndCollectUpdatingUI(){
		
		if (bonusWheelSpinAndCollectResult == null) {
			Debug.LogError("ConsumeSpinAndCollectUpdatingUI called with null bonusWheelSpinAndCollectResult");
			return false;
		}
		
		if (bonusWheelSpinAndCollectResult.resultStatus != StatusEnum.Success) {
			Debug.LogError("ConsumeSpinAndCollectUpdatingUI called with invalid bonusWheelSpinAndCollectResult"+ bonusWheelSpinAndCollectResult);
			return false;
		}
		
		User user = IZSingleton<UserManager>.Instance.currentUser;
		
		// The popup is filled before the user is updated from the same result, so the popup shows
		// this spin's win.
		UpdateWinPopup(bonusWheelSpinAndCollectResult);
		
		user.UpdateWithSpinAndCollectResult(bonusWheelSpinAndCollectResult);
		// Cleared so the next spin waits for its own server result.
		bonusWheelSpinAndCollectResult = null;

		// stop the countdown when we get a free spin grant
		if (freeSpinsCountdown.IsCoundownRunning() &&
			freeSpinsCountdown.GetMillisecondsToCountDownEnd() < user.TimeInMilisecondsUntilWheelFreeSpin) {
			// If the updated free-spin time is longer than what the countdown has left, the
			// countdown is stopped without reaching the end. The cleared start time lets
			// UpdateWheelUI below restart it from the new value.
			freeSpinsCountdown.StopCountdown(reachedTheEnd: false);
			user.freeSpinTimerStartTime = null;
			Debug.LogWarning("ConsumeSpinAndCollectUpdatingUI resetting the free spin countdown");
		}
		
		UpdateWheelSpins(instant: true);
		UpdateWheelUI();
		
		return true;
	}
	
	/// <summary>
	/// Sets up the short turn played when the wheel opens: from a slot Length/5 positions ahead of
	/// a random slot, back to that random slot.
	/// </summary>
	private void SetupInitialSpin(){

		int randomIndex = UnityEngine.Random.Range(0, wheelLabelContainers.Length - 1);
		
		// get the target from the wheel value
		float targetAngle = -wheelLabelContainers[randomIndex].transform.localEulerAngles.z;
		
		// Length/5 is integer division; with 12 slots it gives 2, so random slot 3 starts from
		// slot 5.
		int randomStartIndex = (randomIndex + Mathf.RoundToInt (wheelLabelContainers.Length/5))%wheelLabelContainers.Length;
		float currentAngle = -wheelLabelContainers[randomStartIndex].transform.localEulerAngles.z; // to apply (from labelContainerIndex) // or (to labelContainerIndex - 1)
		
		Debug.Log("got: from " + currentAngle + " to:" + targetAngle);

		targetAngle += 360;
		currentAngle += 360;
		// adjust the targetAngle, it might not be always <= ?
		for (; currentAngle < targetAngle; currentAngle += 360) { }
		
		initialSpinTweener.from = new Vector3(0, 0, currentAngle);
		initialSpinTweener.to = new Vector3(0, 0, targetAngle);
		initialSpinTweener.ResetToBeginning();
		
		Debug.Log("SetupInitialSpin: from " + currentAngle + " ("+ randomStartIndex + ") to:" + targetAngle + " (" + randomIndex + ")");
	}
	
	/// <summary>
	/// Runs the turn set up by SetupInitialSpin; InitialWheelSpinFinished clears animatingWheel and
	/// puts the phase back to InitialPosition.
	/// </summary>
	private void RunInitialSpin(){
	
		animatingWheel = true;

		// setup the callback
		EventDelegate wheelInitialSpinFinished = new EventDelegate (this, "InitialWheelSpinFinished");
		initialSpinTweener.SetOnFinished(wheelInitialSpinFinished);
		
		initialSpinTweener.gameObject.SetActive (true);
		initialSpinTweener.Play (true);
	}
	
	/// <summary>
	/// Turns the wheel by one slot from currentWheelValueIndex to the next, wrapping to 0. If the
	/// wheel's real angle differs from the stored slot angle, the real angle is used as the start.
	/// </summary>
	public void SpinToNextValue(){
	
		Debug.Log("currentWheelValueIndex " + currentWheelValueIndex);
		
		float fromAngle = -wheelLabelContainers[currentWheelValueIndex].transform.localEulerAngles.z;
		if (fromAngle != wheel.transform.transform.rotation.eulerAngles.z) {
			Debug.LogWarning("from != wheel.transform.rotation: " + fromAngle + " != " + wheel.transform.localEulerAngles.z);
			fromAngle = wheel.transform.localEulerAngles.z;
		}
		
		currentWheelValueIndex = (currentWheelValueIndex + 1) % wheelLabelContainers.Length;
		
		float toAngle = -wheelLabelContainers[currentWheelValueIndex].transform.localEulerAngles.z;
		
		// Both angles are moved into (0, 360]; a start above the end then gets another 360 so the
		// tween does not jump backwards. For example, from 330 to 30 becomes 690 to 30.
		if (fromAngle <= 0){
			fromAngle += 360;
		}
		
		if (toAngle <= 0){
			toAngle += 360;
		}
		
		if (fromAngle > toAngle) {
			fromAngle += 360;
		}
		
		Debug.Log("SpinToNextValue: from " + fromAngle + " to:" + toAngle);
		
		initialSpinTweener.from = new Vector3(0, 0, fromAngle);
		initialSpinTweener.to = new Vector3(0, 0, toAngle);
		initialSpinTweener.ResetToBeginning();
		initialSpinTweener.Play(true);
	}
	
	private void InitialWheelSpinFinished(){
		animatingWheel = false;
		
		spinPhase = SpinPhase.InitialPosition;
	}
	
	/// <summary>
	/// Closing through the toggle also shows any pending alerts, which the wheel may have held
	/// back.
	/// </summary>
	public void ToggleWheelContainer(){
		bool open = !wheelContainerOpen;
		if (open) {
			OpenWheelContainer();
		}
		else {
			CloseWheelContainer();

			IZSingleton<UserManager>.Instance.alertHelper.UpdateAlertsAndShowPopups();
		}
	}
	
	/// <summary>
	/// Refused while a spin is running. Otherwise music tweens back to normal over one second,
	/// wheel arrow sounds are muted, and the container closes.
	/// </summary>
	public void CloseWheelContainer () {
		if (spinInProgress) {
			Debug.Log("cannot close while spinInProgress");
			return;
		}
		
		if (ProfileSettingsManager.MusicActive) {
			TweenVolume.Begin(gameObject, 1f, backgroundMusicVolumeNormal);
		}
		wheelSoundManager.canPlaySound = false;
		AnimateWheelContainer(open: false);
	}

	/// <summary>
	/// Closes the tournament view, lowers the music, and refreshes the labels instantly. The
	/// initial turn is set up before the container animates and runs along with it.
	/// </summary>
	public void OpenWheelContainer (){
		if (tournamentViewController.isOpen) {
			tournamentViewController.CloseContainer();
		}

		if (ProfileSettingsManager.MusicActive) {
			TweenVolume.Begin(gameObject, 1f, backgroundMusicVolumeReduced);
		}
		wheelSoundManager.canPlaySound = true;
		UpdateUI(instant: true);
		SetupInitialSpin();
		AnimateWheelContainer(open: true);
		RunInitialSpin();
	}
	
	/// <summary>
	/// Plays the open or close group. If the container is animating in the other direction, that
	/// tween object is deactivated and the new direction starts at once; a repeated request in the
	/// same direction is ignored.
	/// </summary>
	private void AnimateWheelContainer(bool open){
		if (animatingWheelContainer) {
			// we were already animating into the open, target, containerOpen is inverted
			if (open == wheelContainerOpen) {
				// just skip the animation to not wait for the next animation to happen
				wheelContainerPlayTween.gameObject.SetActive(false);
			}
			else {
				Debug.Log("the wheel container is already" + ((open) ? "opening":"closing"));
				return;
			}
		}
		
		// The container uses its own open/close group numbers.
		wheelContainerPlayTween.tweenGroup = (open) ? openWheelContainerTweenGroup : closeWheelContainerTweenGroup;
		
		animatingWheelContainer = true;
		// Holds the opposite state until the finish callback runs, e.g. true while closing, so the
		// reversal check above and other readers see the state being left.
		wheelContainerOpen = !open;

		// setup the callback
		EventDelegate wheelContainerMoved = new EventDelegate (this, (open) ? "WheelContainerOpened" : "WheelContainerClosed");
		// onFinished is replaced rather than appended, so only the callback for the latest
		// direction runs.
		wheelContainerPlayTween.onFinished = new List<EventDelegate> () { wheelContainerMoved };
		wheelContainerPlayTween.gameObject.SetActive (true);

		wheelContainerPlayTween.Play (true);

		if (!open && ProfileSettingsManager.SoundsActive) {
			wheelSoundsSource.PlayOneShot (wheelDisappearSound);
		}
	}
	
	/// <summary>
	/// After the container closes, the ad manager is told the bonus wheel is done and a closed
	/// event is sent.
	/// </summary>
	private void WheelContainerClosed(){
		wheelContainerOpen = false;
		animatingWheelContainer = false;

		IZSingleton<AdManager>.Instance.AfterBonusWheel ();

		Analytics.SendGenericEvent("bonuswheel.closed");
	}
	
	private void WheelContainerOpened(){
		wheelContainerOpen = true;
		animatingWheelContainer = false;
	}

	public void ToggleWheelPopup(){
		bool open = !wheelWinPopupOpen;
		if (open) {
			OpenWheelWinPopup();
		}
		else {
			CloseWheelWinPopup();
		}
	}
	
	/// <summary>
	/// Closing also refreshes the labels with animation, so the wallet change from the win counts
	/// up in the top bar.
	/// </summary>
	public void CloseWheelWinPopup () {
		AnimateWheelWinPopup(open: false);
		UpdateUI (instant: false);
	}

	public void OpenWheelWinPopup (){
		this.AnimateWheelWinPopup(open: true);
	}
	
	/// <summary>
	/// Same reversal rules as AnimateWheelContainer, for the win popup. Closing also marks the win
	/// animation ended and plays the prize-disappear sound when sounds are on.
	/// </summary>
	private void AnimateWheelWinPopup(bool open){
		if (animatingWheelWinPopup) {
			
			// we were already animating into the open, target, open is inverted
			if (open == wheelWinPopupOpen) {
				// just skip the animation to not wait for the next animation to happen 
				winPopupPlayTween.gameObject.SetActive(false);
			}
			else {
				Debug.Log("the wheel win popup is already" + ((open) ? "opening":"closing"));
				return;
			}
		}

		// stop the wheel win animation if it's still active
		if (!open) {
			// Only reached when closing, so this always sets the flag to true and stops any
			// running win count-up.
			this.wheelWinAnimationEnded = !open;
		}
		
		winPopupPlayTween.tweenGroup = (open) ? openWinPopupTweenGroup : closeWinPopupTweenGroup;
		
		animatingWheelWinPopup = true;
		// Inverted until WinPopupOpened or WinPopupClosed sets the real state.
		wheelWinPopupOpen = !open;
		
		winPopupPlayTween.gameObject.SetActive (true);
		winPopupPlayTween.Play (true);
		
		// setup the callback
		EventDelegate onWheelWinPopupMoved = new EventDelegate (this, (open) ? "WinPopupOpened" : "WinPopupClosed");
		winPopupPlayTween.onFinished = new List<EventDelegate> () { onWheelWinPopupMoved };
		
		winPopupPlayTween.gameObject.SetActive (true);
		winPopupPlayTween.Play (true);

		if (!open) {
			if (ProfileSettingsManager.SoundsActive) {
				wheelSoundsSource.PlayOneShot (wheelPrizeDisappearSound);
			}
		}
	}
	
	private void WinPopupClosed(){
		wheelWinPopupOpen = false;
		animatingWheelWinPopup = false;
	}
	
	/// <summary>
	/// Once the popup is open, a big win starts the big-hit sequence, which closes the popup
	/// itself; other wins close after wheelWinPopupCloseDelaySeconds.
	/// </summary>
	private void WinPopupOpened() {
		wheelWinPopupOpen = true;
		animatingWheelWinPopup = false;

		if (this.shouldStartWheelBigHitAnimation) {
			this.SetupAndStartWheelBigHitAnimation ();
		}
		else {
			StartCoroutine (DelayedWinPopupClose());
		}
	}

	/// <summary>
	/// Closes only if the popup is still open after the delay, so a tap that already closed it is
	/// not repeated.
	/// </summary>
	private IEnumerator DelayedWinPopupClose(){
		yield return new WaitForSeconds (wheelWinPopupCloseDelaySeconds);
		if (wheelWinPopupOpen) {
			CloseWheelWinPopup ();
		}
	}
	
	public void ShowSettingsPopup(){
		IZSingleton<ProfileSettingsManager>.Instance.ShowSettingsPopup(ProfileSettingsTab.Settings);
	}
	
	public void ShowUserProfilePopup(){
		IZSingleton<ProfileSettingsManager>.Instance.ShowSettingsPopup(ProfileSettingsTab.Profile);
	}
	
	/// <summary>
	/// Sends one spin request with the current user's token, ID and wheelID, or fixed values in
	/// debug mode. A call while a request is pending only logs.
	/// </summary>
	public void GetSpinAndCollectResult(){
		if (!loadingSpinAndCollect) {

			loadingSpinAndCollect = true;

			if (debugMode){
				Debug.LogWarning("Warning: debug mode ON");
				IZSingleton<Connection>.Instance.SpinAndCollect(GetSpinAndCollectResultSuccess, GetSpinAndCollectResultFailure, "DemoTestUser", "1", wheelID: BonusWheelItems().wheelID);
			}
			else {
				IZSingleton<Connection>.Instance.SpinAndCollect(GetSpinAndCollectResultSuccess, GetSpinAndCollectResultFailure, IZSingleton<UserManager>.Instance.currentUser.appToken, IZSingleton<UserManager>.Instance.currentUser.userId, wheelID: BonusWheelItems().wheelID);
			}
		} else {
			Debug.LogWarning("already loading SpinAndCollect");
		}
	}

	/// <summary>
	/// Clears the pending flag, decodes the response bytes and reads Status and Error. On success
	/// it stores the parsed result for the deceleration and sends a wheel analytics event; any
	/// other status leaves the result null.
	/// </summary>
	private void GetSpinAndCollectResultSuccess(WWW www) {

		loadingSpinAndCollect = false;

		// The response bytes are read as UTF-8 before parsing as JSON.
		string response = Encoding.UTF8.GetString(www.bytes);
		JSONObject jsonResponse = new JSONObject (response);
		
		string error = jsonResponse ["Error"].str;
		// Status arrives as a JSON number and is cast through int to StatusEnum.
		StatusEnum status = (StatusEnum)(int)jsonResponse["Status"].n;
		if (status == StatusEnum.Success) {
			SpinAndCollectResult result = new SpinAndCollectResult(response);
			Debug.Log("Loaded SpinAndCollectResult:" + result);
			this.bonusWheelSpinAndCollectResult = result;

			Analytics.SendWheelEvent (result.multipliedWinAmount);
		}
		else {
			Debug.LogError("SpinAndCollect failed with status: " + status + " and error: " + error);
			bonusWheelSpinAndCollectResult = null;
		}
	}

	/// <summary>
	/// A transport failure only clears the pending flag, so the stored result stays null and the
	/// spin later ends in WheelSpinFailed.
	/// </summary>
	private void GetSpinAndCollectResultFailure(WWW www, int parsedError) {
		Debug.LogError("GetProfileResponseFailure: "+www.error);
		loadingSpinAndCollect = false;
	}
	
	/// <summary>
	/// Returns the spin taken in SpinWheel, clears the changed-spins mark so the timer can show
	/// again, refreshes the labels instantly and shows the retry error popup.
	/// </summary>
	public void WheelSpinFailed(){
		Debug.Log("WheelSpinFailed");
		// revert the spin loss
		IZSingleton<UserManager>.Instance.currentUser.wallet.spins++;
		IZSingleton<UserManager>.Instance.currentUser.dirtySpinNumber = false;
		UpdateUI(true);
		
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage);
	}
	
	public void OpenPaywallPopup(){
		IZSingleton<PaywallManager>.Instance.ShowPaywallPopup();
	}
	
	public void OpenPaywallPopupOnSpinsTab(){
		IZSingleton<PaywallManager>.Instance.paywallStatusPreselected = PaywallTab.Spins;
		IZSingleton<PaywallManager>.Instance.ShowPaywallPopup();
	}
	
	public void PaywallPopupClosed(){
		Debug.LogWarning("PaywallPopupClosed");
		// Refreshes the labels with animation one second after the paywall closes, giving
		// purchases time to reach the wallet.
		StartCoroutine("DelayedUpdateUIAnimated", (object)1);
	}
	
	public void PaywallPurchaseCompletedAndVerified(){
		Debug.LogWarning("PaywallPurchaseCompletedAndVerified");
	}
	
	private IEnumerator DelayedUpdateUIAnimated(float duration){
		yield return new WaitForSeconds (duration);
		
		UpdateUI (instant: false);
	}

    /// <summary>
    /// Starts the big-hit sequence unless it is already running: clears the count-up label, hooks
    /// the step callback, resets and shows the animation root, plays step 1 and starts the coin
    /// count-up.
    /// </summary>
    public void SetupAndStartWheelBigHitAnimation () {

		if (isWheelBigHitAnimationActive) {
			Debug.LogWarning ("WheelBigHitAnimationSetup: the animation is already running");
			return;
		}

		wheelBigHitAnimationEnded = false;
		isWheelBigHitAnimationActive = true;
		wheelBigHitCountupLabel.text = String.Empty;


		// add a callback to the tween group
		EventDelegate onWheelBigHitAnimationStepFinished = new EventDelegate (this, "WheelBigHitAnimationStepFinished");
		wheelBigHitPlayTween.onFinished = new List<EventDelegate> (){ onWheelBigHitAnimationStepFinished};
		
		// reset the tweeners
		Utilities.ResetToBeginningTweeners(wheelBigHitPlayTween);

		// activate the animation root
		wheelBigHitAnimationsRoot.SetActive(true);

		// setup the animation steps
		currentWheelBigHitAnimationStep = 1;
		// Each step is a tween group number; WheelBigHitAnimationStepFinished plays the next one.
		PlayCurrentWheelBigHitAnimationStep ();

		// setup the coins countup animation
		StartCoroutine (WheelBigHitCoinsCountupCoroutine(this.wheelBigHitCoinsAmount));
	}
	
	/// <summary>
	/// After step 2 finishes the count-up is told to end; after step 3 the whole sequence finishes.
	/// </summary>
	public void WheelBigHitAnimationStepFinished () {
		Debug.Log("WheelBigHitAnimationStepFinished: "+currentWheelBigHitAnimationStep);

		if (currentWheelBigHitAnimationStep == coinsCountUpWheelBigHitAnimationStopStep && !this.wheelBigHitAnimationEnded) {
			wheelBigHitAnimationEnded = true;
		}

		currentWheelBigHitAnimationStep++;
		if (currentWheelBigHitAnimationStep > wheelBigHitAnimationTotalSteps){
			WheelBigHitAnimationFinished();
		}
		else {
			PlayCurrentWheelBigHitAnimationStep();
		}
	}
	
	private void PlayCurrentWheelBigHitAnimationStep () {
		wheelBigHitPlayTween.tweenGroup = currentWheelBigHitAnimationStep;
		wheelBigHitPlayTween.Play(true);

		if (currentWheelBigHitAnimationStep == particlesWheelBigHitAnimationStep) {
		}
	}
	
	/// <summary>
	/// Hides the animation root, ends the count-up, writes the exact amount into the popup
	/// instantly, and schedules the popup close.
	/// </summary>
	public void WheelBigHitAnimationFinished () {

		Debug.Log("WheelBigHitAnimationFinished");

		// deactivate
		wheelBigHitAnimationsRoot.SetActive(false);
		
		// end the bonus amount countup
		wheelBigHitAnimationEnded = true;

		isWheelBigHitAnimationActive = false;

		// update the final ammount with the direct value, just for safety
		UpdateWheelWinPopupWinAmount (instant: true, winAmount: wheelBigHitCoinsAmount);

		// close the win popup
		StartCoroutine (DelayedWinPopupClose());
	}
	
	/// <summary>
	/// Counts the big-hit label from 0 to the amount. Duration is amount/100 seconds clamped to 1–2
	/// s, e.g. 150 gives 1.5 s, 50 gives 1 s and 5000 gives 2 s. An early end still writes the full
	/// amount.
	/// </summary>
	public IEnumerator WheelBigHitCoinsCountupCoroutine (float targetValue) {
		// calc the time
		Debug.Log("WheelBigHitCoinsCountupCoroutine");
		wheelBigHitCoinsCountupAnimationTime = Mathf.Clamp(targetValue / wheelBigHitCoinsCountupSpeed, wheelBigHitCoinsCountupMinTime, wheelBigHitCoinsCountupMaxTime);
		
		float toReach = Mathf.RoundToInt(targetValue);

		float t = 0;
		float i = 0;
		while (t < 1 && !wheelBigHitAnimationEnded)
		{
			t += Time.deltaTime / wheelBigHitCoinsCountupAnimationTime;
			// Values are rounded each frame and capped at the target, so the label never shows
			// more than the amount.
			i = Mathf.RoundToInt(t * toReach);

			if (i > toReach) {
				i = toReach;
			}
			wheelBigHitCountupLabel.text = StringUtils.FormatNumberToString(i);
			yield return null;
		}
		wheelBigHitCountupLabel.text = StringUtils.FormatNumberToString(toReach);
	}
	
	/// <summary>
	/// Checks golds locally, then sends the unlock request. It marks the machine unlocked in the
	/// settings and starts its first-open animation right away, without waiting for the server; it
	/// returns true once the request is sent.
	/// </summary>
	public bool unlockSlotMachine(SlotMachine slotMachine){
		if (slotMachine == null) {
			Debug.LogError("slotMachine null, cannot unlock");
			return false;
		}
		
		User user = IZSingleton<UserManager>.Instance.currentUser;
		
		// check if the user has enough golds
		if (IZSingleton<UserManager>.Instance.currentUser.wallet.golds < slotMachine.goldPrice) {
			GlobalPopups.ShowOutOfGoldsPopup(null);
			Debug.LogWarning("not enough gold, cannot unlock. requested: " + slotMachine.goldPrice + "; having: " + IZSingleton<UserManager>.Instance.currentUser.wallet.golds);
			return false;
		}
		
		Debug.Log("Unlocking...  requested: " + slotMachine.goldPrice + "; having: " + IZSingleton<UserManager>.Instance.currentUser.wallet.golds);

		IZSingleton<Connection>.Instance.UnlockSlotMachine(UnlockSlotMachineSuccessCallback, UnlockSlotMachineFailureCallback, user.appToken, user.userId, slotMachine.slotID);
		
		IZSingleton<SlotSelectionController>.Instance.slotSettings.UnlockSlotMachine (slotMachine.machineType);
		
		// log event
		Analytics.SendMachineUnlockedEvent ((int)slotMachine.machineType, slotMachine.goldPrice);
		
		// activate first time opening lobby element animation
		IZSingleton<UserManager>.Instance.UnlockedSlotMachine((int)slotMachine.machineType);
		
		return true;
	}
	
	/// <summary>
	/// On success the wallet from the server replaces the local one and the profile is reloaded; a
	/// failed status or missing wallet goes to UnlockSlotMachineFailed.
	/// </summary>
	private void UnlockSlotMachineSuccessCallback(WWW www) {
		Debug.Log("UnlockSlotMachineSuccessCallback finished get: " + www.url + " result: " + www.text);
		
		string response = Encoding.UTF8.GetString(www.bytes);
		UnlockSlotMachineResult result = new UnlockSlotMachineResult(response);
		if (result.resultStatus == StatusEnum.Success && result.newWallet != null) {
			// update user wallet
			IZSingleton<UserManager>.Instance.currentUser.UpdateWithWallet(result.newWallet);
			Debug.Log("updated user wallet to " + result.newWallet);
			// update user gold
			UpdateUserGolds(true);
			// reload machines
			IZSingleton<UserManager>.Instance.GetProfileResponse();
		}
		else{
			Debug.LogError("invalid unlock slotmachine call result: " + result);
			UnlockSlotMachineFailed((int)result.resultStatus);
		}
	}
	
	private void UnlockSlotMachineFailureCallback(WWW www, int parsedError) {
		Debug.Log("UnlockSlotMachineFailureCallback failed get: " + www.url + " error: " + www.error);
		UnlockSlotMachineFailed(parsedError);
	}
	
	/// <summary>
	/// Only a not-enough-gold status shows a popup; other failures are only logged by the callers.
	/// </summary>
	private void UnlockSlotMachineFailed(int status){

		if (status == (int)StatusEnum.NotEnoughGold) {
			GlobalPopups.ShowOutOfGoldsPopup(null);
		}
	}

	/// <summary>
	/// Blocks lobby touches while an in-app message is on screen; the dismiss callback below turns
	/// the blocker off again.
	/// </summary>
	public void OnSwrveMessageShow(){
		Debug.Log("OnSwrveMessageShow: Activating UITouchPreventingWidget");
		UITouchPreventingWidget.SetActive(true);
	}

	public void OnSwrveMessageShowing(){
		Debug.Log("OnSwrveMessageShowing: Activating UITouchPreventingWidget");
		UITouchPreventingWidget.SetActive(true);
	}

	public void OnSwrveMessageDismiss(){
		Debug.Log("OnSwrveMessageDismiss: Deactivating UITouchPreventingWidget");
		UITouchPreventingWidget.SetActive(false);
	}

	/// <summary>
	/// Looks up the package recorded by InstantiateSalePromotion; an unknown ID throws
	/// KeyNotFoundException.
	/// </summary>
	public void SelectedPromotionWithPackageID(string packageID){
		Debug.Log("SelectedPromotionWithPackageID " + packageID);
		Package package = salesPromotionPackages[packageID];
		BuyIAPByPackage(package);
	}

	public void BuyIAPByPackage(Package pkg){
		IZSingleton<IAPManager>.Instance.PurchasePackage(pkg, OnPurchaseCompleted, OnPurchaseCancelled, OnPurchaseFailed, OnPurchaseDeferred);
	}

	/// <summary>
	/// Starts server validation of the purchase. If validation cannot start yet, the same call is
	/// tried again 0.5 s later, repeating until it starts.
	/// </summary>
	public void OnPurchaseCompleted(Unibill.PurchaseEvent purchaseEvent, Package pkg){
		Debug.Log("OnPurchaseCompleted " + pkg.packageID);
		bool validationStarted = IZSingleton<IAPManager>.Instance.ValidatePurchase(purchaseEvent, pkg, PurchaseValidationCallback);
		if (!validationStarted) {
			Debug.LogWarning("delaying OnPurchaseCompleted " + pkg.packageID + " because could not start the validation now");
			StartCoroutine(DelayedOnPurchaseCompleted(purchaseEvent, pkg));
		}
	}

	public IEnumerator DelayedOnPurchaseCompleted(Unibill.PurchaseEvent purchaseEvent, Package pkg){
		yield return new WaitForSeconds(0.5f);
		OnPurchaseCompleted(purchaseEvent, pkg);
	}

	public void OnPurchaseFailed(Unibill.PurchaseFailedEvent item, Package pkg){
		GlobalPopups.ShowGenericErrorPopup(StringUtils.PurchaseError);
		Debug.LogError("OnPurchaseFailed " + pkg.packageID);
	}

	public void OnPurchaseCancelled(Unibill.PurchaseFailedEvent item, Package pkg){
		Debug.Log("OnPurchaseCancelled " + pkg.packageID);
	}

	public void OnPurchaseDeferred(PurchasableItem item, Package pkg){
		GlobalPopups.ShowGenericErrorPopup(StringUtils.PurchaseWaitingForApproval);
		Debug.LogError("OnPurchaseDeferred " + pkg.packageID);
	}

	/// <summary>
	/// The wallet is replaced only for a successful result that carries a new wallet; the labels
	/// then count up to it.
	/// </summary>
	public void PurchaseValidationCallback(ValidatePaymentResult result){
		if (result == null || !result.success || result.newWallet == null) {
			Debug.LogError("PurchaseValidation failed " + result);
			return;
		}

		IZSingleton<UserManager>.Instance.currentUser.UpdateWithWallet(result.newWallet);
		UpdateUI(false);
	}

	/// <summary>
	/// Closes the wheel first, so the wheel and the tournament view are not open together.
	/// </summary>
	public void TournamentButtonPressed(){
		if (wheelContainerOpen) {
			CloseWheelContainer();
		}
		tournamentViewController.ToggleContainer();
	}

}

/// <summary>
/// Acceleration, StableRotation and Deceleration double as the spinPlayTween group numbers set in
/// SetupSpin, StartSpinProcess and SpinPhaseEnded, so the wheel's tweeners must use groups 2, 3 and
/// 4.
/// </summary>
public enum SpinPhase {
	// the initial wheel position, it does not mean it's still spinning or will spin
	InitialPosition = 0,
	
	// the acceleration part of the spin where the wheel rotates more and more on each frame
	Acceleration = 2,
	
	// the constant rotation part of the spin, with the same amount of rotation each frame
	StableRotation = 3,
	
	// the deceleration part of the spin when the spinner starts to decelerate towards the win item
	Deceleration = 4
}
