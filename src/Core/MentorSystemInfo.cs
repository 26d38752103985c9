/*
 * Holds mentor and mentee limits with level-banded dismiss grace periods, and picks the grace
 * period for a mentee level, falling back to a default when no band matches.
 */
using System.Collections.Generic;

namespace Core
{
	public class MentorSystemInfo
	{
		public int maxMenteeNum;
		public int menteeLevelLimit;
		public int minMentorLevel;
		public int menteeGraduateLevel;
		public int defaultDismissGracePeriod;
		public List<MenteeDismissGracePeriodInfo> dismissGracePeriods;

		public Dictionary<string, MenteeLevelUpRewardInfo> menteeLevelUpRewards;
		
		// constructor
		public MentorSystemInfo()
		{
			maxMenteeNum = 0;
			minMentorLevel = 0;
			menteeLevelLimit = 0;
			menteeGraduateLevel = 0;
			defaultDismissGracePeriod = 0;
			dismissGracePeriods = new List<MenteeDismissGracePeriodInfo>();
			
			menteeLevelUpRewards = new Dictionary<string, MenteeLevelUpRewardInfo>();
		}
		
		/// <summary>
		/// Picks the entry with the smallest maxLevel still at or above level, keeping the first on
		/// ties; e.g. maxLevels 10, 20, 30 with level 15 give the 20 entry. Entries with maxLevel
		/// 99999 or above never match.
		/// </summary>
		public int getMenteeDismissGracePeriod(int level)
		{
			int maxLevel = 99999;
			int periodId = -1;
			
			for( int i = 0; i < dismissGracePeriods.Count; ++i )
			{
				if( level <= dismissGracePeriods[i].maxLevel && maxLevel > dismissGracePeriods[i].maxLevel )
				{
					// 최대치에 필터되는 것들 중에 가장 작은 것으로 설정
					maxLevel = dismissGracePeriods[i].maxLevel;
					periodId = i;
				}
			}
			
			if( periodId != -1 )
			{
				return dismissGracePeriods[periodId].gracePeriod;
			}
			
			return defaultDismissGracePeriod;
		}
	}
}
