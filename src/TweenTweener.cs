/*
 * Sets a position tween's endpoints relative to an anchor widget, adding the from and to offsets
 * to the anchor's local position after the first frame ends, then plays it if playOnStart is set.
 */
using UnityEngine;
using System.Collections;

public class TweenTweener : MonoBehaviour 
{
    [SerializeField]
    bool playOnStart = false;

    [SerializeField]
    UIRect anchorPoint;

    [SerializeField]
    TweenPosition tween;

    [SerializeField]
    Vector3 positionFrom;

    [SerializeField]
    Vector3 positionTo;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        tween.from = anchorPoint.cachedTransform.localPosition + positionFrom;
        tween.to = anchorPoint.cachedTransform.localPosition + positionTo;

        if(playOnStart)
        {
            tween.Play();
        }
    }
}
