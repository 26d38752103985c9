/// <summary>
/// How a guild takes members: anyone who asks, those the master accepts, or nobody.
/// </summary>
public enum GuildJoinType
{
	Public,
	Waiting,
	Private
}
