/*
 * Drives one header wheel's spin as a timed sequence in Update: a loop animation, then a short
 * stop animation on a win, then a pause, after which the end callback runs. Animate sets the
 * timers and the win flag. Update counts the timers down in that order and sets the active flags.
 * UpdateUI applies those flags to the sprites, plays or pauses the animations, and plays the spin
 * and stop sounds when an animation's playing state changes.
 */
using UnityEngine;

public class HeaderWheelController : MonoBehaviour {
	public UI2DSpriteAnimation stopAnimation;
	public UI2DSpriteAnimation loopAnimation;
	public UI2DSprite fullOffImage;
	public UISprite numberOn;
	public UISprite numberOff;
	public Color numberOffColor = Color.white; 
	public Color numberOnColor = Color.white;
	public SlotEngineAudio audioEngine;
	[HideInInspector]
	public int headerWheelIndex;

	private float loopAnimationDuration = 2.5f;
	private float loopAnimationTimer = 0;

	private float stopAnimationDuration = 0.33334f;
	private float stopAnimationTimer = 0;

	private float endPauseDuration = 1f;
	private float endPauseTimer = 0;

	private bool win;
	private bool animating;

	private System.Action animationCallback;

	private bool stopAnimationActive;
	private bool loopAnimationActive;

	private bool fullOffImageActive = true;

	private bool stopSoundPlayed;

	public bool isAnimating{
		get{
			return animating;
		}
	}

	/// <summary>
	/// A win is reported only after the loop and stop phases have run out, so during them this
	/// reads false even for a win.
	/// </summary>
	public bool showingStateWin{
		get{
			if (animating && ((loopAnimationTimer + stopAnimationTimer) > 0))
				return false;
			return win;
		}
	}

	void Start(){
		stopAnimation.framesPerSecond = 15;
		loopAnimation.framesPerSecond = 20;
		UpdateUI();
	}

	/// <summary>
	/// Stops both animations at frame zero and shows only the off image. Called mid-spin, it drops
	/// the timers but keeps animationCallback, which then runs on the next Update.
	/// </summary>
	public void Reset(){
		stopAnimationTimer = 0;
		loopAnimationTimer = 0;
		stopAnimation.Pause();
		stopAnimation.ResetToBeginning();
		loopAnimation.Pause();
		loopAnimation.ResetToBeginning();
		stopSoundPlayed = false;

		win = false;
		animating = false;
		stopAnimationActive = false;
		loopAnimationActive = false;
		fullOffImageActive = true;
		UpdateUI();
	}

	private void UpdateUI(){
		stopAnimation.gameObject.SetActive(stopAnimationActive);
		loopAnimation.gameObject.SetActive(loopAnimationActive);
		fullOffImage.gameObject.SetActive(fullOffImageActive);

		if(loopAnimationActive || stopAnimationActive){
			numberOff.gameObject.SetActive(true);
			numberOn.gameObject.SetActive(false);			
		}else{
			numberOff.gameObject.SetActive(!win);
			numberOn.gameObject.SetActive(win);
		}

		// numberOff takes numberOnColor while animating, so the off number looks lit during the
		// spin.
		numberOff.color = animating ? numberOnColor : numberOffColor; 

		// Comparing against isPlaying makes Play and its sound happen once, on the change, and not
		// on every frame.
		if(stopAnimationActive != stopAnimation.isPlaying){
			if(stopAnimationActive){
				stopAnimation.Play();
				audioEngine.PlayTripleWheelsHeaderWheelStopSound(win);
				stopSoundPlayed = true;
			}else{
				stopAnimation.Pause();
			}
		}

		if(loopAnimationActive != loopAnimation.isPlaying){
			if(loopAnimationActive){
				loopAnimation.Play();
				audioEngine.PlayTripleWheelsHeaderWheelSpinSound(headerWheelIndex);
			}else{
				loopAnimation.Pause();
			}
		}
	}

	void Update(){
		if (animating) {
			float deltaTime = Time.deltaTime;
			if (loopAnimationTimer > 0) {
				loopAnimationTimer -= deltaTime;
				stopAnimationActive = false;
				loopAnimationActive = true;
				fullOffImageActive = false;
			} else if (stopAnimationTimer > 0) {
				stopAnimationTimer -= deltaTime;
				stopAnimationActive = true;
				loopAnimationActive = false;
				fullOffImageActive = false;
			} else if (endPauseTimer > 0) {
				endPauseTimer -= deltaTime;
				// A loss has no stop animation, so its stop sound plays once at the start of the
				// pause.
				if(!win && !stopSoundPlayed){
					audioEngine.PlayTripleWheelsHeaderWheelStopSound(win);
					stopSoundPlayed = true;
				}
				stopAnimationActive = false;
				loopAnimationActive = false;
				fullOffImageActive = !win;
			} else {
				stopAnimationActive = false;
				loopAnimationActive = false;
				fullOffImageActive = !win;
				animating = false;
			}
			UpdateUI ();
		}

		// The callback runs on the first frame after animating ends and is then cleared, so it
		// runs once.
		if (!animating && animationCallback != null) {
			animationCallback ();
			animationCallback = null;
		}
	}
	
	public void Animate(bool win, System.Action animationEndCallback){
		animationCallback = animationEndCallback;
		Reset();
		this.win = win;
		// A win runs a 2.5 s loop, a 0.33 s stop and a 1.5 s pause, about 4.3 s in all; a loss
		// runs a 2.5 s loop and a 0.6 s pause, 3.1 s.
		loopAnimationTimer = loopAnimationDuration;
		if (win) {
			stopAnimationTimer = stopAnimationDuration;
			endPauseDuration = 1.5f;
		} else {
			stopAnimationTimer = 0;
			endPauseDuration = 0.6f;
		}
		endPauseTimer = endPauseDuration;
		animating = true;
	}
}
