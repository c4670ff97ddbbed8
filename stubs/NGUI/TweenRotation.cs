// Stand-in for NGUI's TweenRotation: tweens localEulerAngles component by component, so turns past 360 degrees work.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localEulerAngles = from + (to - from) * factor;
	}

	public override void SetStartToCurrentValue()
	{
		from = transform.localEulerAngles;
	}
}
