using System;
using System.Collections.Generic;
using Core;

/// <summary>
/// What the server is sent of a battle's history so that it can check the result submitted with it:
/// the winner and, for the monsters of one side, their records.
/// </summary>
[Serializable]
public class BattleReportForServer
{
	[Serializable]
	public class MonsterRecord
	{
		public string monsterUid;
		public string teamName;
		public int raceType;
		public int level;
		public bool dead;
		public int kill;
		public int damage;
		public int harm;
		public int healAmount;
		public int score;
	}

	public int teamFlag;
	public int winTeamFlag;
	public List<MonsterRecord> records = new List<MonsterRecord>();

	public static BattleReportForServer CreateFromHistory(HistoryInfo history, int teamFlag)
	{
		BattleReportForServer report = new BattleReportForServer();
		report.teamFlag = teamFlag;
		report.winTeamFlag = history.matchRecord != null ? history.matchRecord.winTeamFlag : -1;
		foreach (PersonalRecordInfo info in history.personalRecords)
		{
			if (info.teamFlag != teamFlag)
				continue;
			report.records.Add(new MonsterRecord {
				monsterUid = info.monsterUid,
				teamName = info.teamName,
				raceType = info.raceType,
				level = info.level,
				dead = info.dead,
				kill = info.record.kill,
				damage = info.record.damage,
				harm = info.record.harm,
				healAmount = info.record.healAmount,
				score = info.record.score,
			});
		}
		return report;
	}
}
