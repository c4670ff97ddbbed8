// Stand-in for NGUI's UITexture: shows a texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
