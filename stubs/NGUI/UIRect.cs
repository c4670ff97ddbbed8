// Stand-in for NGUI's UIRect: the base of widgets and panels; alpha is kept, nothing is drawn or anchored.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public float alpha = 1f;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public void Update()
	{
	}
}
