// Stand-in for NGUI's UIButton: an enabled state and the sprite it shows on its own UISprite; colours are not drawn.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	private bool disabled;
	private string normal;

	public bool isEnabled
	{
		get { return enabled && !disabled; }
		set { disabled = !value; }
	}

	public string normalSprite
	{
		get { return normal; }
		set
		{
			normal = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	public void UpdateColor(bool instant)
	{
	}
}
