/// <summary>
/// A guild as the server sends it (GuildGetBasicInfo): its name and how it takes members (joinType
/// is a GuildJoinType, joinReqLevel the least team level to join).
/// </summary>
public class GuildSchema
{
	public string guildName = string.Empty;
	public int joinType;
	public int joinReqLevel;
}
