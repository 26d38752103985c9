using System;

namespace Core
{
	/// <summary>
	/// A team's progress on one achievement or daily quest. result counts up towards the table's
	/// count; then it becomes AchievementResultType.WaitForComplete until the reward is taken, and
	/// AchievementResultType.Completed after.
	/// </summary>
	public class AchievementSchema : ICloneable
	{
		public int achievementId;
		public int result;

		public object Clone()
		{
			return new AchievementSchema { achievementId = achievementId, result = result };
		}

		public bool IsWaitForComplete()
		{
			return result == AchievementResultType.WaitForComplete;
		}

		/// <summary>
		/// 0 to 1: done (waiting or completed) is 1; otherwise result over the table's count, and 0
		/// for an achievement the table does not know.
		/// </summary>
		public float getProgress()
		{
			if (result == AchievementResultType.WaitForComplete || result == AchievementResultType.Completed) {
				return 1f;
			}

			AchievementInfo info = BalanceManager.getAchievementTable().find(achievementId);
			if (info == null || info.count <= 0) {
				return 0f;
			}

			return Math.Min(1f, (float)result / info.count);
		}
	}
}
