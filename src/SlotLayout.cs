/*
 * Inspector-set position, scale, spritesheet frame count and reel data for a slot layout.
 */
using UnityEngine;

public class SlotLayout : MonoBehaviour
{
	public Vector3 slotPosition;
	public Vector3 slotScale;
	public int spritesheetsTotalFrames;
	public SlotReelData[] slotReels;
}
