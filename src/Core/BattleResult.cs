/*
 * Defines the result objects produced after each kind of battle, and the BattleHelper functions
 * that fill them from a finished BattleWorld. Each report pairs a mode-specific result object with
 * a HistoryInfo. getHistoryInfo builds that history by walking every team's members, skipping
 * those without a positive score and merging entries that share a monster uid. The raid, world
 * boss and survival builders add mode values such as shield loss, boss damage or score, and the
 * raid and world boss builders return null when no boss is found. The rank and reward helpers work
 * from score data and the balance tables rather than from the world.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Core
{
// 월드의 스테이지 정보
public class WorldInfo {
	public int seed;
	public int cellSize;
	public int gridWidth;
	public int gridHeight;

	public WorldInfo() {}
}

// 레이드의 시작 정보
public class RaidStartInfo {
	public int raidType;
	public int totalPoint;
	/// <summary>
	/// Starting shield values; getRaidBattleReport compares them with the boss's remaining shield
	/// hp.
	/// </summary>
	public int shield1;
	public int shield2;
	public int shield3;
	public int shield4;
	public int shield5;
	public RaidStartInfo() {}
}

// 레이드전의 결과 정보
public class RaidResultInfo {
	public int winTeamFlag; // 0:User팀의 승리, 1:Enemy팀 승리, -1:무승부
	public int accumTick;
	public int addPoint;
	public int addDamage;
	/// <summary>
	/// Shield loss during the raid, computed as start value minus remaining hp; slots beyond the
	/// boss's shield count stay 0.
	/// </summary>
	public int decShield1;
	public int decShield2;
	public int decShield3;
	public int decShield4;
	public int decShield5;

	public RaidResultInfo()
	{
		winTeamFlag = -1;
	}
}

// 모험전의 결과 정보
public class AdventureResultInfo {
	public int winTeamFlag;
	public int accumTick;

	public AdventureResultInfo() {}
}

public class ColosseumResultInfo {
	public int score;
	public int accumTick;
	public int winTeamFlag;

	public ColosseumResultInfo() {}
}

public class SurvivalResultInfo {
	public int score;
	public int accumTick;
	public int winTeamFlag;

	public SurvivalResultInfo() {}
}

public class WorldBossResultInfo {
	public int score;
	public int accumTick;
	public int winTeamFlag;

	public WorldBossResultInfo() {}
}

/// <summary>
/// One monster's entry in a battle history: identity and team fields taken from its info, plus its
/// counters. The constructor supplies a blank record, which getHistoryInfo replaces with the
/// monster's own.
/// </summary>
public class PersonalRecordInfo
{
	public string teamName;     // 팀의 이름
	public int teamFlag;        // 팀의 구분
	
	// monsterInfo객체에서 정보를 추출.
	public string monsterUid;	// 몬스터 UID
	public int raceType;		// raceType
	public int roleType;		// roleType
	public int level;			// level
	public int strengthenLevel; // 강화 단계
	public int grade;
	// 전투 기록
	public Core.BattleHistory.PersonalRecord record;
	// 전투중 사망했는지 여부
	public bool dead;
	
	public PersonalRecordInfo()
	{
		record = new Core.BattleHistory.PersonalRecord();
	}
}

/// <summary>
/// personalRecords is readonly, so the list instance is fixed, but its entries can still be added
/// and changed. matchRecord can be swapped, as getHistoryInfo does with the world's record.
/// </summary>
public class HistoryInfo
{
	public readonly List<PersonalRecordInfo> personalRecords;
	public Core.BattleHistory.MatchRecord matchRecord;
	
	public HistoryInfo()
	{
		personalRecords = new List<PersonalRecordInfo>();
		matchRecord = new Core.BattleHistory.MatchRecord();
	}
	
	/// <summary>
	/// Returns the first entry with this uid, or null when none matches.
	/// </summary>
	public PersonalRecordInfo findPersonalRecord(string uid)
	{
		foreach (var record in personalRecords)
		{
			if (record.monsterUid == uid)
			{
				return record;
			}
		}
		
		return null;
	}
		
	/// <summary>
	/// Counts the entries on one side; for example, three entries with flag 0 and two with flag 1
	/// give 3 for flag 0.
	/// </summary>
	public int getPersonalRecordCount(int teamFlag)
	{
		int count = 0;
		
		foreach (var record in personalRecords)
		{
			if (record.teamFlag == teamFlag)
			{
				count++;
			}
		}
		
		return count;
	}		
	
}

public class AdventureBattleReport {
	public AdventureResultInfo resultInfo;
	public HistoryInfo historyInfo;
	public Reward.RewardInfo rewardInfo;
	public int rank;
	public AdventureBattleReport() {
		resultInfo = new AdventureResultInfo();
		historyInfo = new HistoryInfo();
		rewardInfo = new Reward.RewardInfo();
	}
}

public class RaidBattleReport {
	public RaidResultInfo resultInfo;
	public HistoryInfo historyInfo;
	public Reward.RewardInfo rewardInfo;
	// raid 정보
	public int raidType;
	public int totalDamage;
	public int memberRank;
	public float memberRankPercentile;
	public int memberPoint;
	public int guildRank;
	public float guildRankPercentile;
	public int guildTotalPoint;
	// 시작 shield
	public int shield1;
	public int shield2;
	public int shield3;
	public int shield4;
	public int shield5;

	/// <summary>
	/// Only resultInfo and historyInfo are created here, so rewardInfo stays null until assigned,
	/// unlike AdventureBattleReport.
	/// </summary>
	public RaidBattleReport()
	{
		resultInfo = new RaidResultInfo();
		historyInfo = new HistoryInfo();
	}

	/// <summary>
	/// Maps a zero-based index to shield1..shield5; for example, idx 2 gives shield3, and any other
	/// index gives 0.
	/// </summary>
	public int GetShield(int idx)
	{
		if(idx == 0)
		{
			return shield1;
		}
		if(idx == 1)
		{
			return shield2;
		}
		if(idx == 2)
		{
			return shield3;
		}
		if(idx == 3)
		{
			return shield4;
		}
		if(idx == 4)
		{
			return shield5;
		}
		return 0;
	}
}

public class WorldBossBattleReport {
	public WorldBossResultInfo resultInfo;
	public HistoryInfo historyInfo;
	public Reward.RewardInfo rewardInfo;

	public WorldBossBattleReport()
	{
		resultInfo = new WorldBossResultInfo();
		historyInfo = new HistoryInfo();
	}
}

public class ColosseumBattleReport {
	public ColosseumResultInfo resultInfo;
	public HistoryInfo historyInfo;
	public Reward.RewardInfo rewardInfo;
	public int rank;
	public float rankPercentile;
	public int totalScore;

	public ColosseumBattleReport()
	{
		resultInfo = new ColosseumResultInfo();
		historyInfo = new HistoryInfo();
	}
}

public class SurvivalBattleReport {
	public SurvivalResultInfo resultInfo;
	public HistoryInfo historyInfo;
	public Reward.RewardInfo rewardInfo;
	public int rank;
	public float rankPercentile;
	public int totalScore;

	public SurvivalBattleReport()
	{
		resultInfo = new SurvivalResultInfo();
		historyInfo = new HistoryInfo();
	}
}

public class UseClearCardReport {
	public MonsterTeamInfo teamInfo;
	public Reward.RewardInfo rewardInfo;

	public UseClearCardReport()
	{
		rewardInfo = new Reward.RewardInfo();
	}
}

public static class BattleHelper {

	/// <summary>
	/// Merges the world's per-monster records into a new HistoryInfo and attaches the world's match
	/// record as is.
	/// </summary>
	static private HistoryInfo getHistoryInfo(BattleWorld world)
	{
		HistoryInfo info = new HistoryInfo();
		
		info.matchRecord = world.getMatchRecord();
		List<MonsterTeam> teams = world.getTeams();
		foreach(MonsterTeam team in teams)
		{
			List<Monster> monsters = team.getAllMembers();
			foreach(Monster monster in monsters)
			{
				// Monsters whose score is 0 or below are left out of the history entirely.
				if (monster.getRecord().score <= 0)
					continue;
				
				Monster mon = monster;
				
				bool bNew = true;
				
				string uid = mon.getInfo()._id;
				
				// A uid already in the list means the same monster was met again, so its counters
				// are added into the existing entry instead of creating a second one.
				foreach(PersonalRecordInfo personalrecord in info.personalRecords)
				{
					if(personalrecord.monsterUid == uid)
					{
						bNew = false;
						
						personalrecord.record.kill += mon.getRecord().kill;
						personalrecord.record.assist += mon.getRecord().assist;
						personalrecord.record.damage += mon.getRecord().damage;
						personalrecord.record.attackCount += mon.getRecord().attackCount;
						personalrecord.record.criticalCount += mon.getRecord().criticalCount;
						personalrecord.record.harm += mon.getRecord().harm;
						personalrecord.record.harmNoDef += mon.getRecord().harmNoDef;
						personalrecord.record.hitedCount += mon.getRecord().hitedCount;
						personalrecord.record.evadeCount += mon.getRecord().evadeCount;
						personalrecord.record.healAmount += mon.getRecord().healAmount;
						personalrecord.record.healCount += mon.getRecord().healCount;
						personalrecord.record.buffCount += mon.getRecord().buffCount;
						personalrecord.record.debuffCount += mon.getRecord().debuffCount;
						personalrecord.record.blessCount += mon.getRecord().blessCount;
						personalrecord.record.curseCount += mon.getRecord().curseCount;
						// The flags are only ever raised here: a true from either record stays
						// true.
						if( mon.getRecord().isNewtype )
							personalrecord.record.isNewtype = mon.getRecord().isNewtype;
						if( mon.getRecord().isMvp )
							personalrecord.record.isMvp = mon.getRecord().isMvp;
						// Score is halved after each merge rather than summed: an entry holding 10
						// merged with 6 becomes (10+6)/2 = 8, and integer division drops any half.
						personalrecord.record.score += mon.getRecord().score;
						personalrecord.record.score /= 2;
						break;
					}
				}
				
				if( bNew == true )
				{
					// First sighting of a uid: team, identity and death state come from this
					// monster, and later merges change only the record counters.
					PersonalRecordInfo pr = new PersonalRecordInfo();
					pr.teamFlag = team.getTeamFlag();
					pr.monsterUid = mon.getInfo()._id;
					pr.teamName = mon.getInfo().teamName;
					pr.level = mon.getInfo().level;
					pr.raceType = mon.getInfo().raceType;
					pr.roleType = mon.getInfo().roleType;
					pr.strengthenLevel = mon.getInfo().strengthenLevel;
					// The object returned by getRecord is stored directly and not copied here, so
					// later merges for this uid add into that object.
					pr.record = mon.getRecord();
					pr.dead = mon.isDead();
					pr.grade = mon.getInfo().grade;
					info.personalRecords.Add(pr);
				}
			}
		}
		
		return info;
	}

	/// <summary>
	/// Fills the history, elapsed ticks and winner; rank keeps its default value.
	/// </summary>
	static public AdventureBattleReport getAdventureBattleReport(BattleWorld world, int stageId, int levelIdx, int waveIdx)
	{
		AdventureBattleReport report = new AdventureBattleReport();
		report.historyInfo = getHistoryInfo(world);
		report.resultInfo.accumTick = world.accumTick;
		report.resultInfo.winTeamFlag = world.getWinTeamFlag();

		return report;
	}

	static public RaidBattleReport getRaidBattleReport(BattleWorld world, RaidStartInfo startInfo)
	{
		// Without a raid boss, null is returned before any history work is done.
		Monster boss = world.findRaidBoss();
		if( boss == null )
			return null;

		RaidBattleReport report = new RaidBattleReport();
		report.historyInfo = getHistoryInfo(world);
		report.resultInfo.accumTick = world.accumTick;
		report.resultInfo.winTeamFlag = world.getWinTeamFlag();
		report.resultInfo.addPoint = world.getRaidPoint();
		report.resultInfo.addDamage = world.getRaidDamage();

		// Only the first five boss shields map to result slots. Each loss is start minus current
		// hp; for example, shield2 starting at 500 with 120 left gives decShield2 = 380.
		for(int i=0;i<boss.getInfo().getShields().Count;i++)
		{
			int curVal = boss.getInfo().getShields()[i].hp;
			switch(i)
			{
			case 0:
				report.resultInfo.decShield1 = startInfo.shield1 - curVal;
				break;
			case 1:
				report.resultInfo.decShield2 = startInfo.shield2 - curVal;
				break;
			case 2:
				report.resultInfo.decShield3 = startInfo.shield3 - curVal;
				break;
			case 3:
				report.resultInfo.decShield4 = startInfo.shield4 - curVal;
				break;
			case 4:
				report.resultInfo.decShield5 = startInfo.shield5 - curVal;
				break;
			}
		}
		return report;
	}
	
	/// <summary>
	/// Builds a ColosseumBattleReport. The score is the table's winPoint when flag 0 won, and
	/// lossPoint for any other flag, including -1.
	/// </summary>
	static public ColosseumBattleReport getSurvivalBattleReport(BattleWorld world, bool rechallenge)
	{
		ColosseumBattleReport report = new ColosseumBattleReport();
		report.historyInfo = getHistoryInfo(world);
		report.resultInfo.winTeamFlag = world.getWinTeamFlag();
		report.resultInfo.accumTick = world.accumTick;
		
		if( world.getWinTeamFlag() == 0 )
			report.resultInfo.score = BalanceManager.getStageTable().colosseumCommonInfo.winPoint;
		else
			report.resultInfo.score = BalanceManager.getStageTable().colosseumCommonInfo.lossPoint;
		
		return report;
	}



	static public WorldBossBattleReport getWorldBossBattleReport(BattleWorld world)
	{
		// The boss is looked up on the blue team; if none is found, no report is built.
		Monster boss = world.getBlueTeam().getBoss();
		if( boss == null )
			return null;
		
		WorldBossBattleReport report = new WorldBossBattleReport();
		report.historyInfo = getHistoryInfo(world);
		report.resultInfo.accumTick = world.accumTick;
		report.resultInfo.winTeamFlag = world.getWinTeamFlag();
		// Score is the damage dealt to the boss; for example, max 10000 with 6500 left gives 3500.
		report.resultInfo.score = boss.getMaxHp() - boss.getCurHp();
		
		return report;
	}

	static public SurvivalBattleReport getSurvivalBattleReport(BattleWorld world)
	{
		SurvivalBattleReport report = new SurvivalBattleReport();
		report.historyInfo = getHistoryInfo(world);
		report.resultInfo.accumTick = world.accumTick;
		report.resultInfo.winTeamFlag = world.getWinTeamFlag();
		// The score comes straight from the world's survival state.
		report.resultInfo.score = world.survival.score;
		
		return report;
	}


    // 전투 랭킹 계산
    static public int calcAdventureBattleRank(Reward.ScoreInfo scoreInfo)
    {
        // Monsters with a score of exactly 0 do not count toward the team; among those that do,
        // survivors are the ones not marked dead.
        int teamCount = 0;
        int survivalCount = 0;
        foreach (var info in scoreInfo.monsters)
        {
            if (info.score == 0)
                continue;
            teamCount++;
            if (info.isDead == true)
                continue;
            survivalCount++;
        }
        // Rank 3 when every counted monster is alive, which also holds when none are counted (0 ==
        // 0). Otherwise, a monsters list of exactly two entries gives 2. Beyond that, more than
        // half surviving (integer division) gives 2: with 5 counted, half is 2, so 3 survivors
        // give 2 and 2 survivors give 1.
        if (survivalCount == teamCount)
            return 3;
        else if (scoreInfo.monsters.Count == 2) // 튜토리얼일 경우
            return 2;
        else if (survivalCount > (teamCount / 2))
            return 2;
        else
            return 1;
    }

	static public Reward.RewardInfo getAdventureBattleReward(int randSeed, int stageId, int levelIdx, int avgRank, MonsterTeamInfo teamInfo, Reward.ScoreInfo scoreInfo,Reward.BonusInfo bonusInfo)
	{
		// A missing stage, or a level index past the end of the stage's level list, yields null
		// instead of a reward.
		StageInfo stageInfo = BalanceManager.getStageTable().findStage(stageId);
		if (stageInfo == null)
			return null;
		
		if (levelIdx >= stageInfo.levels.Count)
			return null;

		var rewardPresetInfo = stageInfo.levels[levelIdx].reward;
		
		// The reward is created from the level's preset first; the achievement updater then
		// receives it by ref and may change it before it is returned.
		Reward.RewardInfo reward = Reward.createRewardInfo(randSeed, stageId, levelIdx, avgRank, teamInfo, scoreInfo, bonusInfo, rewardPresetInfo);

		var updater = new AchievementUpdater_FinishBattle(BattleType.Adventure, stageId);
		updater.Update(teamInfo, ref reward);
		
		return reward;
	}


	/// <summary>
	/// Passes straight through to Reward.createFinishRewardInfo, with no checks of its own.
	/// </summary>
	static public Reward.RewardInfo getFinishBattleReward(BattleType battleType, int stageId, MonsterTeamInfo teamInfo )
	{
		var reward = Reward.createFinishRewardInfo(battleType, stageId, teamInfo);
		return reward;
	}

}

}
