/// <summary>
/// A friend of the team. dummyName is the sender name the server gives mail from no team (the
/// game's own), shown as dummyVisualName.
/// </summary>
public class FriendSchema
{
	public const string dummyName = "#dummy";

	public static string dummyVisualName
	{
		get { return StringResourceManager.localize("FriendSchema_DummyName", false); }
	}

	public string name = string.Empty;
}
