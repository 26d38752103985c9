/*
 * Holds team-wide balance settings as BalanceData and derives level-based limits from them. Most
 * getters grow a default by (level - 1) times an increment. Skill, guild mark and mentee reward
 * tables are dictionaries keyed through Serialize.toSerializeKey, where adds ignore duplicate keys
 * and lookups return null or 0 when a key is missing.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Core;

namespace Core 
{
	public class TeamParameter : BalanceData
	{
		/// <summary>
		/// Races for initial monster choices 1 and 2, reached through getInitialMonsterRaces.
		/// </summary>
		public readonly List<int> initialMonsterRaces1;
		public readonly List<int> initialMonsterRaces2;
		public int initialGold;
		public int initialCrystal;
		public int defaultMaxNumItems;
		public int incMaxNumItemsPerStorageLevel;
		public int maxLevel;
		public ExpTableInfo expTableInfo;
		/// <summary>
		/// Not created by the constructor, so it must be assigned before getVipLevel or
		/// getVipExpRate is called.
		/// </summary>
		public VipExpTableInfo vipExpTableInfo;
		public int maxEnergyIncPerLevel;
		public int maxEnergyBase;
		public int maxEnergyLimit;
		public int rechargeEnergyTime;
		public int maxTicket;
		public int rechargeTicketTime;
		public int defaultMaxHonorPoint;
		public int incHonorPointPerTeamLevel;
		public int helperUseDelay;
		public int mentorUseDelay;
		public int colosseumWinScore;
		public int colosseumLoseScore;
		public int colosseumOpponentRefreshPrice;
		public int colosseumMinParticipantsToStart;
		public int colosseumSearchOpponentNum;
		public int mailKeepTime;
		public int defaultMaxFriendNum;
		public int incMaxFriendNumPerLevel;
		public int incMaxFriendNumAmount;
		public int inviteFriendIntervalTime;
		public int defaultMaxCost;
		public int incMaxCostPerLevel;
		public int defaultMaxNumMonsters;
		public int incMaxNumMonstersPerManagingLevel;
		public int maxNumMonstersInTactics;
		public int minNumMonstersInTactics;
		
		// skill
		public readonly Dictionary<string, TeamSkillInfo> teamSkillMap;
		
		/// <summary>
		/// readonly fixes the dictionary reference only; entries are still added after
		/// construction.
		/// </summary>
		public readonly Dictionary<string, GuildSkillInfo> guildSkillMap;
		
		// guild
		public readonly GuildInfo guildInfo;
		
		public int minTeamNameLength;
		public int maxTeamNameLength;
		public int maxBeRecommendedNum;
		
		public readonly MentorSystemInfo mentorSystemInfo;
		
		public int maxRemodelPoint;
		public int rechargeRemodelPointTime;


		// 박스 구매	
		public int matShopInitSlotNum;
		public int matShopMaxSlotNum;
		public int matShopSlotPrice;
		public int matShopRefreshPrice;

		/// <summary>
		/// Fields not set here, such as the energy, mentorUseDelay and colosseum search settings,
		/// keep the language default of 0.
		/// </summary>
		public TeamParameter()
		{
			initialMonsterRaces1 = new List<int>();
			initialMonsterRaces2 = new List<int>();
			expTableInfo = new ExpTableInfo();

			teamSkillMap = new Dictionary<string, TeamSkillInfo>();

			guildSkillMap = new Dictionary<string, GuildSkillInfo>();
			guildInfo = new GuildInfo();
			mentorSystemInfo = new MentorSystemInfo();

			initialGold = 0;
			initialCrystal = 0;
			defaultMaxNumItems = 0;
			incMaxNumItemsPerStorageLevel = 0;
			maxLevel = 0;
			rechargeEnergyTime = 0;
			maxTicket = 0;
			rechargeTicketTime = 0;
			defaultMaxHonorPoint = 0;
			incHonorPointPerTeamLevel = 0;
			helperUseDelay = 0;
			colosseumWinScore = 0;
			colosseumLoseScore = 0;
			colosseumOpponentRefreshPrice = 0;
			mailKeepTime = 0;
			defaultMaxFriendNum = 0;
			incMaxFriendNumPerLevel = 0;
			incMaxFriendNumAmount = 0;
			inviteFriendIntervalTime = 0;
			defaultMaxCost = 0;
			incMaxCostPerLevel = 0;
			defaultMaxNumMonsters = 0;
			incMaxNumMonstersPerManagingLevel = 0;
			maxNumMonstersInTactics = 0;
			minNumMonstersInTactics = 0;
			minTeamNameLength = 0;
			maxTeamNameLength = 0;
			maxBeRecommendedNum = 0;

			maxRemodelPoint = 0;
			rechargeRemodelPointTime = 0;

			matShopInitSlotNum = 0;
			matShopMaxSlotNum = 0;
			matShopSlotPrice = 0;
			matShopRefreshPrice = 0;
		}

		/// <summary>
		/// Types other than 1 and 2 are ignored without error.
		/// </summary>
		public void addInitialMonsterRace(int type, MonsterRaceType race)
		{
			List<int> monsterRaces = getInitialMonsterRaces(type);
			if(monsterRaces == null)
			{
				return;
			}
			monsterRaces.Add((int)race);
		}

		/// <summary>
		/// Returns the live list, so callers that add to it change the table; other types give
		/// null.
		/// </summary>
		public List<int> getInitialMonsterRaces(int type)
		{
			switch(type)
			{
			case 1:
				return initialMonsterRaces1;
			case 2:
				return initialMonsterRaces2;
			}
			return null;
		}

		/// <summary>
		/// Delegates to ExpTableInfo, so at least one inflection point is needed for levels above
		/// 1.
		/// </summary>
		public int calcMaxExp(int teamLevel)
		{
			return expTableInfo.calcMaxExp(teamLevel);
		}
		
		public int getVipLevel(int vipExp)
		{
			return vipExpTableInfo.getLevel(vipExp);
		}
		
		public float getVipExpRate(int vipExp)
		{
			return vipExpTableInfo.getExpRate(vipExp);
		}
		
		/// <summary>
		/// Grows by incMaxFriendNumAmount per full step of incMaxFriendNumPerLevel levels, which
		/// must be non-zero; e.g. default 50, step 10, amount 5 at level 25 give 50 + (24 / 10) * 5
		/// = 60.
		/// </summary>
		public int calcMaxFriendNum(int teamLevel)
		{
			int amountInc = ( (teamLevel - 1) / incMaxFriendNumPerLevel ) * incMaxFriendNumAmount;
			
			return defaultMaxFriendNum + amountInc;
		}
		
		/// <summary>
		/// Level 1 gives the default and each further level adds the increment, e.g. default 100,
		/// increment 10, level 4 give 130.
		/// </summary>
		public int calcMaxNumMonsters(int managingSkillLevel)
		{
			int amountInc = incMaxNumMonstersPerManagingLevel * (managingSkillLevel - 1);
			
			return defaultMaxNumMonsters + amountInc;
		}
		
		public int calcMaxNumItems(int storageSkillLevel)
		{
			int amountInc = incMaxNumItemsPerStorageLevel * (storageSkillLevel - 1);
			
			return defaultMaxNumItems + amountInc;
		}
		
		/// <summary>
		/// Same linear rule as the item and monster caps, with no upper limit.
		/// </summary>
		public int calcMaxHonorPoint(int teamLevel)
		{
			int amountInc = incHonorPointPerTeamLevel * (teamLevel - 1);
			
			return defaultMaxHonorPoint + amountInc;
		}
		
		
		//--------------------------------------------------------------------------
		// team, guild skill management
		public void addTeamSkill(TeamSkillType skillType, TeamSkillInfo info)
		{
			// The first info added for a skill type is kept; later adds for the same key are
			// dropped.
			if(!teamSkillMap.ContainsKey(Serialize.toSerializeKey (skillType) ) )
			{
				teamSkillMap.Add(Serialize.toSerializeKey (skillType), info );
			}
		}

		public TeamSkillInfo findTeamSkill(int skillType)
		{
			if(!teamSkillMap.ContainsKey(Serialize.toSerializeKey (skillType) ) )
			{
				return null;
			}

			return teamSkillMap[ Serialize.toSerializeKey (skillType) ];
		}

		/// <summary>
		/// Returns 0 when the skill is unknown, which looks the same as a zero cost.
		/// </summary>
		public int getTeamSkillUpgradeGold(int skillType, int tarLevel)
		{
			TeamSkillInfo info = findTeamSkill(skillType);
			if( info != null )
				return info.getUpgradeGold(tarLevel);

			return 0;
		}

		public int getTeamSkillUpgradeCrystal(int skillType, int tarLevel)
		{
			TeamSkillInfo info = findTeamSkill(skillType);
			if( info != null )
				return info.getUpgradeCrystal(tarLevel);
			
			return 0;
		}
		
		public void addGuildSkill(GuildSkillType skillType, GuildSkillInfo info)
		{
			if(!guildSkillMap.ContainsKey(Serialize.toSerializeKey (skillType)))
			{
				guildSkillMap.Add(Serialize.toSerializeKey (skillType), info);
			}
		}

		/// <summary>
		/// Returns null for an unknown guild skill, which getGuildSkillUpgradeGold turns into 0.
		/// </summary>
		public GuildSkillInfo findGuildSkill(int skillType)
		{
			if(!guildSkillMap.ContainsKey(Serialize.toSerializeKey (skillType) ) )
				return null;

			return guildSkillMap[Serialize.toSerializeKey (skillType)];
		}

		public int getGuildSkillUpgradeGold(int skillType, int tarLevel)
		{
			GuildSkillInfo info = findGuildSkill(skillType);
			if( info != null )
				return info.getUpgradeGold(tarLevel);
			
			return 0;
		}
		
		/// <summary>
		/// Unknown mark types cost 0 crystals.
		/// </summary>
		public int getGuildMarkUnlockCrystal(int markType)
		{
			if(!guildInfo.markInfos.ContainsKey(Serialize.toSerializeKey (markType)))
				return 0;
			
			return guildInfo.markInfos[Serialize.toSerializeKey (markType)].priceCrystal;
		}
		//--------------------------------------------------------------------------
		// mentor & mentee system
		public void addMenteeLevelUpReward(int level, MenteeLevelUpRewardInfo info)
		{
			// An existing reward for the level is kept and the new one is dropped.
			if(mentorSystemInfo.menteeLevelUpRewards.ContainsKey(Serialize.toSerializeKey(level) ))
			{
				return;
			}
			mentorSystemInfo.menteeLevelUpRewards.Add(Serialize.toSerializeKey(level), info);
		}

		/// <summary>
		/// Returns null when no reward is defined for that level.
		/// </summary>
		public MenteeLevelUpRewardInfo findMenteeLevelUpReward(int level)
		{
			if(mentorSystemInfo.menteeLevelUpRewards.ContainsKey(Serialize.toSerializeKey(level) ) )
			{
				return mentorSystemInfo.menteeLevelUpRewards[Serialize.toSerializeKey(level) ];
			}

			return null;
		}

		//--------------------------------------------------------------------------
		// etc
		public int calcMaxEnergy(int teamLevel)
		{
			// Linear growth capped at maxEnergyLimit, e.g. base 30, 1 per level, limit 100: level
			// 50 gives 79, level 90 gives 119 capped to 100.
			int amountInc = maxEnergyIncPerLevel * (teamLevel-1);
			int maxEnergy = maxEnergyBase + amountInc;

			if(maxEnergy > maxEnergyLimit)
			{
				maxEnergy = maxEnergyLimit;
			}

			return maxEnergy;
		}
	}
}
