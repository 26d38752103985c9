namespace Core
{
	/// <summary>
	/// A battle was fought to its end: counts for finishing an adventure (on the stage, or any),
	/// a colosseum match, a survival run or an event dungeon.
	/// </summary>
	public class AchievementUpdater_FinishBattle : AchievementUpdater
	{
		private readonly BattleType _battleType;
		private readonly int _stageId;

		public AchievementUpdater_FinishBattle(BattleType battleType, int stageId)
		{
			_battleType = battleType;
			_stageId = stageId;
		}

		protected override int getProgress(MonsterTeamInfo teamInfo, AchievementInfo info)
		{
			switch (_battleType) {
			case BattleType.Adventure:
				return info.isTask(AchievementTaskType.FinishAdventure, _stageId) ? 1 : 0;
			case BattleType.Colosseum:
				return info.isTask(AchievementTaskType.FinishColosseum, -1) ? 1 : 0;
			case BattleType.Survival:
				return info.isTask(AchievementTaskType.FinishSurvival, -1) ? 1 : 0;
			case BattleType.GameEvent:
				return info.isTask(AchievementTaskType.FinishDungeon, _stageId) ? 1 : 0;
			}

			return 0;
		}
	}
}
