// Stand-in for NGUI's UIGrid: its children in name order (inactive ones too); no layout is computed.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			children.Add(transform.GetChild(i));
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return children;
	}

	public void AddChild(Transform child)
	{
		child.parent = transform;
		repositionNow = true;
	}

	// As in NGUI, the child stays parented: it only leaves the next layout, which is not computed here.
	public bool RemoveChild(Transform child)
	{
		return child.parent == transform;
	}
}
