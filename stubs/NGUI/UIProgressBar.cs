// Stand-in for NGUI's UIProgressBar and UISlider: a value from 0 to 1.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UISlider : UIProgressBar
{
}
