using UnityEngine;
using System;
    
/// <summary>
/// Bonus wheel clicker class.
/// This script is added to the arrow on the bonus wheel to provides "click" sounds
/// It responds to OnTrigger with the invisible colliders that are added to the wheel
/// Add script to the wheel, and set the tag on the invisible colliders
/// </summary>
public class WheelArrowClicker : MonoBehaviour {

    public AudioClip[] wheelClickSound;
    private AudioSource[] wheelMusicSources;
    public bool canPlaySound = false;
    /// <summary>
    /// MinValue makes the first trigger always pass the pause check.
    /// </summary>
    private DateTime lastClickTime = DateTime.MinValue;
    public float clickerMinPauseInMillis = 100;

    private void Start() {
        if (wheelMusicSources == null){
            wheelMusicSources = gameObject.GetComponents <AudioSource>();
        }
    }

    public AudioSource GetAudioSource() {

        if (wheelMusicSources == null){
            wheelMusicSources = gameObject.GetComponents <AudioSource>();
        }

        // A single source is returned even while it plays; PlayOneShot layers the new click over
        // the one still playing.
        if (wheelMusicSources.Length == 1) {
            return wheelMusicSources[0];
        }

        // Otherwise the first idle source is preferred, so rapid clicks spread across the sources.
        for (int k = 0; k < wheelMusicSources.Length; k++) {
            AudioSource temp = wheelMusicSources[k];
            if (!temp.isPlaying) {
                return temp;
            }
        }

        int randomIndex = UnityEngine.Random.Range(0, wheelMusicSources.Length);
        return wheelMusicSources[randomIndex];

    }

    public void PlayWheelClickSound() {

        AudioSource source = GetAudioSource();
        // Integer Random.Range excludes its upper bound, so any clip can be picked; an empty clip
        // array throws here.
        source.PlayOneShot(wheelClickSound[UnityEngine.Random.Range(0, wheelClickSound.Length)]);

    }

    /// <summary>
    /// This produces the click noises, but it uses the tags to control this.
    /// If the trigger is not on the gameObject it won't play the right noise.
    /// </summary>
    private void OnTriggerEnter(Collider other) {

        // Only colliders carrying this object's tag produce clicks.
        if (gameObject.tag != null && gameObject.tag != other.gameObject.tag) {
            return;
        }

        if (!ProfileSettingsManager.SoundsActive || !canPlaySound) {
            return;
        }

        // With 100 ms, triggers at 0, 60 and 130 ms play at 0 and 130; the dropped one at 60 does
        // not restart the timer.
        TimeSpan difference = DateTime.Now - lastClickTime;
        double milli = difference.TotalMilliseconds;
        if (milli > clickerMinPauseInMillis) {
            PlayWheelClickSound();
            lastClickTime = DateTime.Now;         
        } else {
            Debug.Log("avoiding to play tick");
            Debug.Log("elapsed:" + milli);
        }

    }

}
