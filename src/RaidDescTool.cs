/*
 * Reads a raid's boss name and splits accumulated damage into repulses using the raid table; an
 * unknown raid gives an empty string or 0.
 */
using Core;

public static class RaidDescTool
{
	public static string buildName(int raidType)
	{
		RaidInfo raidInfo = BalanceManager.getStageTable().findRaid(raidType);
		if (raidInfo == null)
		{
			return string.Empty;
		}
		return MonsterDescTool.BuildRaceName(raidInfo.bossInfo.mobType, false);
	}

	public static int getRepulseCount(int raidType, int totalDamage)
	{
		RaidInfo raidInfo = BalanceManager.getStageTable().findRaid(raidType);
		if (raidInfo == null)
		{
			return 0;
		}
		return totalDamage / raidInfo.bossRepulseDamage;
	}

	public static int getCurRepulseHp(int raidType, int totalDamage)
	{
		RaidInfo raidInfo = BalanceManager.getStageTable().findRaid(raidType);
		if (raidInfo == null)
		{
			return 0;
		}
		// With bossRepulseDamage 1000 and 2500 total damage, there are 2 repulses and 500 HP
		// remains; an exact multiple of 1000 gives a full 1000.
		int num = totalDamage % raidInfo.bossRepulseDamage;
		return raidInfo.bossRepulseDamage - num;
	}
}
