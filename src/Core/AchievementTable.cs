using System;
using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	/// <summary>
	/// Every achievement and daily quest, keyed by id.
	/// </summary>
	public class AchievementTable : BalanceData
	{
		public readonly Dictionary<string, AchievementInfo> achievementMap = new Dictionary<string, AchievementInfo>();
		public int numDailyQuests;

		public AchievementInfo find(int id)
		{
			AchievementInfo info;
			if (achievementMap.TryGetValue(id.toSerializeKey(), out info)) {
				return info;
			}
			return null;
		}

		/// <summary>
		/// The achievement for bringing a monster of the race to its maximum level, or null.
		/// </summary>
		public AchievementInfo findMaxLevel(int raceType)
		{
			foreach (AchievementInfo info in achievementMap.Values) {
				if (info.taskType == (int)AchievementTaskType.MonsterMaxLevel && info.taskSubInfo == raceType) {
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the list's content with numDailyQuests different daily quests drawn at random
		/// (all of them when there are fewer).
		/// </summary>
		public void PickRandomDailyQuest(ref List<int> result)
		{
			List<int> candidates = new List<int>();
			foreach (AchievementInfo info in achievementMap.Values) {
				if (info.isDailyQuest) {
					candidates.Add(info.id);
				}
			}
			candidates.Sort();

			result.Clear();
			MersenneTwister random = new MersenneTwister(Environment.TickCount);
			while (candidates.Count > 0 && result.Count < numDailyQuests) {
				int idx = random.Next() % candidates.Count;
				result.Add(candidates[idx]);
				candidates.RemoveAt(idx);
			}
		}
	}
}
