namespace Core
{
	/// <summary>
	/// An entry of the achievement table: what to do (taskType, an AchievementTaskType, and
	/// taskSubInfo: the race, stage or item it is about, -1 for any), how often (count), when the
	/// team first gets it and what it gives. taskLevelIdx narrows ClearLevel to one level.
	/// </summary>
	public class AchievementInfo
	{
		public int id;
		public int taskType;
		public int taskSubInfo;
		public int taskLevelIdx;
		public int count;
		public int reqTeamLevel;
		public bool isDailyQuest;
		public bool hiddenInAll;
		public RewardPresetInfo reward;

		public AchievementInfo()
		{
			taskSubInfo = -1;
			taskLevelIdx = -1;
			count = 1;
			reward = new RewardPresetInfo();
		}

		/// <summary>
		/// Whether a task of this type about target counts for this achievement.
		/// </summary>
		public bool isTask(AchievementTaskType type, int target)
		{
			return taskType == (int)type && (taskSubInfo == -1 || taskSubInfo == target);
		}
	}
}
