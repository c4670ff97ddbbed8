// Stand-in for NGUI's UIAtlas and UISpriteData: a named list of sprites.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		foreach (UISpriteData sprite in spriteList)
			if (sprite.name == name)
				return sprite;
		return null;
	}
}

public class UISpriteData
{
	public string name;
}
