namespace Core
{
	/// <summary>
	/// A monster or an item was upgraded once (strengthened, evolved, taught a skill, ...).
	/// </summary>
	public class AchievementUpdater_Upgrade : AchievementUpdater
	{
		private readonly AchievementTaskType _taskType;

		public AchievementUpdater_Upgrade(AchievementTaskType taskType)
		{
			_taskType = taskType;
		}

		protected override int getProgress(MonsterTeamInfo teamInfo, AchievementInfo info)
		{
			return info.taskType == (int)_taskType ? 1 : 0;
		}
	}
}
