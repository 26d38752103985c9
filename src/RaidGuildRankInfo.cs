/// <summary>
/// A row of the guild raid rank list.
/// </summary>
public class RaidGuildRankInfo
{
	public string guildName = string.Empty;
	public int rank;
	public int totalPoint;
}
