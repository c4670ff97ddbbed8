// Stand-in for NGUI's UI2DSpriteAnimation: steps the UI2DSprite on its object through frames; playing means enabled.
using UnityEngine;

public class UI2DSpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;
	public Sprite[] frames;

	private int index;
	private float elapsed;

	public bool isPlaying
	{
		get { return enabled; }
	}

	/// <summary>
	/// NGUI's Play rewinds a finished non-looping animation first; here it stays on its last frame.
	/// </summary>
	public void Play()
	{
		enabled = true;
	}

	public void Pause()
	{
		enabled = false;
	}

	public void ResetToBeginning()
	{
		index = 0;
		elapsed = 0f;
		Show();
	}

	private void Update()
	{
		if (frames == null || frames.Length == 0 || framesPerSecond <= 0)
			return;
		elapsed += Time.unscaledDeltaTime;
		float frameTime = 1f / framesPerSecond;
		for (; elapsed >= frameTime && enabled; elapsed -= frameTime)
		{
			if (index + 1 < frames.Length)
				index++;
			else if (loop)
				index = 0;
			else
				enabled = false;
		}
		Show();
	}

	private void Show()
	{
		UI2DSprite sprite = GetComponent<UI2DSprite>();
		if (sprite != null && frames != null && frames.Length > 0)
			sprite.sprite2D = frames[index];
	}
}
