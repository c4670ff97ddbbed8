// Stand-in for NGUI's UIWidget: colour, depth and width are kept; nothing is drawn or laid out.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;

	public void SetAnchor(Transform target)
	{
	}
}
