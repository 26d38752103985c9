namespace Core
{
	/// <summary>
	/// A stage level was won (stageId and levelIdx -1 when the team only grew, as after
	/// strengthening): counts the PvE win, the level and the stage cleared, the monsters of the
	/// stage's waves beaten, and any team monster that has reached its maximum level. The team
	/// is the one Update is given; no task reads the average rank.
	/// </summary>
	public class AchievementUpdater_PvE : AchievementUpdater
	{
		private readonly MonsterTeamInfo _mobTeam;
		private readonly int _stageId;
		private readonly int _levelIdx;

		public AchievementUpdater_PvE(MonsterTeamInfo teamInfo, MonsterTeamInfo mobTeam, int stageId, int levelIdx, int avgRank)
		{
			_mobTeam = mobTeam;
			_stageId = stageId;
			_levelIdx = levelIdx;
		}

		protected override int getProgress(MonsterTeamInfo teamInfo, AchievementInfo info)
		{
			switch ((AchievementTaskType)info.taskType) {
			case AchievementTaskType.MonsterMaxLevel:
				foreach (MonsterInfo monster in teamInfo.monsters) {
					if (info.isTask(AchievementTaskType.MonsterMaxLevel, monster.raceType) && monster.level >= monster.maxLevel) {
						return info.count;
					}
				}
				return 0;
			}

			if (_stageId == -1) {
				return 0;
			}

			switch ((AchievementTaskType)info.taskType) {
			case AchievementTaskType.WinPvE:
				return 1;
			case AchievementTaskType.ClearLevel:
				if (info.isTask(AchievementTaskType.ClearLevel, _stageId) && (info.taskLevelIdx == -1 || info.taskLevelIdx == _levelIdx)) {
					return 1;
				}
				return 0;
			case AchievementTaskType.ClearStage:
				StageInfo stage = BalanceManager.getStageTable().findStage(_stageId);
				if (stage != null && _levelIdx == stage.levels.Count - 1 && info.isTask(AchievementTaskType.ClearStage, _stageId)) {
					return 1;
				}
				return 0;
			case AchievementTaskType.KillMonster:
			case AchievementTaskType.KillAnyMonster:
			case AchievementTaskType.KillBossMonster:
				return countKills(info);
			}

			return 0;
		}

		private int countKills(AchievementInfo info)
		{
			if (_mobTeam == null) {
				return 0;
			}

			int kills = 0;
			foreach (MonsterInfo mob in _mobTeam.monsters) {
				switch ((AchievementTaskType)info.taskType) {
				case AchievementTaskType.KillMonster:
					if (info.isTask(AchievementTaskType.KillMonster, mob.raceType)) {
						kills++;
					}
					break;
				case AchievementTaskType.KillAnyMonster:
					kills++;
					break;
				case AchievementTaskType.KillBossMonster:
					if (mob.isBoss()) {
						kills++;
					}
					break;
				}
			}
			return kills;
		}
	}
}
