/*
 * Drives one lobby thumbnail for a slot machine or a promotion: lock state, a crossfading
 * slideshow, a progressive jackpot label, and a play button that fades with distance from the
 * scroll view camera. A click unlocks the machine, downloads its asset bundle, or zooms in and
 * opens the slot scene. Unlocking runs two tween steps whose finish callbacks are wired by method
 * name, and its end may start a download. DownloadAndCache owns the WWW that Update polls for
 * progress, reporting to an optional delegate. Entry guards such as enteringSlot live on the
 * LobbySceneController found in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngineExtensions;

/// <summary>
/// Deals with the lobby thumbnails in the lobby
/// it controls downloading and lobby animations
/// </summary>
public class LobbyElement : MonoBehaviour
{
    /// <summary>
    /// Optional listener for download start, progress and result.
    /// DownloadAndCacheNotifiyingDelegate sets it, but ClickButton and UnlockAnimationFinished
    /// start downloads without replacing it.
    /// </summary>
    public LobbyElementDownloadDelegate downloadDelegate;
    public MachineType machineType;
    public PromotionType promotionType;
    public string salePromotionPackageID;
    public string infoPromotionActionText;
    public int lobbyOrder;
    public float bundleTimeoutTime = 30f;
    public List<Package> promotionPackages;
    public PaywallTab preselectedPaywallTab;
    public UI2DSprite mainSprite;
    public Sprite[] slideShowSprites;
    public UI2DSprite slideShowFixed;
    public UI2DSprite slideShowFading;
    public UI2DSprite slideShowCover;
    public UITexture mainTexure;
    public UILabel mainButtonLabel;
    public UISprite mainButtonSprite;
    public UIButton mainButton;
    public UISprite mainButtonGlowSprite;
    public UILabel levelLabel;
    public UILabel jackpotLabel;
    public UIWidget[] firstLayerWidgets;
    public UIWidget[] secondLayerWidgets;
    public UIWidget[] thirdLayerWidgets;
    public UIWidget[] fourthLayerWidgets;
    private AudioSource soundsSource;
    /// <summary>
    /// Inspector starting value: Start applies it through SetLocked, and SetLocked keeps it in step
    /// afterwards.
    /// </summary>
    public bool isLocked = true;
    public UIWidget lockLayer;
    public UILabel goldAmount;
    public UILabel timerLabel;
    public DateTime expirationDate;
    public UI2DSprite lock2DSprite;
    public UI2DSpriteAnimation lockSpriteAnimation;
    public UIPlayTween unlockPlayTween;
    public UIProgressBar downloadProgress;

    /// <summary>
    /// isDownloading blocks a second download. isConnectionWorking turns false on error, so the end
    /// of DownloadAndCache skips its success steps.
    /// </summary>
    bool isDownloading = false,
         isConnectionWorking;
    /// <summary>
    /// The running download request, kept so Update can read its progress each frame.
    /// </summary>
    WWW www;
    /// <summary>
    /// bundleTimeoutTimer goes back to zero whenever progress changes. previousDownloadProgress is
    /// the last accepted progress value.
    /// </summary>
    float bundleTimeoutTimer,
          previousDownloadProgress;

    public AudioClip downloadFinishedSound,
                     unlockMachineSounds;

    public int mainSpriteDepth;
    public bool hasSlideShow;
    /// <summary>
    /// Seconds a slide stays fully shown, and seconds each crossfade or the cover fade takes.
    /// slideshowTimer counts time inside the current state.
    /// </summary>
    float slideshowWaitTime = 5f,
          slideshowFadeTime = 2f,
          slideshowTimer;
    /// <summary>
    /// Chooses the fade that follows the next wait: true fades the top layer in, false fades it
    /// out.
    /// </summary>
    bool mustFadeIn = true;
    int actualSlideshowIndex;
    LobbyElementSlideshowState slideshowState;

    public Camera scrollViewCamera;
    public float cameraDistantOffset,
                 cameraCloseOffsetMin,
                 cameraCloseOffsetMax;
    LobbySceneController lobbySceneController;

    UICenterOnClick centerOnClick;
    bool isUnlockAnimationActive;
    /// <summary>
    /// The unlock animation plays tween groups 1 and 2. The lock sprite starts with step 1, and the
    /// button takes its play sprite at step 2.
    /// </summary>
    int unlockAnimationTotalSteps = 2;
    int currentUnlockAnimationStep;
    int lockSpriteAnimationStartStep = 1;
    int mainButtonSpriteSwitchStep = 2;
    public TweenPosition gameWalkInAnimationTweener;
    bool zoomed = false;
    /// <summary>
    /// originalPosition is recorded before zooming in, and the zoomed target is that position plus
    /// zoomDeltaPosition.
    /// </summary>
    Vector3 originalPosition, zoomDeltaPosition = new Vector3(152f, 70f, -502f);
    Action walkinAnimationEndedCallback;

    /// <summary>
    /// Listeners receive this element and true when zooming in, or false when zooming out.
    /// WillStart listeners run before centering, and Started listeners run after the zoom tween
    /// begins.
    /// </summary>
    public List<Action<LobbyElement, bool>> OnGameWalkInStarted = new List<Action<LobbyElement, bool>>(),
                                            OnGameWalkInWillStart = new List<Action<LobbyElement, bool>>();


    /// <summary>
    /// Unlocks the element. If it has an unlock animation, it will play
    /// </summary>
    /// <param name="instant"></param>
    public void Unlock(bool instant)
    {
        // An instant unlock only swaps the visuals. The animated path also starts a download when
        // the machine still needs its bundle.
        if(instant)
        {
            SetLocked(false);
        }
        else
        {
            SetupAndStartUnlockAnimation();
        }
    }

    public void SetPackages(List<Package> packages)
    {
        promotionPackages = packages;
        // Only the first package decides the tab, so the list must not be empty. Chips only picks
        // Coins, spins only picks Spins, and both or neither pick Bundles; e.g. 5000 chips and 0
        // spins gives Coins.
        if(promotionPackages[0].finalpurchaseCredit.chips != 0 && promotionPackages[0].finalpurchaseCredit.spins == 0)
        {
            preselectedPaywallTab = PaywallTab.Coins;
        }
        else if(promotionPackages[0].finalpurchaseCredit.spins != 0 && promotionPackages[0].finalpurchaseCredit.chips == 0)
        {
            preselectedPaywallTab = PaywallTab.Spins;
        }
        else
        {
            preselectedPaywallTab = PaywallTab.Bundles;
        }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // Looked up by name for every element, so the scene must contain objects named
        // Camera-ScrollView and LobbySceneController.
        scrollViewCamera = GameObject.Find ("Camera-ScrollView").GetComponent<Camera> ();
        lobbySceneController = GameObject.Find("LobbySceneController").GetComponent<LobbySceneController>();

        centerOnClick = gameObject.GetComponent<UICenterOnClick>();

        soundsSource = gameObject.GetComponent<AudioSource>();

        // we don't have wheels for info promotions
        if(machineType != MachineType.INFO_PROMOTION)
        {
            // Applies the inspector's isLocked, so the visuals and the button match it from the
            // first frame.
            SetLocked(isLocked); 

            // Parks the unlock play tween on a group number built from the step count and the
            // reserved Unlock value. UnlockAnimationFinished restores the same value after each
            // unlock.
            unlockPlayTween.tweenGroup = unlockAnimationTotalSteps + (int)TweenGroupReservedTypes.Unlock;
            

            if(hasSlideShow)
            {
                SetupSlideshow();
            }

            SlotMachine machine = IZSingleton<SlotSelectionController>.Instance.slotSettings.SlotMachineForMachineType(machineType);
            goldAmount.text = StringUtils.FormatNumberToString(machine.goldPrice);
            SetupProgressiveJackpot();
        }
    }

#region Slideshow
    void SetupSlideshow()
    {
        // The fixed layer starts on a random sprite and the fading layer on the one after it,
        // wrapping to 0. With 3 sprites and a random 2, fixed shows 2 and fading shows 0.
        actualSlideshowIndex = UnityEngine.Random.Range(0, slideShowSprites.Length);

        slideShowFixed.sprite2D = slideShowSprites[actualSlideshowIndex];

        actualSlideshowIndex++;
        if(actualSlideshowIndex >= slideShowSprites.Length)
        {
            actualSlideshowIndex = 0;
        }

        slideShowFading.sprite2D = slideShowSprites[actualSlideshowIndex];

        // Staggers the first change by lobby order. With a 5 s wait each step is 1.25 s, so order
        // 6 gives 6 % 4 = 2 and starts the timer at 2.5 s, changing 2.5 s sooner than order 0.
        slideshowTimer = lobbyOrder % 4 * (slideshowWaitTime / 4f);

        slideShowCover.alpha = 0;
        // The cover uses the second sprite, so the slideshow needs at least two sprites. The cover
        // stays transparent until the Cover state fades it in.
        slideShowCover.sprite2D = slideShowSprites[1];
    }

    void UpdateSlideShow()
    {
        slideshowTimer += Time.deltaTime;

        // The layers alternate. FadeIn raises the fading layer over the fixed one, then reloads
        // the hidden fixed layer with the next sprite. FadeOut lowers the fading layer to reveal
        // it, then reloads the fading layer. Starting from sprite 0, the visible picture runs 0,
        // 1, 2, 3 and so on.
        switch(slideshowState)
        {
            case LobbyElementSlideshowState.Cover:
                // The cover fades in over slideshowFadeTime, starting from the timer reset in
                // PlayGameWalkinAnimation. Once it is opaque, clearing hasSlideShow stops Update
                // from calling this again.
                float alpha = slideshowTimer / slideshowFadeTime;
                if(alpha >= 1f)
                {
                    hasSlideShow = false;
                    slideShowCover.alpha = 1f;
                }
                else
                {
                    slideShowCover.alpha = slideshowTimer / slideshowFadeTime;
                }

                break;
            case LobbyElementSlideshowState.Waiting:
                if(slideshowTimer < slideshowWaitTime)
                {
                    break;
                }
                // we let the difference be, because wait was more than 0
                slideshowTimer -= slideshowWaitTime;

                if(mustFadeIn)
                {
                    slideshowState = LobbyElementSlideshowState.FadeIn;
                }
                else
                {
                    slideshowState = LobbyElementSlideshowState.FadeOut;
                }
                break;
            case LobbyElementSlideshowState.FadeIn:
                if(slideshowTimer < slideshowFadeTime)
                {
                    // An exact zero pins the start alpha. Any other time below the fade length
                    // maps linearly; e.g. 0.5 s into a 2 s fade gives alpha 0.25.
                    if(slideshowTimer == 0)
                    {
                        slideShowFading.alpha = 0;
                    }
                    else
                    {
                        slideShowFading.alpha = slideshowTimer / slideshowFadeTime;
                    }
                }
                else
                {
                    // Keeps the overshoot for the next wait. The fixed layer is now fully covered,
                    // so it takes the next sprite for FadeOut to reveal.
                    slideshowTimer -= slideshowFadeTime;

                    IncreaseSlideshowIndex();

                    slideShowFixed.sprite2D = slideShowSprites[actualSlideshowIndex];

                    mustFadeIn = false;
                    slideshowState = LobbyElementSlideshowState.Waiting;
                }
                break;
            case LobbyElementSlideshowState.FadeOut:
                if(slideshowTimer < slideshowFadeTime)
                {
                    if(slideshowTimer == 0)
                    {
                        slideShowFading.alpha = 1;
                    }
                    else
                    {
                        // Mirror of FadeIn: 0.5 s into a 2 s fade leaves alpha 0.75.
                        slideShowFading.alpha = 1f - slideshowTimer / slideshowFadeTime;
                    }
                }
                else
                {
                    // The fading layer is now invisible, so it takes the next sprite ready for the
                    // following FadeIn.
                    slideshowTimer -= slideshowFadeTime;

                    IncreaseSlideshowIndex();

                    slideShowFading.sprite2D = slideShowSprites[actualSlideshowIndex];

                    mustFadeIn = true;
                    slideshowState = LobbyElementSlideshowState.Waiting;
                }
                break;
        }
    }

    void IncreaseSlideshowIndex()
    {
        // Wraps to 0 past the last sprite, so the slides loop.
        actualSlideshowIndex++;
        if(actualSlideshowIndex >= slideShowSprites.Length)
        {
            actualSlideshowIndex = 0;
        }
    }
#endregion

    /// <summary>
    /// Returns true if the machine already has a downloaded bundle
    /// also returns TRUE if the machine does not require a separate bundle
    /// </summary>
    /// <returns></returns>
    public bool IsDownloadedMachine()
    {
        // The machine counts as not downloaded only when it is remote and non-default, has a known
        // bundle URL, and its current bundle version is missing from Unity's cache. Local
        // resources and default machines always count as downloaded.
        if( !IZSingleton<BundleManager>.Instance.mustUseLocalResourceFolder
            && !IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine(machineType)
            && IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType)
            && !Caching.IsVersionCached(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion())
            )
        {
            return false;
        }
        else if(!IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine(machineType) && !IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType))
        {
            // A non-default machine with no bundle reference logs an error but still reports true,
            // so callers won't try to download it.
            Debug.LogError("bundlesReferences does not contain the " + machineType + " machineType");
        }
        
        return true;
    }

    /// <summary>
    /// </summary>
    /// <param name="downloadDelegate">Delegate notified about the download progress and result</param>
    /// <returns>TRUE if downloaded started, otherwise FALSE</returns>
    public bool DownloadAndCacheNotifiyingDelegate(LobbyElementDownloadDelegate downloadDelegate)
    {
        // Either check refuses the request and leaves any running download and its delegate
        // untouched.
        if(IsDownloadedMachine() || isDownloading)
        {
            Debug.LogError(IsDownloadedMachine() ? "already downloaded" : "already downloading");
            return false;
        }
        // Stored before the coroutine starts, so DownloadAndCache can report the start and the
        // result to it.
        this.downloadDelegate = downloadDelegate;

        if(downloadProgress != null)
        {
            downloadProgress.gameObject.SetActive(true);
            downloadProgress.value = 0f;
            // Resetting previousDownloadProgress to 0 arms Update's guard against a large first
            // jump.
            previousDownloadProgress = 0f;
        }

        StartCoroutine(DownloadAndCache());
        return true;
    }

    IEnumerator DownloadAndCache()
    {
        // Set before waiting for the cache, so a second request during the wait is refused.
        isDownloading = true;
        isConnectionWorking = true;

        // Keeps the screen awake for the whole download. The system setting is restored once the
        // request finishes.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Wait for the Caching system to be ready
        while (!Caching.ready)
        {
            yield return null;
        }

        StartCoroutine (BundleTimeoutCoroutine());

        if(downloadDelegate != null)
        {
            downloadDelegate.OnDownloadStarted();
        }

        // LoadFromCacheOrDownload stores the bundle in Unity's cache under this version, which
        // IsDownloadedMachine and ClickButton later check with Caching.IsVersionCached. The using
        // block disposes the request once it completes.
        using (WWW tempWWW = WWW.LoadFromCacheOrDownload(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion()))
        {
            // Shared with Update, which reads its progress each frame while isDownloading is true.
            www = tempWWW;

            // Wait for download to complete
            yield return tempWWW;
            // On error, StopDownloadAndGiveError clears isConnectionWorking, so the success block
            // below is skipped.
            if(tempWWW.error != null)
            {
                StopDownloadAndGiveError();
            }
            else
            {
                if(downloadDelegate != null)
                {
                    downloadDelegate.OnDownloadEnded(true);
                }
            }
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        StopCoroutine(BundleTimeoutCoroutine());

        Resources.UnloadUnusedAssets();

        // No yield falls between the disposal above and clearing isDownloading here, so Update
        // never polls the disposed request. This block re-enables the button that SetLocked
        // disabled for an uncached machine.
        if(isConnectionWorking)
        {
            isDownloading = false;
            if(downloadProgress != null)
            {
                downloadProgress.gameObject.SetActive(false);
            }
            mainButton.isEnabled = true;

            if(ProfileSettingsManager.SoundsActive)
            {
                soundsSource.PlayOneShot(downloadFinishedSound);
            }
        }
    }

    void StopDownloadAndGiveError()
    {
        // Acts once per download: the first call clears isConnectionWorking, so later calls return
        // at once.
        if(!isConnectionWorking)
        {
            return;
        }

        isConnectionWorking = false;
        isDownloading = false;
        if(downloadProgress != null)
        {
            downloadProgress.value = 0f;
            downloadProgress.gameObject.SetActive(false);
        }
        mainButton.isEnabled = true;

        if(downloadDelegate != null)
        {
            downloadDelegate.OnDownloadEnded(false);
        }
        GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true, null, true);
    }

    IEnumerator BundleTimeoutCoroutine()
    {
        yield break;
    }

    /// <summary>
    /// Loads an already cached bundle and enters the slot only when no entry is under way and
    /// BundleManager holds no bundle. The bundle goes to BundleManager before the walk-in zoom, and
    /// the zoom's end callback opens the scene after a delay.
    /// </summary>
    IEnumerator GetFromCache()
    {
        // Wait for the Caching system to be ready
        while (!Caching.ready)
        {
            yield return null;
        }

        WWW temWWW = WWW.LoadFromCacheOrDownload(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion());

        yield return temWWW;

        if(!lobbySceneController.enteringSlot && IZSingleton<BundleManager>.Instance.requiredGameBundle == null)
        {
            lobbySceneController.UITouchPreventingWidget.SetActive(true);

            lobbySceneController.enteringSlot = true;
            IZSingleton<BundleManager>.Instance.requiredGameBundle = temWWW.assetBundle;

            Action openSlotScene = ()=>
            {
                StartCoroutine ( DelayedOpenSlotScene (machineType) );
            };

            StartCoroutine( PlayGameWalkinAnimation(openSlotScene) );
        }
        // The request is disposed after its assetBundle has been taken, whether or not the slot
        // was entered.
        temWWW.Dispose();
    }
   
    void Update()
    {
        // Frame time is measured from Time.realtimeSinceStartup, so it ignores Time.timeScale. The
        // result is stored in deltaTime.
        _timeAtCurrentFrame = Time.realtimeSinceStartup;
        deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
        _timeAtLastFrame = _timeAtCurrentFrame;
        // Info promotions skip progress, button fading and slideshow updates.
        if(promotionType == PromotionType.Info)
        {
            return;
        }

        if(isDownloading && www != null && previousDownloadProgress != www.progress)
        {
            float newProgress = www.progress;
            // While nothing has been accepted yet, a jump of 0.1 or more is held at 0 and not
            // recorded. A first reading of 0.35 leaves the bar and previousDownloadProgress at 0.
            // A first reading of 0.05 is shown and becomes the new base.
            if(previousDownloadProgress == 0 && Mathf.Abs(previousDownloadProgress - newProgress) >= 0.1f)
            {
                Debug.LogWarning("preventing newProgress" + newProgress + " value to appear");
                if(downloadProgress != null)
                {
                    downloadProgress.value = 0;
                }
            }
            else
            {
                if(downloadProgress != null)
                {
                    downloadProgress.value = newProgress;
                }
                previousDownloadProgress = newProgress;
            }

            // Any change in reported progress restarts the timeout count.
            bundleTimeoutTimer = 0f;

            if(downloadDelegate != null)
            {
                // The delegate gets the accepted value, which stays 0 while the guard above holds
                // readings back.
                downloadDelegate.OnDownloadUpdatedProgress(previousDownloadProgress);
            }
        }

        // Compute camera offset from element's position (that is, the point in the middle horizontally of the machine)
        Vector3 elementPos = transform.position;
        // Moving the probe onto the camera's z plane and 10 units to the right means only the x
        // and y separation counts toward the distance.
        elementPos.z = scrollViewCamera.transform.position.z;
        elementPos.x += 10f;
        var cameraOffset = Vector3.Distance(scrollViewCamera.transform.position, elementPos);

        // We need to handle the alpha of the "button"
        if(cameraOffset >= cameraCloseOffsetMax &&
           cameraOffset <= cameraDistantOffset)
        {
            // Between cameraCloseOffsetMax and cameraDistantOffset the button is fully visible.
            mainButtonSprite.alpha = 1;
        }
        else if(cameraOffset > cameraDistantOffset)
        {
            // Beyond the distant offset, alpha falls by 1 per unit. With cameraDistantOffset 20, a
            // distance of 20.4 gives 0.6, and 21 or more gives 0.
            mainButtonSprite.alpha = Mathf.Max(1 - (cameraOffset - cameraDistantOffset), 0);
        }
        else if(cameraOffset < cameraCloseOffsetMax)
        {
            // Closer than cameraCloseOffsetMax, the distance is clamped and mapped from min..max
            // onto 0..1. With min 2 and max 6, a distance of 4 gives 0.5, and anything under 2
            // gives 0.
            float clampedOffset = Mathf.Clamp(cameraOffset, cameraCloseOffsetMin, cameraCloseOffsetMax);

            clampedOffset = (clampedOffset - cameraCloseOffsetMin) / (cameraCloseOffsetMax - cameraCloseOffsetMin);
            mainButtonSprite.alpha = Mathf.Min(clampedOffset, 1);
        }

        // colliders are here so when a button is invisible, it can't be clicked
        mainButtonSprite.gameObject.GetComponent<Collider>().enabled = (mainButtonSprite.alpha >= 1);

        // Keeps running after the walk-in switches to the Cover state, until the cover is fully
        // shown.
        if(hasSlideShow)
        {
            UpdateSlideShow();
        }
    }

    public void SetupProgressiveJackpot()
    {
        SlotSelectionController slotSelectionController = IZSingleton<SlotSelectionController>.Instance;
        SlotMachine model = slotSelectionController.slotSettings.SlotMachineForMachineType(machineType);

        // The multiplier table is read as two parallel rows: level thresholds in row 0 and
        // multipliers in row 1. Without it, neither the level nor the jackpot is shown.
        if(model.slotConfig.progressiveJackpotMultipliers != null)
        {
            User user = IZSingleton<UserManager>.Instance.currentUser;
            // gamesData is indexed by the machine type's numeric value.
            int userMachineLevel = user.gamesData[(int)machineType].levelNumber;

            levelLabel.text = userMachineLevel.ToString();

            int userMachineMultiplier = 0;
            // Scanning from the end picks the last threshold the level reaches. Thresholds {1, 10,
            // 20} with multipliers {1, 2, 3} and level 15 give 2, so a base of 50000 shows 100000.
            // A level below every threshold leaves the multiplier, and so the jackpot, at 0.
            for(int i = model.slotConfig.progressiveJackpotMultipliers[0].Length - 1 ; i >= 0 ; --i)
            {
                if(userMachineLevel >= model.slotConfig.progressiveJackpotMultipliers[0][i])
                {
                    userMachineMultiplier = model.slotConfig.progressiveJackpotMultipliers[1][i];
                    break;
                }
            }

            int multipliedNumber = model.slotConfig.progressiveJackpotBaseValue * userMachineMultiplier;

            string formattedNumber = StringUtils.FormatNumberToString(multipliedNumber);

            jackpotLabel.text = StringUtils.FormatNumericStringToColorTaggedNguiLabel(formattedNumber);
        }
    }

    /// <summary>
    /// Stacks the thumbnail's layers on consecutive depths. The main widget gets mainDepth (the
    /// sprite if set, otherwise the texture), and layers one to four get mainDepth + 1 to + 4, so
    /// each layer draws over the one before.
    /// </summary>
    public void SetLevelsDepth(int mainDepth)
    {
        // main widget
        if(mainSprite != null)
        {
            mainSprite.depth = mainDepth;
        }
        else
        {
            mainTexure.depth = mainDepth;
        }

        // firstLayer widget
        for (int i = 0; i < firstLayerWidgets.Length; i++)
        {
            firstLayerWidgets[i].depth = mainDepth + 1;
        }

        // secondLayer widget
        for (int i = 0; i < secondLayerWidgets.Length; i++)
        {
            secondLayerWidgets[i].depth = mainDepth + 2;
        }

        // thirdLayer widget
        for (int i = 0; i < thirdLayerWidgets.Length; i++)
        {
            thirdLayerWidgets[i].depth = mainDepth + 3;
        }

        // fourthLayer widget
        for (int i = 0; i < fourthLayerWidgets.Length; i++)
        {
            fourthLayerWidgets[i].depth = mainDepth + 4;
        }
    }

    /// <summary>
    /// Routes a click. Locked machines try to unlock; unlocked ones download, load from cache or
    /// open directly; info promotion elements act on their promotion type.
    /// </summary>
    public void ClickButton()
    {
        if (machineType != MachineType.INFO_PROMOTION)
        {
            SlotSelectionController slotSelectionController = IZSingleton<SlotSelectionController>.Instance;

            if(isLocked)
            {
                // Clicks are ignored while the unlock animation runs.
                if(isUnlockAnimationActive)
                {
                    return;
                }

                SlotMachine model = slotSelectionController.slotSettings.SlotMachineForMachineType(machineType);
                // The lobby controller decides whether unlocking is allowed, and only success
                // plays the animated unlock.
                bool didUnlock = lobbySceneController.unlockSlotMachine(model);
                if(didUnlock)
                {
                    Unlock(false);
                }
                else
                {
                    Debug.LogWarning("Cannot unlock for some reason");
                }
            }
            else
            {
                // Remote, non-default machines need their bundle. Uncached ones download, cached
                // ones load through GetFromCache, and missing references only log.
                if(!IZSingleton<BundleManager>.Instance.mustUseLocalResourceFolder
                && !IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine(machineType))
                {
                    if( IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType)
                        && !Caching.IsVersionCached(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion()))
                    {

                        // Starts a download only when a progress bar exists and no download is
                        // running; otherwise the click does nothing for an uncached machine.
                        if(downloadProgress != null && !isDownloading)
                        {
                            downloadProgress.gameObject.SetActive(true);
                            downloadProgress.value = 0f;

                            // Uses whatever downloadDelegate was set earlier, which may be null.
                            StartCoroutine (DownloadAndCache());
                        }
                    }
                    else if(IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType)
                            && Caching.IsVersionCached(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion()))
                    {
                        StartCoroutine(GetFromCache());
                    }
                    else if(!IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType))
                    {
                        Debug.LogError("bundlesReferences does not contain the " + machineType + " machineType");
                    }
                }
                else if(!lobbySceneController.enteringSlot)
                {
                    // Local or default machines open straight away. enteringSlot and the touch
                    // blocker keep a second click from starting another entry.
                    lobbySceneController.UITouchPreventingWidget.SetActive(true);
                    lobbySceneController.enteringSlot = true;

                    Action openSlotScene = ()=>
                    {
                        StartCoroutine ( DelayedOpenSlotScene (machineType) );
                    };

                    StartCoroutine( PlayGameWalkinAnimation(openSlotScene) );
                }
            }
        }
        else
        {
            // A promotion element either opens a sale by package ID, fills the paywall with the
            // packages and tab chosen in SetPackages, or passes its action text to
            // DeepLinkingManager.
            if(promotionType == PromotionType.SaleDirect)
            {
                lobbySceneController.SelectedPromotionWithPackageID(salePromotionPackageID);
            }
            else if(promotionType == PromotionType.SalePaywall)
            {
                IZSingleton<PaywallManager>.Instance.promotionPackages = promotionPackages;
                IZSingleton<PaywallManager>.Instance.promotionPaywallTab = preselectedPaywallTab;
                IZSingleton<PaywallManager>.Instance.paywallStatusPreselected = preselectedPaywallTab;
                IZSingleton<PaywallManager>.Instance.ShowPaywallPopup();
            }
            else if(promotionType == PromotionType.Info)
            {
                IZSingleton<DeepLinkingManager>.Instance.ProcessRequest(infoPromotionActionText);
            }
        }
    }
        
    /// <summary>
    /// Fades the lobby music only when music is on, waits one second, then loads the slot scene
    /// asynchronously and waits for it.
    /// </summary>
    public IEnumerator DelayedOpenSlotScene(MachineType machineType)
    {
        if(ProfileSettingsManager.MusicActive)
        {
            lobbySceneController.FadeOutLobbyMusic();
        }

        yield return new WaitForSeconds(1f);
        AsyncOperation ao = IZSingleton<SlotSelectionController>.Instance.openSlotSceneAsync(machineType);
        yield return ao;
    }


#region Unlock Animation
    /// <summary>
    /// Starts the two-step unlock: the visuals reset to locked, the tween's finish event calls
    /// UnlockAnimationStepFinished, and step 1 plays.
    /// </summary>
    public void SetupAndStartUnlockAnimation()
    {
        if(isUnlockAnimationActive)
        {
            Debug.LogWarning("SetupAndStartUnlockAnimation: the animation is already running");
            return;
        }
        isUnlockAnimationActive = true;

        // Forces locked visuals first, so the animation starts from a rewound lock sprite whatever
        // the current state.
        SetLocked(true);

        unlockPlayTween.enabled = true;

        // Notify the unlock tweens when they are done
        var unlockPlayTweenEndDelegate = new EventDelegate(this, "UnlockAnimationStepFinished");
        // Replaces any earlier finish handlers. The target is found by its method name string, so
        // renaming UnlockAnimationStepFinished breaks the chain.
        unlockPlayTween.onFinished = new List<EventDelegate> { unlockPlayTweenEndDelegate };

        Utilities.ResetToBeginningTweeners(unlockPlayTween);

        if(ProfileSettingsManager.SoundsActive)
        {
            soundsSource.PlayOneShot(unlockMachineSounds);
        }

        lockSpriteAnimation.ResetToBeginning();
        // Played once instead of looping; PlayCurrentWheelBigHitAnimationStep starts it at step 1.
        lockSpriteAnimation.loop = false;

        currentUnlockAnimationStep = 1;
        PlayCurrentWheelBigHitAnimationStep();
    }

    // Every time a tween finishes
    public void UnlockAnimationStepFinished()
    {
        Debug.Log("UnlockAnimationStepFinished: " + currentUnlockAnimationStep);
        // Steps run 1 then 2. The finish after step 2 makes the counter 3, which exceeds
        // unlockAnimationTotalSteps and ends the animation.
        currentUnlockAnimationStep++;

        if(currentUnlockAnimationStep > unlockAnimationTotalSteps)
        {
            UnlockAnimationFinished();
        }
        else
        {
            PlayCurrentWheelBigHitAnimationStep();
        }
    }

    void PlayCurrentWheelBigHitAnimationStep()
    {
        // Switching tweenGroup selects which tweens Play(true) runs forward for this step.
        unlockPlayTween.tweenGroup = currentUnlockAnimationStep;
        unlockPlayTween.Play(true);

        if(currentUnlockAnimationStep == lockSpriteAnimationStartStep)
        {
            // Starts the lock sprite animation only once, at its configured step.
            if(!lockSpriteAnimation.isPlaying)
            {
                lockSpriteAnimation.enabled = true;
                lockSpriteAnimation.Play();
            }
        }

        if(currentUnlockAnimationStep == mainButtonSpriteSwitchStep)
        {
            mainButton.normalSprite = "button_play";
        }
    }

    public void UnlockAnimationFinished()
    {
        Debug.Log("UnlockAnimationFinished");
        isUnlockAnimationActive = false;

        SetLocked(false);

        unlockPlayTween.enabled = false;
        unlockPlayTween.tweenGroup = unlockAnimationTotalSteps + (int)TweenGroupReservedTypes.Unlock;

        // After unlocking, a remote machine whose bundle isn't cached starts downloading at once,
        // but only when a progress bar exists.
        if( !IZSingleton<BundleManager>.Instance.mustUseLocalResourceFolder
            && !IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine(machineType)
            && IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType)
            && !Caching.IsVersionCached(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion()) )
        {
            if(downloadProgress != null)
            {
                downloadProgress.gameObject.SetActive(true);
                downloadProgress.value = 0f;
                
                // this will check right now if there is a bundle, or if it needs to download
                StartCoroutine (DownloadAndCache());
            }
        }
    }
#endregion

    public void SetLocked(bool locked)
    {
        // Info promotion elements have no lock, so nothing changes for them.
        if(machineType == MachineType.INFO_PROMOTION)
        {
            return;
        }

        if(lockSpriteAnimation != null)
        {
            if(locked)
            {
                // Locking rewinds the lock sprite animation. Either way the animation stays
                // disabled until an unlock step starts it.
                lockSpriteAnimation.ResetToBeginning();
            }
            lockSpriteAnimation.enabled = false;
        }

        if(lock2DSprite != null)
        {
            lock2DSprite.gameObject.SetActive(locked);
        }

        if(lockLayer != null)
        {
            lockLayer.alpha = locked ? 1 : 0;
        }
        else
        {
            Debug.LogWarning("no main button " + machineType);
        }
            
        isLocked = locked;


        if(mainButton != null)
        {
            // Unlocking an uncached remote machine leaves the button disabled until
            // DownloadAndCache or StopDownloadAndGiveError enables it again. Locking doesn't touch
            // isEnabled.
            if(!locked
                && !IZSingleton<BundleManager>.Instance.mustUseLocalResourceFolder
                && !IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine(machineType)
                && IZSingleton<BundleManager>.Instance.bundlesReferences.ContainsKey(machineType)
                && !Caching.IsVersionCached(IZSingleton<BundleManager>.Instance.bundlesReferences[machineType], IZSingleton<BundleManager>.Instance.GetBundleVersion()) )
            {
                // disable while we download it
                mainButton.isEnabled = false;
            }

            mainButton.normalSprite = locked ? "button_unlock" : "button_play";
        }
        else
        {
            Debug.LogWarning("no main button " + machineType);
        }
    }

    public IEnumerator PlayGameWalkinAnimation(Action callback = null)
    {
        // The flag lives on the shared LobbySceneController, so a second walk-in anywhere in the
        // lobby is refused.
        if(lobbySceneController.isWalkinAnimationActive)
        {
            Debug.LogWarning("WalkinAnimation already active");
            yield break;
        }
        lobbySceneController.isWalkinAnimationActive = true;

        foreach(var action in OnGameWalkInWillStart)
        {
            // Listeners get true when this run zooms in and false when it zooms back out.
            action.Invoke(this, !zoomed);
        }

        // If we need to center across some object, for the effect, then we wait and call it again
        bool centering = CenterOnThisElement();

        // Starts the slideshow cover fade, which ends the slideshow once the cover is opaque.
        slideshowTimer = 0f;
        slideshowState = LobbyElementSlideshowState.Cover;

        if(centering)
        {
            // Gives the centering spring time to move before the zoom starts from the panel's new
            // position.
            yield return new WaitForSeconds(0.7f);
        }

        lobbySceneController.SaveLobbyState();

        gameWalkInAnimationTweener.SetStartToCurrentValue();
        Vector3 targetPosition;
        // The first zoom records the tween's start and targets it plus (152, 70, -502); the next
        // run returns to that recorded position. zoomed flips only when the tween finishes.
        if(!zoomed)
        {
            originalPosition = gameWalkInAnimationTweener.from;
            targetPosition = originalPosition + zoomDeltaPosition;
        }
        else
        {
            targetPosition = originalPosition;
        }

        // Stored for GameWalkinAnimationEnded, which the tween's finish event calls by method
        // name.
        walkinAnimationEndedCallback = callback;

        gameWalkInAnimationTweener.SetOnFinished(new EventDelegate(this, "GameWalkinAnimationEnded"));
        gameWalkInAnimationTweener.to = targetPosition;
        gameWalkInAnimationTweener.ResetToBeginning();
        gameWalkInAnimationTweener.PlayForward();

        foreach(var action in OnGameWalkInStarted)
        {
            action.Invoke(this, !zoomed);
        }

        // The loading container appears 0.6 s after the zoom starts, not when it ends.
        yield return new WaitForSeconds(0.6F);
        lobbySceneController.slotLoadingAnimationController.ShowLoadingContainer(true);
    }


    public void GameWalkinAnimationEnded()
    {
        // Each finished walk-in tween toggles zoomed and runs the stored callback once, such as
        // the one that opens the slot scene.
        zoomed = !zoomed;
        if(walkinAnimationEndedCallback != null)
        {
            walkinAnimationEndedCallback();
            walkinAnimationEndedCallback = null;
        }
    }

    /// <summary>
    /// Returns false only when a UICenterOnChild parent already centers this element. Otherwise it
    /// returns true, even when nothing moves because the centering script is disabled or no clipped
    /// panel exists.
    /// </summary>
    bool CenterOnThisElement()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);

        if (center != null)
        {
            // Already the centered object -- no need to do anything
            if (center.centeredObject == gameObject)
            {
                return false;
            }

            // Re-center the object only if the script is enabled
            if (center.enabled)
            {
                center.CenterOn(transform);
            }
        }
        else if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
        {
            // Figure out the difference between the panel's position and this object's position
            UIScrollView sv = panel.GetComponent<UIScrollView>();


            // Negating the element's position in panel space gives the panel offset that brings
            // the element to the panel's origin. Axes the scroll view can't move keep the panel's
            // current position.
            Vector3 cp = -panel.cachedTransform.InverseTransformPoint(transform.position);

            if (!sv.canMoveHorizontally) cp.x = panel.cachedTransform.localPosition.x;
            if (!sv.canMoveVertically) cp.y = panel.cachedTransform.localPosition.y;

            // Spring the panel to this calculated position
            SpringPanel.Begin(panel.cachedGameObject, cp, 6f);
        }

        return true;
    }

    float _timeAtLastFrame = 0f;
    float _timeAtCurrentFrame = 0;
    float deltaTime;
}
