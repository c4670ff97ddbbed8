// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on the same object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	private float ownAlpha = 1f;

	private float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : ownAlpha;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
				rect.alpha = value;
			ownAlpha = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}
}
