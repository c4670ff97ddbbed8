/*
 * Each frame, tints the wheel frame on or off according to activeWheel when a frame is set, and
 * copies soundEnabled into the arrow clicker's canPlaySound.
 */
using UnityEngine;

public class WheelUIController : MonoBehaviour
{
	public UILabel[] wheelLabels;
	public UIWidget[] wheelLabelContainers;
	public UIWidget wheel;
	public WheelSubType wheelType;
	
	public Color wheelFrameOffColor = Color.white;
	public Color wheelFrameOnColor = Color.white;
	public UISprite wheelFrame;
	
	public WheelArrowClicker clicker;
	public bool activeWheel;
	public bool soundEnabled;
	
	private void Update () {
		if(wheelFrame != null) {
			wheelFrame.color = activeWheel ? wheelFrameOnColor : wheelFrameOffColor;
		}
		clicker.canPlaySound = this.soundEnabled;
	}
}
