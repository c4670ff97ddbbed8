// Stand-in for NGUI's UIScrollView: the directions it may move in (horizontal, as NGUI's default).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public bool canMoveHorizontally = true;
	public bool canMoveVertically = false;
}
