using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A team's formation: which monsters fight, where and how. A team keeps several, told apart by
	/// tacticsUid; 50 is the survival formation, 60 the raid one and 99 the colosseum one.
	/// </summary>
	public class TeamTacticsInfo : ICloneable
	{
		private const int SurvivalTacticsUid = 50;
		private const int RaidTacticsUid = 60;

		public int tacticsUid;
		public readonly List<MonsterTacticsInfo> personal;

		public TeamTacticsInfo()
		{
			tacticsUid = 0;
			personal = new List<MonsterTacticsInfo>();
		}

		public object Clone()
		{
			TeamTacticsInfo ret = new TeamTacticsInfo { tacticsUid = tacticsUid };
			personal.ForEach(val => { ret.personal.Add(val.Clone() as MonsterTacticsInfo); });
			return ret;
		}

		public MonsterTacticsInfo find(string monsterUid)
		{
			return personal.Find(t => t.monsterUid == monsterUid);
		}

		/// <summary>
		/// The monster standing on the cell, or null.
		/// </summary>
		public MonsterTacticsInfo find(int posx, int posy)
		{
			return personal.Find(t => t.posx == posx && t.posy == posy);
		}

		public MonsterTacticsInfo findMonsterTactics(string monsterUid)
		{
			return find(monsterUid);
		}

		/// <summary>
		/// The team's monster that leads this formation, or null when none does.
		/// </summary>
		public MonsterInfo findLeader(MonsterTeamInfo teamInfo)
		{
			MonsterTacticsInfo leader = personal.Find(t => t.isLeader);
			if (leader == null || teamInfo == null) {
				return null;
			}

			return teamInfo.findMonster(leader.monsterUid);
		}

		/// <summary>
		/// Takes the monster out of the formation; false when it was not in it.
		/// </summary>
		public bool remove(string monsterUid)
		{
			return personal.RemoveAll(t => t.monsterUid == monsterUid) > 0;
		}

		public void clear()
		{
			personal.Clear();
		}

		/// <summary>
		/// Puts the monster's entry in the formation, in place of the one it had.
		/// </summary>
		public void change(MonsterTacticsInfo info)
		{
			int idx = personal.FindIndex(t => t.monsterUid == info.monsterUid);
			if (idx == -1) {
				personal.Add(info);
			} else {
				personal[idx] = info;
			}
		}

		/// <summary>
		/// Moves the monster to the cell, adding it with the default steps when it was not placed.
		/// </summary>
		public void change(string monsterUid, int posx, int posy)
		{
			MonsterTacticsInfo info = find(monsterUid);
			if (info == null) {
				info = new MonsterTacticsInfo { monsterUid = monsterUid };
				personal.Add(info);
			}

			info.posx = posx;
			info.posy = posy;
		}

		/// <summary>
		/// How many monsters the formation fields.
		/// </summary>
		public int getCombatantNo()
		{
			return personal.Count;
		}

		public int getMaxNumMonstersInTactics()
		{
			switch (tacticsUid) {
			case SurvivalTacticsUid:
				return BalanceManager.getStageTable().survivalInfo.maxNumMonstersInTactics;
			case RaidTacticsUid:
				return BalanceManager.getStageTable().raidCommonInfo.maxNumMonstersInTactics;
			}

			return BalanceManager.getTeamParameter().maxNumMonstersInTactics;
		}

		public int getMinNumMonstersInTactics()
		{
			switch (tacticsUid) {
			case SurvivalTacticsUid:
				return BalanceManager.getStageTable().survivalInfo.minNumMonstersInTactics;
			case RaidTacticsUid:
				return BalanceManager.getStageTable().raidCommonInfo.minNumMonstersInTactics;
			}

			return BalanceManager.getTeamParameter().minNumMonstersInTactics;
		}

		public int getBattlePower(MonsterTeamInfo teamInfo)
		{
			return BalanceManager.getBattleParameter().calcTeamBattlePower(teamInfo, this);
		}
	}
}
