/// <summary>
/// The team's colosseum season as the server sends it. state is a ColosseumState; a season ends
/// 24 hours after lastStateUpdateTime. Times are server ticks.
/// </summary>
public class ColosseumStateInfo
{
	public string colosseumUid = string.Empty;
	public string prevColosseumUid = string.Empty;
	public int colosseumType;
	public int state;
	public bool needToJoin;
	public long lastStateUpdateTime;
	public long lastOpponentUpdateTime;
	public int winCount;
	public int loseCount;
	public int score;
}
