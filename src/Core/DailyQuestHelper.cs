/*
 * Asks the balance achievement table to fill the caller's list with randomly picked daily quests.
 */
using System.Collections.Generic;
using Core;

namespace Core
{
	public static class DailyQuestHelper
	{
		public static void SelectRandomDailyQuests(ref List<int> result)
		{	
			AchievementTable table = BalanceManager.getAchievementTable();
			table.PickRandomDailyQuest(ref result);
		}
	}
}
