/// <summary>
/// Which guild screen opens: the player's guild or the list of guilds to join.
/// </summary>
public class GuildSceneParam : SceneParam
{
	public enum EntryPoint
	{
		GuildMain,
		GuildList,
	}

	public EntryPoint entryPoint = EntryPoint.GuildMain;
}
