/*
 * Holds UI atlases that AtlasSpriteParser searches in array order.
 */
using UnityEngine;

public class AtlasReferencesContainer : MonoBehaviour {

	public UIAtlas[] atlasReferences;
}
