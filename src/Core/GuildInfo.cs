/*
 * Holds guild, guild skill and team skill settings as public fields. GuildInfo starts every limit
 * at zero and its mark table empty. The two skill classes share one gold cost formula for a target
 * level: a base cost plus a per-level step. That step grows by a fixed extra amount for each full
 * multiple of the inflect level the target reaches.
 */
using System.Collections.Generic;

namespace Core
{
    public class GuildMarkInfo
    {
        public int priceCrystal;

        public GuildMarkInfo()
        {

        }
    };

    public class GuildInfo
    {
        public int createReqTeamLevel;
        public int createReqGold;
        public int maxNumMembers;
        public int maxNumMemberRequesters;
        public int maxNoticeLength;
        public int maxNumGoldBoxRecords;
        public int minDespositGoldPerOnce;
        public int maxDespositGoldPerOnce;
        public int minGuildNameLength;
        public int maxGuildNameLength;
        public int maxNumSubMaster;
        public int maxNumCaptain;
        public int rejoinDelay;

        /// <summary>
        /// Mark entries keyed by string; the table is empty after construction.
        /// </summary>
        public Dictionary<string, GuildMarkInfo> markInfos;

        public GuildInfo()
        {
            this.markInfos = new Dictionary<string, GuildMarkInfo>();
            createReqTeamLevel = 0;
            createReqGold = 0;
            maxNumMembers = 0;
            maxNumMemberRequesters = 0;
            maxNoticeLength = 0;
            maxNumGoldBoxRecords = 0;
            minDespositGoldPerOnce = 0;
            maxDespositGoldPerOnce = 0;
            minGuildNameLength = 0;
            maxGuildNameLength = 0;
            maxNumSubMaster = 0;
            maxNumCaptain = 0;
            rejoinDelay = 0;
        }
    };

    public class GuildSkillInfo
    {
        public int skillType;
        public int maxLevel;
        public int upgradeCostGoldBase;
        public int upgradeCostGoldInc;
        public int upgradeCostGoldInflect;
        public int upgradeCostGoldInflectLevel;

        public GuildSkillInfo()
        {
            skillType = 0;
            // Unlike the cost fields, maxLevel starts at 1, not 0.
            maxLevel = 1;
            upgradeCostGoldBase = 0;
            upgradeCostGoldInc = 0;
            upgradeCostGoldInflect = 0;
            upgradeCostGoldInflectLevel = 0;
        }

        /// <summary>
        /// Example: base 100, inc 10, inflect 5, inflect level 4, target 10 gives offset 10/4 = 2
        /// (integer division), step 10 + 2*5 = 20, cost 100 + 8*20 = 260.
        /// </summary>
        public int getUpgradeGold(int tarLevel)
        {
            int offset = 0;
            // This guard avoids dividing by zero; an inflect level of zero or below means the step
            // never grows.
            if (upgradeCostGoldInflectLevel > 0)
                offset = tarLevel / upgradeCostGoldInflectLevel;

            int inc = offset * upgradeCostGoldInflect;
            int totalIncValue = (upgradeCostGoldInc + inc);
            // Subtracting 2 makes target level 2 cost exactly the base. The tier's enlarged step
            // is applied to every level counted, not only to those past the inflect level.
            return upgradeCostGoldBase + ((tarLevel-2) * totalIncValue);
        }
    };

    public class TeamSkillInfo
    {
        public int skillType;
        public int maxLevel;
        public int upgradeCostGoldBase;
        public int upgradeCostGoldInc;
        public int upgradeCostGoldInflect;
        public int upgradeCostGoldInflectLevel;
        public int upgradeCostCrystalBase;
        public int upgradeCostCrystalInc;

        public TeamSkillInfo()
        {
            skillType = 0;
            maxLevel = 1;
            upgradeCostGoldBase = 0;
            upgradeCostGoldInc = 0;
            upgradeCostGoldInflect = 0;
            upgradeCostGoldInflectLevel = 0;
            upgradeCostCrystalBase = 0;
            upgradeCostCrystalInc = 0;
        }

        /// <summary>
        /// Uses the same formula as GuildSkillInfo.getUpgradeGold, so the example there holds here.
        /// </summary>
        public int getUpgradeGold(int tarLevel)
        {
            int offset = 0;
            if (upgradeCostGoldInflectLevel > 0)
                offset = tarLevel / upgradeCostGoldInflectLevel;

            int inc = offset * upgradeCostGoldInflect;
            int totalIncValue = (upgradeCostGoldInc + inc);
            return upgradeCostGoldBase + ((tarLevel-2) * totalIncValue);
        }

        public int getUpgradeCrystal(int tarLevel)
        {
            // Crystal cost has no inflect step; base 50, inc 5, target 4 gives 50 + 2*5 = 60.
            return upgradeCostCrystalBase + ((tarLevel-2) * upgradeCostCrystalInc);
        }
    };
}
