// Stand-in for NGUI's UISprite: a sprite name in an atlas.
public class UISprite : UIWidget
{
	public string spriteName;

	public UIAtlas atlas { get; set; }
}
