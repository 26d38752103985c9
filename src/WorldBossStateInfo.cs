/// <summary>
/// The world boss as the server sends it: which boss (its race), its state since
/// lastStateUpdateTime (a server tick) and the team's battles.
/// </summary>
public class WorldBossStateInfo
{
	public string bossUid = string.Empty;
	public int bossType;
	public WorldBossState state = WorldBossState.Waiting;
	public long lastStateUpdateTime;
	public int battleLimitCount;
	public int battleRemainCount;
}
