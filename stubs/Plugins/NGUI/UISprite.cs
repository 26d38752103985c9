// Stand-in for NGUI's UISprite: holds the name of the atlas sprite it shows (colour through
// UIWidget); drawing is inert.
public class UISprite : UIWidget
{
	public string spriteName;
}
