// Stand-in for NGUI's UICenterOnChild and UICenterOnClick: remembers the child that was centred; nothing scrolls.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject { get; private set; }

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
	}
}

public class UICenterOnClick : MonoBehaviour
{
}
