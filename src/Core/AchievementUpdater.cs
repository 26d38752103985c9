using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Moves a team's achievements and daily quests on after something happened. Each kind of event
	/// has its updater, which says how far an achievement gets from it. An entry that reaches its
	/// count waits for its reward to be taken; every entry that moved is copied into the reward's
	/// updated lists.
	/// </summary>
	public abstract class AchievementUpdater
	{
		/// <summary>
		/// How much the event adds to an achievement's progress; 0 when it is not about it.
		/// </summary>
		protected abstract int getProgress(MonsterTeamInfo teamInfo, AchievementInfo info);

		public void Update(MonsterTeamInfo teamInfo, ref Reward.RewardInfo rewardInfo)
		{
			if (teamInfo == null || rewardInfo == null) {
				return;
			}

			update(teamInfo, teamInfo.achievement, rewardInfo.updatedAchievements);
			update(teamInfo, teamInfo.dailyQuest, rewardInfo.updatedDailyQuests);
		}

		private void update(MonsterTeamInfo teamInfo, List<AchievementSchema> achievements, List<AchievementSchema> updated)
		{
			AchievementTable table = BalanceManager.getAchievementTable();

			foreach (AchievementSchema achievement in achievements) {
				// Done achievements stay as they are.
				if (achievement.result < 0) {
					continue;
				}

				AchievementInfo info = table.find(achievement.achievementId);
				if (info == null) {
					continue;
				}

				int progress = getProgress(teamInfo, info);
				if (progress <= 0) {
					continue;
				}

				achievement.result += progress;
				if (achievement.result >= info.count) {
					achievement.result = AchievementResultType.WaitForComplete;
				}

				updated.RemoveAll(a => a.achievementId == achievement.achievementId);
				updated.Add(achievement.Clone() as AchievementSchema);
			}
		}
	}
}
