/// <summary>
/// A member's role in the guild; Member is the default.
/// </summary>
public enum GuildRoleType
{
	Member,
	Master
}
