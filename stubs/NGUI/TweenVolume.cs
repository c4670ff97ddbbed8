// Stand-in for NGUI's TweenVolume: fades the AudioSource on the object, enabling it only while audible.
using UnityEngine;

public class TweenVolume : UITweener
{
	private AudioSource source;
	private float from;
	private float to;

	public static void Begin(GameObject go, float duration, float targetVolume)
	{
		TweenVolume tween = go.GetComponent<TweenVolume>();
		if (tween == null)
			tween = go.AddComponent<TweenVolume>();
		tween.source = go.GetComponent<AudioSource>();
		tween.from = tween.source.volume;
		tween.to = targetVolume;
		tween.duration = duration;
		tween.Play(true);
		tween.ResetToBeginning();
	}

	protected override void OnUpdate(float factor)
	{
		if (source == null)
			return;
		source.volume = from + (to - from) * factor;
		source.enabled = source.volume > 0.01f;
	}
}
