using UnityEngine;
/// <summary>
/// State for counting a number label from shownValue up to targetValue.
/// </summary>
public class LabelAnimationParams {
    public float shownValue;
    public float targetValue;
    public float animationSpeed;		// base speed (frame*sec)/(units)
    public float animationMaxTime;      // max time (sec), so max speed = units/(maxTime*framerate)
    public LabelAnimationParams() {
        // A shownValue of -1 marks that nothing has been shown yet; Clear returns to that state.
        shownValue = -1;
        targetValue = 0;
        animationSpeed = 0.1f;          // one credit in 10 seconds (no framerate considered)
        animationMaxTime = 2f;          // two seconds at most
    }
    public void Clear() {
        shownValue = -1;
        targetValue = 0;
    }
}
