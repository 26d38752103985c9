using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// The login gift of each day in a row: rewards[0] on the first day, and after the last day
	/// the count starts over.
	/// </summary>
	public class DailyRewardTable : BalanceData
	{
		public readonly List<RewardPresetInfo> rewards = new List<RewardPresetInfo>();

		public int getMaxDailyReward()
		{
			return rewards.Count;
		}
	}
}
