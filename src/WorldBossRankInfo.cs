/// <summary>
/// A row of a world boss rank list. rank is set by the client.
/// </summary>
public class WorldBossRankInfo
{
	public string teamName = string.Empty;
	public int rank;
	public int score;
	public int battleRemainCount;
}
