/*
 * Drives a slot machine's sound. After the engine finishes initialization, it binds fifteen
 * AudioSource components on this object by their position and loads the theme's
 * SlotAudioReferences prefab, either from local resources or from the downloaded game bundle. It
 * then offers play and stop calls for each stage of a spin, win, big win, free spins, level up and
 * the bonus games, and most of these first check ProfileSettingsManager.SoundsActive. The spin
 * music source is shared state: a timer coroutine waits, then a fade coroutine lowers its volume,
 * and both are started by name so later calls can cancel them. Bonus game methods return clip
 * lengths so callers can time their sequences.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotEngineAudio : MonoBehaviour
{
	/// <summary>
	/// The sources are hidden because OnInitializationCompleted assigns them in code, and any
	/// Inspector value would be overwritten.
	/// </summary>
	[HideInInspector]
	public AudioSource UIButtonSource;
	[HideInInspector]
	public AudioSource spinMusicSource;
	[HideInInspector]
	public AudioSource spinStopSource;
	[HideInInspector]
	public AudioSource winSource;
	[HideInInspector]
	public AudioSource bigWinSource;
	[HideInInspector]
	public AudioSource gameLevelUpLoopSource;
	[HideInInspector]
	public AudioSource gameLevelUpEndSource;
	[HideInInspector]
	public AudioSource bonusGameRoyalReelsSoundsSource;
	[HideInInspector]
	public AudioSource bonusGameRoyalReelsSoundsSource2;
	/// <summary>
	/// This is not a separate component: it is the same AudioSource as gameLevelUpEndSource, so
	/// stopping one stops the other.
	/// </summary>
	[HideInInspector]
	public AudioSource bonusGameRoyalReelsExplanationSource;
	[HideInInspector]
	public AudioSource bonusGameRoyalReelsLoopSource;
	[HideInInspector]
	public AudioSource bonusGameSlotWheelsSoundSource2;
	[HideInInspector]
	public AudioSource bonusGameSlotWheelsHeaderWheelSpinSource;
	[HideInInspector]
	public AudioSource bonusGameSlotWheelsSoundsSource;
	[HideInInspector]
	public AudioSource anticipationSoundsSource;
	[HideInInspector]
	public AudioSource freeSpinsAnimationSoundsSource;
	/// <summary>
	/// This is null until OnInitializationCompleted runs, so every play call that reads a clip
	/// depends on that method having run first.
	/// </summary>
	public SlotAudioReferences audioFiles;
	
	// Reference to all sound collections
	public GameObject buffaloNationSounds;
	public GameObject songOfSirensSounds;
	public GameObject leprechaunSounds;
	public GameObject catsSounds;
	public GameObject mozartSounds;
	public GameObject barsAndSevensSounds;
	public GameObject carmenSounds;
	public GameObject fever7sSounds;
	public GameObject bonusBeeSounds;
	public GameObject royalReelsSounds;
	public GameObject fireWolfSounds;
	public GameObject hitItBigSounds;
	public GameObject whiteBuffaloSounds;
	public GameObject redDragonSounds;
	
	//information variables
	public bool canPlayRoyalReelsBgMusic = false;
	public AudioClip gameLevelUpLoopSound;
	public AudioClip gameLevelUpEndSound;
	/// <summary>
	/// When true, spin music loops and fades out after a delay. When false, each spin plays a
	/// single one-shot clip instead.
	/// </summary>
	public bool loopSpinSound = false;
	/// <summary>
	/// This is the round-robin position into audioFiles.spinSounds. It is used only in SPINNING
	/// mode when looping is off.
	/// </summary>
	public int lastSpinSoundIndex = 0;
	public bool isSpinSoundLooping = false;
	/// <summary>
	/// This is true only while SpinLoopFadeoutCoroutine is lowering the volume. Other methods use
	/// it to choose which coroutine to stop.
	/// </summary>
	public bool isSpinSoundFading = false;
	/// <summary>
	/// This is the number of seconds SpinLoopTimerCoroutine waits before it starts the fade.
	/// </summary>
	public float timeBeforeFadingSpinSoundLoop = 5f;
	public float  fadeTimeSpinSoundLoop = 3f;
	private SlotEngineNGUI slotEngine;
	/// <summary>
	/// This maps lowercase theme keys to the locally referenced sound prefabs. It is used only when
	/// sounds are loaded without a bundle.
	/// </summary>
	private Dictionary<string, GameObject> audioSettingReferences;
	
	#region Initialization and Setup
	public void SetupThemesDictionary()
	{
		// A new dictionary is built on each call, so calling this again does not hit
		// Dictionary.Add's duplicate-key exception.
		audioSettingReferences = new Dictionary<string, GameObject>();
		audioSettingReferences.Add("buffalonation", buffaloNationSounds);
		audioSettingReferences.Add ("songofsirens", songOfSirensSounds);
		audioSettingReferences.Add ("leprechaun", leprechaunSounds);
		audioSettingReferences.Add ("catsofafrica", catsSounds);
		audioSettingReferences.Add ("mozart", mozartSounds);
		audioSettingReferences.Add ("barsandsevens", barsAndSevensSounds);
		audioSettingReferences.Add ("carmen", carmenSounds);
		audioSettingReferences.Add ("bonusbee", bonusBeeSounds);
		audioSettingReferences.Add ("royalreels", royalReelsSounds);
		audioSettingReferences.Add ("fever7s", fever7sSounds);
		audioSettingReferences.Add ("firewolf", fireWolfSounds);
		audioSettingReferences.Add ("hititbig", hitItBigSounds);
		audioSettingReferences.Add ("whitebuffalo", whiteBuffaloSounds);
		audioSettingReferences.Add ("reddragon", redDragonSounds);
	}
	
	// Event called after the slot has finished initialization
	public void OnInitializationCompleted()
	{
		// The GetComponents call requires at least fifteen AudioSources on this GameObject. They
		// are taken in component order, so reordering them in the editor reassigns every role, and
		// fewer than fifteen throws IndexOutOfRangeException.
		slotEngine = GetComponent<SlotEngineNGUI>();

		AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
		UIButtonSource = audioSources[0];
		spinMusicSource = audioSources[1];
		spinStopSource = audioSources[2];
		winSource = audioSources[3];
		bigWinSource = audioSources[4];
		gameLevelUpLoopSource = audioSources[5];
		gameLevelUpEndSource = audioSources[6];
		bonusGameRoyalReelsSoundsSource = audioSources[7];
		bonusGameRoyalReelsSoundsSource2 = audioSources[8];
		bonusGameRoyalReelsLoopSource = audioSources[9];
		bonusGameRoyalReelsExplanationSource = gameLevelUpEndSource;
		bonusGameSlotWheelsSoundSource2 = audioSources[10];
		bonusGameSlotWheelsHeaderWheelSpinSource = audioSources[11];
		bonusGameSlotWheelsSoundsSource = audioSources[12];
		anticipationSoundsSource = audioSources[13];
		freeSpinsAnimationSoundsSource= audioSources[14];
		
		// This must come before the lookup below, which indexes audioSettingReferences by theme.
		SetupThemesDictionary();

		GameObject audioAssets;

		// Local prefabs are used when the bundle manager forces local resources or the machine
		// type is a default one. Otherwise the prefab comes from the required game bundle.
		if (IZSingleton<BundleManager>.Instance.mustUseLocalResourceFolder || IZSingleton<BundleManager>.Instance.IsDefaultSlotMachine((MachineType)slotEngine.slotMachineSettings.machineType))
		{
			// The slotTheme string must match one of the keys exactly, for example "reddragon".
			// Any other value throws KeyNotFoundException.
			audioAssets = Instantiate(audioSettingReferences[slotEngine.slotTheme], Vector3.zero, Quaternion.identity) as GameObject;
		}
		else
		{
			// The asset path is built from the theme, so a theme named "mozart" loads
			// ".../resources/mozart/sounds/SoundReferences.prefab" from the bundle.
			var audioAssetsFromBundle = IZSingleton<BundleManager>.Instance.requiredGameBundle.LoadAsset("assets/slotassets/slotmachineassets/othermachines/resources/" + slotEngine.slotTheme + "/sounds/SoundReferences.prefab") as GameObject;

			audioAssets = Instantiate(audioAssetsFromBundle, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
		audioFiles = audioAssets.GetComponent<SlotAudioReferences>();
		// The big win loop clip is set once here, because CheckSpinMusicDuringBigWin only calls
		// Play on bigWinSource.
		bigWinSource.clip = audioFiles.bigWinLoopSound;
	}
	#endregion
	
	#region Multiple States Sound
	// Sound triggered when pressing the spin button
	public void PlaySpinButtonSound()
	{
		if(!ProfileSettingsManager.SoundsActive) return;
		// The integer Random.Range excludes its upper bound, so for four clips the index is 0 to
		// 3. An empty array would still ask for index 0 and throw.
		UIButtonSource.PlayOneShot(audioFiles.UISpinSounds[Random.Range(0, audioFiles.UISpinSounds.Length)]);
	}
	
	// Sound triggered when the level up overlay opens
	public void PlayGameLevelUpSound()
	{
		if(ProfileSettingsManager.SoundsActive)
		{
			gameLevelUpLoopSource.clip = gameLevelUpLoopSound;
			gameLevelUpLoopSource.Play();
		}
	}
	
	// Sound triggered when the level up overlay closes
	public void StopGameLevelUpSound()
	{
		// There is no sound-setting check here, so the loop can always be stopped even if sounds
		// were turned off while it played.
		gameLevelUpLoopSource.Stop();
	}
	
	/// <summary>
	/// Sound triggered when one of the buttons on the level up menu is clicked.
	/// </summary>
	public void PlayGameLevelUpConclusionSound()
	{
		if(ProfileSettingsManager.SoundsActive)
		{
			// The loop stops before the end sting plays, so the two do not overlap.
			gameLevelUpLoopSource.Stop();
			gameLevelUpEndSource.PlayOneShot(gameLevelUpEndSound);
		}
	}

	#region Royal Reels King Bonus Game Sounds
	/// <summary>
	/// Returns the outro length in seconds so the caller can wait for it, or 0 when sounds are off.
	/// </summary>
	public float PlayRoyalReelsKingBonusGameConclusionSound()
	{
		var clipLength = 0f;
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsSoundsSource.Stop();
			// This also stops gameLevelUpEndSource, because the explanation source is the same
			// component.
			bonusGameRoyalReelsExplanationSource.Stop();
			bonusGameRoyalReelsSoundsSource.PlayOneShot(audioFiles.royalReelsBonusGameOutro);
			clipLength = audioFiles.royalReelsBonusGameOutro.length;
		}
		return clipLength;
	}

	public float PlayRoyalReelsKingBonusGameOpenDoorSound()
	{
		var clipLength = 0f;
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsExplanationSource.Stop();
			// Starting the background loop here is still subject to every condition in
			// PlayRoyalReelsKingBonusGameBgSound.
			PlayRoyalReelsKingBonusGameBgSound();
			bonusGameRoyalReelsSoundsSource.Stop();
			bonusGameRoyalReelsSoundsSource.PlayOneShot(audioFiles.royalReelsBonusGameWindowReveal);
			clipLength = audioFiles.royalReelsBonusGameWindowReveal.length;
		}
		return clipLength;
	}

	public void PlayRoyalReelsKingBonusGamePrizeSound()
	{
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsSoundsSource2.Stop();
			bonusGameRoyalReelsSoundsSource2.PlayOneShot(audioFiles.royalReelsBonusGamePrizeSound);
		}
	}

	public float PlayRoyalReelsKingBonusGameStartSound1()
	{
		var clipLength = 0f;
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsSoundsSource2.Stop();
			bonusGameRoyalReelsSoundsSource2.PlayOneShot(audioFiles.royalReelsBonusGameIntroSound);
			clipLength = audioFiles.royalReelsBonusGameIntroSound.length;
		}
		return clipLength;
	}
	
	public float PlayRoyalReelsKingBonusGameStartSound2()
	{
		var clipLength = 0f;
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsExplanationSource.Stop();
			bonusGameRoyalReelsExplanationSource.PlayOneShot(audioFiles.royalReelsBonusGameIntroSound2);
			clipLength = audioFiles.royalReelsBonusGameIntroSound2.length;
		}
		return clipLength;
	}
	
	public void DisableRoyalReelsBgMusic()
	{
		canPlayRoyalReelsBgMusic = false;
	}

	public void PlayRoyalReelsKingBonusGameBgSound()
	{
		// The loop starts only if it is not already playing and no spin music is playing, so
		// repeated calls never restart it from the beginning.
		if (ProfileSettingsManager.SoundsActive && !bonusGameRoyalReelsLoopSource.isPlaying && !spinMusicSource.isPlaying && canPlayRoyalReelsBgMusic)
		{
			bonusGameRoyalReelsLoopSource.clip = audioFiles.royalReelsBonusGameBgMusic;
			bonusGameRoyalReelsLoopSource.loop = true;
			bonusGameRoyalReelsLoopSource.Play();
		}
	}

	public void StopRoyalReelsKingBonusGameBgSound()
	{
		if (ProfileSettingsManager.SoundsActive)
		{
			bonusGameRoyalReelsLoopSource.Stop();
		}
	}
	#endregion
	#endregion

	#region Base Game and Free Spins Sounds
	// Manages when the spin sound starts/stops right after the big win animation is completed
	public void CheckSpinSoundLoopAfterBigWinAnimation()
	{
		if(!ProfileSettingsManager.SoundsActive) return;
		
		if(loopSpinSound)
		{
       		// Coroutines are started by string name so StopCoroutine with the same name can cancel
       		// them later. This call restarts the fade countdown after a big win, at full volume.
       		StartCoroutine("SpinLoopTimerCoroutine");
       		spinMusicSource.volume = 1.0F;	
		}
	}
	
	// Kills the spin sound. Used mainly when the bonus game is activated.
	public void StopFreeSpinsLoop()
	{
		spinMusicSource.Stop();
	}
	
	public void SetFreeSpinsLoopVolume(float volume = 1)
	{
		// Clamp01 keeps the volume in 0–1, so 1.5 becomes 1 and -0.2 becomes 0.
		volume = Mathf.Clamp01(volume);

		// The volume changes only during free spins, so in the base game this call has no effect.
		if(slotEngine.freeSpinsModeActive) spinMusicSource.volume = volume;
	}
	
	// Manages when the spin sound starts when the spin is initializing
	public void CheckSpinSoundAfterSpinInitialized()
	{
		if(!ProfileSettingsManager.SoundsActive) return;
		
		if(slotEngine.freeSpinsModeActive)
        {
            // The free spins loop is started only once. Later spins leave the running loop and its
            // volume untouched.
            if(!spinMusicSource.isPlaying)
            {
                spinMusicSource.clip = audioFiles.freeSpinsLoop;
                spinMusicSource.loop = true;
                spinMusicSource.volume = 1.0F;
                spinMusicSource.Play();
            }
		}
		else if(!slotEngine.freeSpinsModeActive)
		{
			// Any win sound still playing from the previous spin is cut off when a base game spin
			// begins.
			winSource.Stop();
			
			if(loopSpinSound)
			{
				// If the loop is already playing, it is kept rather than restarted. Any pending
				// fade or fade countdown is cancelled so the music continues through this spin.
				if(spinMusicSource.isPlaying)
				{
					if(isSpinSoundFading)
					{
	            		StopCoroutine("SpinLoopFadeoutCoroutine");
	            		// The volume is restored because the cancelled fade may have left it
	            		// anywhere between 0 and 1.
	            		spinMusicSource.volume = 1.0F;
	            		isSpinSoundFading = false;
					}
					else
					{
						StopCoroutine("SpinLoopTimerCoroutine");
						StopCoroutine("SpinLoopFadeoutCoroutine");
					}
				}
				else
				{
					spinMusicSource.loop = true;
					// Looping always uses the first spin clip.
					spinMusicSource.clip = audioFiles.spinSounds[0];
					spinMusicSource.Play();
					isSpinSoundLooping = true;
				}
			}
			else
			{
				// Turning loop off ensures a clip left on the source from looping mode does not
				// repeat. The one-shots below play independently of the source's clip.
				spinMusicSource.loop = false;
				
				switch(slotEngine.slotEngineMode)
				{
					case (int)SlotEngineMode.SPINNING: 
						spinMusicSource.PlayOneShot(audioFiles.spinSounds[lastSpinSoundIndex]);
						// This cycles through the clips in order: with three clips the index goes
						// 0, 1, 2, 0.
						lastSpinSoundIndex = (lastSpinSoundIndex + 1)%audioFiles.spinSounds.Length;
					break;
					
					default: 
						spinMusicSource.PlayOneShot(audioFiles.spinSounds[Random.Range(0, audioFiles.spinSounds.Length)]);
					break;
				}
			}
		 }
	}
	
	 // Manages when the spin sound stops when the spin is finished
	public void CheckSpinSoundAfterSpinFinished()
	{
		// C# evaluates this as (SoundsActive && freeSpinsAmount == 0) || !freeSpinsModeActive, so
		// outside free spins this block runs whatever the sound setting is.
		if(ProfileSettingsManager.SoundsActive && slotEngine.freeSpinsAmount == 0 || !slotEngine.freeSpinsModeActive)
		{
			// In looping mode the music is not stopped right away. It plays on until the timer and
			// fade coroutines end it.
			if(loopSpinSound) StartCoroutine("SpinLoopTimerCoroutine");
			else if(!slotEngine.freeSpinsModeActive)spinMusicSource.Stop();
		}
		
		//Check if the player won, and if he did, find out which sound plays and play it after some delay.
		if(!ProfileSettingsManager.SoundsActive) return;
		
		switch(slotEngine.slotEngineMode)
		{
			// No win sound is chosen while the engine is still in SPINNING mode.
			case (int)SlotEngineMode.SPINNING: return;
			default: break;
		}
		
		AudioClip winSoundClip = GetWinSoundForCurrentState();

		if(winSoundClip != null)
			StartCoroutine(PlayDelayedWinSound(winSoundClip));
		else
			Debug.LogWarning("no sound for the current spin result");
	}

	public IEnumerator PlayDelayedWinSound(AudioClip audioClip)
	{
		// The wait uses the engine's winSoundAudioDelay, so the win sound plays that many seconds
		// after the reels stop.
		yield return new WaitForSeconds(slotEngine.winSoundAudioDelay);
		winSource.PlayOneShot(audioClip);	
	}

	/// <summary>
	/// Picks the clip for the current result, or returns null when sounds are off, or during free
	/// spins that have no inline bonus or wheel game. A scatter takes priority. Otherwise the
	/// highest paying symbol is used, or the bonus symbol if one was triggered.
	/// </summary>
	public AudioClip GetWinSoundForCurrentState()
	{
		if(!ProfileSettingsManager.SoundsActive) return null;

		AudioClip winSoundClip = null;

		if (!slotEngine.freeSpinsModeActive || slotEngine.slotGotInLineBonus || slotEngine.slotGotBonusWheelGame)
		{
			if(slotEngine.slotGotScatter && !slotEngine.slotGotBonusWheelGame)
			{
				// A null entry in winSounds for the scatter symbol falls back to the shared
				// default win clip.
				if(audioFiles.winSounds[slotEngine.scatterSymbolIndex] != null)				
				{							
					winSoundClip = audioFiles.winSounds[slotEngine.scatterSymbolIndex];
				}
				else
				{
					winSoundClip = audioFiles.winDefaultSound;
				}
			}
			else if(slotEngine.totalWin > 0 || slotEngine.slotGotInLineBonus || slotEngine.slotGotBonusWheelGame)
			{
				int highestPayingSymbolIndex = slotEngine.highestPayingSymbol;
				int highestPayingSymbolWinningLineIndex = slotEngine.highestPayingSymbolWinningLine;
				
				// An inline bonus replaces both the symbol and the line used below. A wheel game
				// replaces only the symbol and keeps the original winning line.
				if(slotEngine.slotGotInLineBonus)
				{
					highestPayingSymbolIndex = slotEngine.bonusGameInlineSymbolIndex;
					highestPayingSymbolWinningLineIndex = slotEngine.inLineBonusGameWinningLine;
				}
				else
				{
					if(slotEngine.slotGotBonusWheelGame) highestPayingSymbolIndex = slotEngine.bonusSymbolIndex;
				}

				bool mainSoundFromSymbolCounter = false;
				SymbolWinSoundType symbolWinSoundType = SymbolWinSoundType.Default;

				// This checks the bounds before indexing symbols, so an index past the symbol list
				// skips the per-count sound lookup.
				if(highestPayingSymbolIndex < slotEngine.symbols.Length && slotEngine.symbols[highestPayingSymbolIndex].mixedSoundsTypes)
				{
					// The array is indexed by match count minus one, so a line of three matching
					// symbols reads entry 2 of winSoundsPerNumberOfSymbols.
					SymbolWinSoundType symbolWinSoundTypeResult = slotEngine.symbols[highestPayingSymbolIndex].winSoundsPerNumberOfSymbols[slotEngine.winningLines[highestPayingSymbolWinningLineIndex].symbolCounter - 1];
						
					if(symbolWinSoundTypeResult != SymbolWinSoundType.Default)
					{
						mainSoundFromSymbolCounter = true;
						symbolWinSoundType = symbolWinSoundTypeResult;											
					}
				}

				// Only the Win type assigns a clip in this switch. Any other non-Default type
				// leaves winSoundClip null, and the caller then logs a warning.
				if (highestPayingSymbolIndex < audioFiles.winSounds.Length && slotEngine.symbols[highestPayingSymbolIndex].mixedSoundsTypes && mainSoundFromSymbolCounter)
				{
					switch (symbolWinSoundType)
					{
						case SymbolWinSoundType.Default:
							break;
						case SymbolWinSoundType.Win:
							winSoundClip = audioFiles.winDefaultSound;
							break;
					}
				}
				else if (highestPayingSymbolIndex < audioFiles.winSounds.Length && audioFiles.winSounds[highestPayingSymbolIndex] != null && slotEngine.slotGotBonusWheelGame && highestPayingSymbolIndex == slotEngine.bonusSymbolIndex)
				{
					winSoundClip = audioFiles.winSounds[highestPayingSymbolIndex];
				}
				else if (highestPayingSymbolIndex < audioFiles.winSounds.Length && audioFiles.winSounds[highestPayingSymbolIndex] != null && highestPayingSymbolIndex != slotEngine.scatterSymbolIndex && highestPayingSymbolIndex != slotEngine.bonusSymbolIndex)
				{
					winSoundClip = audioFiles.winSounds[highestPayingSymbolIndex];
				} else
				{
					winSoundClip = audioFiles.winDefaultSound;
				}
			}
		}
		return winSoundClip;
	}

	// Plays the free spins conclusion sound.
	public void PlayFreeSpinsConclusionSound()
	{
		// Cancels every coroutine on this component, including the spin fade timers and any
		// delayed win sound not yet played, so none of them fires after the conclusion sound.
		StopAllCoroutines();

		if(ProfileSettingsManager.SoundsActive)
		{
			winSource.PlayOneShot(audioFiles.freeSpinsWinSound);
		}                        
	}
	
	// Plays the big win conclusion sound.
	public void PlayBigWinConclusionSound()
	{
		if(ProfileSettingsManager.SoundsActive)
        {
			// Stopping first ends the looping big win clip before the end sting plays as a
			// one-shot.
			bigWinSource.Stop();
	        bigWinSource.PlayOneShot(slotEngine.audioEngine.audioFiles.bigWinEndLoopSound);
        }                                    
	}
	
	// Spin sound fade-out routine
	IEnumerator SpinLoopTimerCoroutine ()
	{
        float timer = 0f;
  
      	// Time is counted with Time.deltaTime, so with the default of 5 the fade starts about five
      	// seconds after this coroutine begins.
      	while(timer < timeBeforeFadingSpinSoundLoop)
        {
           	timer += Time.deltaTime;
			yield return null;
		}

       	// The fade is skipped while a big win is showing. Yielding on the nested coroutine keeps
       	// this one alive until the fade finishes.
       	if(!slotEngine.slotGotBigWin) yield return StartCoroutine("SpinLoopFadeoutCoroutine");
	}

	IEnumerator SpinLoopFadeoutCoroutine()
	{
		isSpinSoundFading = true;
		float timer = 0f;
    
      	while(timer/fadeTimeSpinSoundLoop < 1)
       	{
			timer += Time.deltaTime;					
			// The volume falls linearly: with a 3 second fade, 1.5 seconds in gives 1 - 0.5 = 0.5.
			spinMusicSource.volume = 1 - (timer/fadeTimeSpinSoundLoop);			
	        yield return null;
      	}
      	
      	spinMusicSource.Stop();
      	// The volume is reset after stopping so the next Play starts at full level.
      	spinMusicSource.volume = 1.0F;
       	isSpinSoundFading = false;
	}
	
	// Plays the big win sound
	public void CheckSpinMusicDuringBigWin()
	{
		if(!ProfileSettingsManager.SoundsActive) return;
		
		if(loopSpinSound && !slotEngine.freeSpinsModeActive)
		{
			// In looping base game mode the spin music is ducked to 0.3 under the big win rather
			// than stopped. Whichever coroutine would end it is cancelled.
			if(spinMusicSource.isPlaying)
			{
				if(isSpinSoundFading)
				{
            		StopCoroutine("SpinLoopFadeoutCoroutine");
            		isSpinSoundFading = false;
            		spinMusicSource.volume = 0.3F;
				}
				else
				{
					StopCoroutine("SpinLoopTimerCoroutine");
            		spinMusicSource.volume = 0.3F;
				}
			}
		}
		else
		{
			spinMusicSource.Stop();
		}
		
       	winSource.Stop();
       	// This loops the bigWinLoopSound clip assigned during initialization until
       	// PlayBigWinConclusionSound stops it.
       	bigWinSource.loop = true;
	    bigWinSource.Play(); 
	}
	#endregion

	#region Triple Wheels Bonus Game Sounds
	public float PlayTripleWheelsOpeningSound()
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		// The length is read from the clip directly, so a missing clip throws here rather than
		// returning 0.
		float soundLength = audioFiles.tripleWheelsBonusGameWheelShow.length;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(audioFiles.tripleWheelsBonusGameWheelShow);

		return soundLength;
	}

	public float PlayTripleWheelsHeaderWheelSpinSound(int headerIndex = 0)
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		AudioClip headerWheelSpinAudioClip = null;

		// Header indexes 0–2 pick their own clip. Any other value falls back to the first header's
		// clip.
		switch(headerIndex)
		{
			case 0: headerWheelSpinAudioClip = audioFiles.tripleWheelsBonusGameHeaderWheelSpin_1; break;
			case 1: headerWheelSpinAudioClip = audioFiles.tripleWheelsBonusGameHeaderWheelSpin_2; break;
			case 2: headerWheelSpinAudioClip = audioFiles.tripleWheelsBonusGameHeaderWheelSpin_3; break;
			default: headerWheelSpinAudioClip = audioFiles.tripleWheelsBonusGameHeaderWheelSpin_1; break;
		}

		// A missing clip returns 0 seconds, so callers waiting on the length do not stall.
		float soundLength = headerWheelSpinAudioClip != null ? headerWheelSpinAudioClip.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(headerWheelSpinAudioClip);

		return soundLength;
	}

	public float PlayTripleWheelsExplanationSound(bool[] wheelActiveState)
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;
		
		int wheelActiveStateCounter = 0;

		// Only the number of true entries is counted here. The branches below then check positions
		// 0–2 to choose the clip.
		foreach(bool active in wheelActiveState)
		{
			if(active) wheelActiveStateCounter++;
		}

		AudioClip wheelSpinningAudioClip = null;

		switch(wheelActiveStateCounter)
		{
			// A single active wheel at position 0 or 1 has its own clip. Position 2 alone only
			// logs and leaves the clip null.
			case 1: 
				if(wheelActiveState[0])
					wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_1; 
				else if(wheelActiveState[1])
					wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_2; 
				else if(wheelActiveState[2])
					Debug.Log("PlayWheelsExplanationSound state with no sound " + wheelActiveState); 
			break;
			case 2: 
				if(wheelActiveState[0] && wheelActiveState[1])
					wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_1_2; 
				else if(wheelActiveState[0] && wheelActiveState[2])
					wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_1_3; 
				else if(wheelActiveState[1] && wheelActiveState[2])
					wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_2_3; 
				else
					Debug.Log("PlayWheelsExplanationSound state with no sound " + wheelActiveState); 
			break;
			case 3: wheelSpinningAudioClip = audioFiles.tripleWheelsBonusGameSpinningWheels_1_2_3; break;
			// No active wheels, or more than three active entries, leave the clip null and the
			// returned length 0.
			default: wheelSpinningAudioClip = null; break;
		}

		float soundLength = wheelSpinningAudioClip != null ? wheelSpinningAudioClip.length : 0f;

		bonusGameSlotWheelsSoundSource2.PlayOneShot(wheelSpinningAudioClip);

		return soundLength;
	}

	public float PlayTripleWheelsHeaderWheelStopSound(bool win)
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		AudioClip headerWheelSpinStop = null;

		// A winning stop plays the "on" clip and a losing stop plays the "off" clip.
		if(win) headerWheelSpinStop = audioFiles.tripleWheelsBonusGameHeaderWheelOn;
		else headerWheelSpinStop = audioFiles.tripleWheelsBonusGameHeaderWheelOff;

		float soundLength = headerWheelSpinStop != null ? headerWheelSpinStop.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(headerWheelSpinStop);

		return soundLength;
	}

	public float PlayTripleWheelsWinPopupSound()
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;
		
		AudioClip winPopup = audioFiles.tripleWheelsBonusGameSpinsComplete;

		float soundLength = winPopup != null ? winPopup.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(winPopup);

		return soundLength;
	}

	public float PlayTripleWheelsBonusGameWheelSpinEnd()
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		AudioClip headerWheelSpinEnd = audioFiles.tripleWheelsBonusGameWheelSpinEnd;

		float soundLength = headerWheelSpinEnd != null ? headerWheelSpinEnd.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(headerWheelSpinEnd);

		return soundLength;
	}
	#endregion

	#region Single Wheel Bonus Game Sounds
	public float PlaySingleWheelBonusGameOpeningSound()
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		AudioClip singleWheelBonusGameWheelShow = audioFiles.singleWheelBonusGameWheelShow;

		float soundLength = singleWheelBonusGameWheelShow != null ? singleWheelBonusGameWheelShow.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(singleWheelBonusGameWheelShow);

		return soundLength;
	}

	public float PlaySingleWheelBonusGameWheelSpinEnd()
	{
		if(!ProfileSettingsManager.SoundsActive) return 0f;

		AudioClip singleWheelBonusGameWheelSpinEnd = audioFiles.singleWheelBonusGameWheelSpinEnd;

		float soundLength = singleWheelBonusGameWheelSpinEnd != null ? singleWheelBonusGameWheelSpinEnd.length : 0f;

		bonusGameSlotWheelsSoundsSource.PlayOneShot(singleWheelBonusGameWheelSpinEnd);

		return soundLength;
	}
	#endregion
}
