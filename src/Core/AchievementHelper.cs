namespace Core
{
	public static class AchievementHelper
	{
		/// <summary>
		/// Gives the team, at progress 0, every achievement (not daily quest) of the table that its
		/// level has reached and it does not have yet.
		/// </summary>
		public static void CombineWithNewAchievement(MonsterTeamInfo teamInfo, int teamLevel)
		{
			foreach (AchievementInfo info in BalanceManager.getAchievementTable().achievementMap.Values) {
				if (info.isDailyQuest || info.reqTeamLevel > teamLevel) {
					continue;
				}

				if (teamInfo.achievement.Exists(a => a.achievementId == info.id)) {
					continue;
				}

				teamInfo.achievement.Add(new AchievementSchema { achievementId = info.id, result = 0 });
			}
		}
	}
}
