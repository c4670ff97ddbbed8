/*
 * Counts a millisecond value down to zero on a coroutine and rewrites the label each interval as
 * hours, minutes and seconds. StartCountdown sets the remaining time and starts the loop, while
 * StopCountdown ends it and tells the callback whether zero was reached.
 */
using UnityEngine;
using System.Collections;
using System;

public class Countdown : MonoBehaviour {

    public UILabel label;
    public int intervalUpdateInSeconds = 1;
    public string format = "{0:D2}:{1:D2}:{2:D2}"; //time in hh:mm:ss format
    public bool hideZeroValue = true;

    private double coutdownToMilliseconds;
    private DateTime lastTick;
    private bool shouldAnimate = false;
    private Action<bool> endCallback;

    private Coroutine countRoutine;

    void Start()
    {
    }

    public void StartCountdown(double coutdownToMilliseconds, System.Action<bool> endCallback = null)
    {
        this.coutdownToMilliseconds = coutdownToMilliseconds;
        this.endCallback = endCallback;
        // Resetting lastTick here makes the first tick subtract only the time elapsed since this
        // call.
        lastTick = DateTime.Now;

        // A call while the countdown is running replaces the remaining time and callback without
        // starting a second coroutine.
        if (!shouldAnimate)
        {
            shouldAnimate = true;
            countRoutine = StartCoroutine( Count() );
        }
    }

    public void StopCountdown(bool reachedTheEnd = false)
    {
        shouldAnimate = false;

        if (countRoutine != null) {
            StopCoroutine(countRoutine);
            countRoutine = null;
        }

        // The callback also fires on a manual stop, with false.
        if (endCallback != null)
            endCallback(reachedTheEnd);
    }

    public double GetMillisecondsToCountDownEnd()
    {
        return coutdownToMilliseconds;
    }

    private IEnumerator Count()
    {
        while (shouldAnimate)
        {
            // Subtracting the measured wall-clock time, instead of the interval, keeps the count
            // accurate when waits run late.
            coutdownToMilliseconds -= DateTime.Now.Subtract(lastTick).TotalMilliseconds ;
            TimeSpan newTimespan = TimeSpan.FromMilliseconds(coutdownToMilliseconds);
            lastTick = DateTime.Now;

            if ( label != null) {
                if (hideZeroValue && coutdownToMilliseconds <= 0)
                    label.text = string.Empty;
                else
                    label.text = string.Format(format, (int)newTimespan.TotalHours, newTimespan.Minutes, newTimespan.Seconds);
            }

            // With 500 ms left, TotalSeconds is 0.5 and the loop continues; with -20 ms, it stops
            // and passes true to the callback.
            if (newTimespan.TotalSeconds <= 0)
                StopCountdown(true);

            yield return new WaitForSeconds(intervalUpdateInSeconds);
        }
    }

    public bool IsCoundownRunning()
    {
        return shouldAnimate;
    }
    
}
