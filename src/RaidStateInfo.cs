/// <summary>
/// The guild's raid as the server sends it: the damage done to the boss, what is left of each of
/// its five shields and when each was destroyed (0 while it stands). Times are server ticks.
/// </summary>
public class RaidStateInfo
{
	public int raidType;
	public int totalDamage;
	public int shield1;
	public int shield2;
	public int shield3;
	public int shield4;
	public int shield5;
	public long shield1DestroyedTime;
	public long shield2DestroyedTime;
	public long shield3DestroyedTime;
	public long shield4DestroyedTime;
	public long shield5DestroyedTime;
	public long nextBattleCountResetTime;
}
