/*
 * Runs a looping lobby background. A camera tween pans over a shuffled list of focus points on the
 * current slideshow image and then returns to the origin. An alpha tween then cross-fades to a
 * different, randomly chosen image, and the panning starts again. Start begins the first pan.
 * After that, only CameraTweenFinished (after each pan) and FadingTweenFinished (after each fade)
 * move the sequence forward, sharing the index fields between them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LobbyBackgroundAnimationElement {
    public Sprite slideShowImage;
    public List<Vector3> imageFocusPositions;
}

public class LobbyBackgroundAnimationManager : MonoBehaviour {

    public TweenPosition backgroundCameraTweener;
    public TweenAlpha fadingLayerTweener;
    public UI2DSprite fixedSlideshowLayer;
    public UI2DSprite fadingSlideshowLayer;
    public LobbyBackgroundAnimationElement[] slideshowElements;

    /// <summary>
    /// Flips between FadeIn and FadeOut on each transition, which decides which of the two sprite
    /// layers receives the next image.
    /// </summary>
    private LobbyBackgroundAnimationState animationState;

    private int actualSlideshowElementIndex;
    private int nextSlideshowElementIndex;
    /// <summary>
    /// Runs from 0 to one past the focus-point count. With 3 points, values 0–2 pan to points, 3
    /// pans to cameraResetPosition, and 4 triggers the image transition.
    /// </summary>
    private int actualPointOfInterestIndex;
    private Vector3 cameraResetPosition = new Vector3(0.0f ,0.0f, 0.0f);

    // Use this for initialization
    private void Start() {

        // Random.Range with int arguments excludes the upper bound, so any array index can come
        // up. The point index is still 0 here, so the first pan targets the first shuffled point.
        actualSlideshowElementIndex = Random.Range(0, slideshowElements.Length);
        fixedSlideshowLayer.sprite2D = slideshowElements[actualSlideshowElementIndex].slideShowImage;
        ShufflePointOfInterestList(slideshowElements[actualSlideshowElementIndex].imageFocusPositions);

        // The start is captured from the camera's current position before the target is set, so
        // each pan continues from where the last one ended.
        backgroundCameraTweener.SetStartToCurrentValue();
        backgroundCameraTweener.to = slideshowElements[actualSlideshowElementIndex].imageFocusPositions[actualPointOfInterestIndex];
        backgroundCameraTweener.ResetToBeginning();
        backgroundCameraTweener.PlayForward();

    }

    public void CameraTweenFinished() {

        bool shouldPlayTween = false;

        actualPointOfInterestIndex++;

        if(actualPointOfInterestIndex > slideshowElements[actualSlideshowElementIndex].imageFocusPositions.Count) {

            //Sequence finished -> swap animation state and show next image
            SetupBackgroundTransition();

        }
        else if(actualPointOfInterestIndex == slideshowElements[actualSlideshowElementIndex].imageFocusPositions.Count) {

            //Show last poi and reset to original position
            backgroundCameraTweener.to = cameraResetPosition;
            shouldPlayTween = true;

        }
        else {

            //Show next poi
            backgroundCameraTweener.to = slideshowElements[actualSlideshowElementIndex].imageFocusPositions[actualPointOfInterestIndex];
            shouldPlayTween = true;

        }

        if(shouldPlayTween) {

            backgroundCameraTweener.SetStartToCurrentValue();
            backgroundCameraTweener.ResetToBeginning();
            backgroundCameraTweener.PlayForward();
        }

    }

    private void SetupBackgroundTransition() {

        GetNextSlideshowElementIndex();
        actualSlideshowElementIndex = nextSlideshowElementIndex;

        // In FadeIn, the new image goes on the fading layer, which fades up to cover the fixed
        // one. In FadeOut, it goes on the fixed layer, and the fading layer fades out to reveal
        // it. After the first transition, the layer being changed is the one the previous fade
        // left hidden.
        switch(animationState) {
        case LobbyBackgroundAnimationState.FadeIn:

            animationState = LobbyBackgroundAnimationState.FadeOut;
            fadingSlideshowLayer.sprite2D = slideshowElements[actualSlideshowElementIndex].slideShowImage;
            fadingLayerTweener.SetStartToCurrentValue();
            fadingLayerTweener.to = 1.0f;
            break;

        case LobbyBackgroundAnimationState.FadeOut:

            animationState = LobbyBackgroundAnimationState.FadeIn;
            fixedSlideshowLayer.sprite2D = slideshowElements[actualSlideshowElementIndex].slideShowImage;
            fadingLayerTweener.SetStartToCurrentValue();
            fadingLayerTweener.to = 0.0f;
            break;
        }

        // Only the fade starts here; panning resumes from FadingTweenFinished, which restarts the
        // point index at 0.
        StartPOISequence();
    }

    private void StartPOISequence() {

        ShufflePointOfInterestList(slideshowElements[actualSlideshowElementIndex].imageFocusPositions);

        fadingLayerTweener.ResetToBeginning();
        fadingLayerTweener.PlayForward();
    }

    public void FadingTweenFinished() {

        actualPointOfInterestIndex = 0;
        backgroundCameraTweener.SetStartToCurrentValue();
        backgroundCameraTweener.to = slideshowElements[actualSlideshowElementIndex].imageFocusPositions[actualPointOfInterestIndex];
        backgroundCameraTweener.ResetToBeginning();
        backgroundCameraTweener.PlayForward();

    }

    private void GetNextSlideshowElementIndex() {

        // Seeding with the current index forces at least one draw, and draws repeat until a
        // different image comes up, so the same image is not shown twice in a row.
        nextSlideshowElementIndex = actualSlideshowElementIndex;

        while(nextSlideshowElementIndex == actualSlideshowElementIndex) {
            nextSlideshowElementIndex = Random.Range(0, slideshowElements.Length);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle that reorders the element's own list in place. With 3 points: n=2 swaps
    /// index 2 with a random index 0–2, then n=1 swaps index 1 with index 0 or 1. Lists of 0 or 1
    /// points stay as they are.
    /// </summary>
    private void ShufflePointOfInterestList(List<Vector3> pointOfInterestList) {

        int n = pointOfInterestList.Count;

        while(n > 1) {

            n--;
            int k = Random.Range(0, n + 1);
            Vector3 value = pointOfInterestList[k];
            pointOfInterestList[k] = pointOfInterestList[n];
            pointOfInterestList[n] = value;

        }
    }
}
