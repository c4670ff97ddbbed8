/*
 * Finds the atlas that holds the sprite named on the attached UISprite and assigns that atlas.
 * Start picks the atlas list, using the custom container when enabled and otherwise a Resources
 * asset, and caches the UISprite. While mustUpdate is set, Update calls ParseAtlases if the sprite
 * is missing from the current atlas. ParseAtlases clears mustUpdate whether or not it finds the
 * sprite, so UpdateAtlas must be called to search again.
 */
using UnityEngine;

public class AtlasSpriteParser : MonoBehaviour 
{
	AtlasReferencesContainer atlasReferences;
	public AtlasReferencesContainer customAtlasReferences;
	public bool useCustomAtlasReferences;

	public string spriteName = string.Empty;
	bool mustUpdate = true;

	UISprite spriteComponent;
	UIButton buttonComponent;

	void Start()
	{
		if(useCustomAtlasReferences)
		{
			if(customAtlasReferences == null)
			{
				Debug.LogWarning("Can't find custom atlas references");
			}
			else
			{
				atlasReferences = customAtlasReferences;
			}
		}
		else
		{
			atlasReferences = Resources.Load<AtlasReferencesContainer>("SlotAtlasReferences");
			if(atlasReferences == null)
			{
				Debug.LogWarning("Can't find slot atlas references");
			}
		}

		//we get references
		spriteComponent = gameObject.GetComponent<UISprite>();
		if(spriteComponent == null)
		{
			Debug.LogWarning(gameObject.name+": cannot find spriteComponent");
		}
	}

	void Update()
	{
		if(mustUpdate)
		{
			//now we check for the correct atlas
			if(spriteName != spriteComponent.spriteName)
			{
				// A search runs only when there is no atlas or the current atlas lacks the sprite,
				// so a sprite that already resolves is left alone.
				if(spriteComponent.atlas == null || spriteComponent.atlas.GetSprite(spriteComponent.spriteName) == null)
				{
					ParseAtlases(spriteComponent.spriteName);
				}
			}
		}


	}

	public void UpdateAtlas()
	{
		mustUpdate = true;
	}

	void ParseAtlases(string name)
	{
		for(int i = 0; i < atlasReferences.atlasReferences.Length; i++)
		{
			if(atlasReferences.atlasReferences[i] != null)
			{
				if(atlasReferences.atlasReferences[i].GetSprite(name) != null)
				{
					spriteComponent.atlas = atlasReferences.atlasReferences[i];
					this.spriteName = name;
					mustUpdate = false;
					break;
				}
			}
			else
			{
				mustUpdate = false;
				break;
			}
		}
		mustUpdate = false;
	}

	[ContextMenu("ParseAtlasesForSpriteName")]
	public void EditorSpriteParse()
	{
		// Start runs first so that the atlas list and the UISprite are set when this is invoked
		// from the editor context menu.
		Start();
		ParseAtlases(spriteComponent.spriteName);
	}
}
