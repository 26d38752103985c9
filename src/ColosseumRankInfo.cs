/// <summary>
/// A row of a colosseum rank list. The server sends the rows in order; rank is set by the client.
/// </summary>
public class ColosseumRankInfo
{
	public string teamName = string.Empty;
	public int rank;
	public int score;
	public int winCount;
	public int loseCount;
}
