// Stand-in for NGUI's UIWrapContent: lays its children out along x in name order and reports each placed item.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public OnInitializeItem onInitializeItem;

	private const float ItemSize = 100f;

	public void SortAlphabetically()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			children.Add(transform.GetChild(i));
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = new Vector3(i * ItemSize, 0f, 0f);
			if (onInitializeItem != null)
				onInitializeItem(children[i].gameObject, i, i);
		}
	}
}
