/*
 * Computes rewards as RewardInfo. createRewardInfo applies bonus percentages to monster exp, team
 * exp and gold. It then draws items and one monster from the preset with a MersenneTwister seeded
 * by randSeed, and lets achievement updaters add their results. gotchaItem picks a weighted preset
 * entry, and selectItemIfGroup resolves a group item type into one concrete item. The nested
 * classes carry inputs and results, and each provides a Clone copy. Apart from the updaters, the
 * only direct write to the team is each monster's new level.
 */
using System;
using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	public static class Reward {
		public static RewardInfo createFinishRewardInfo(BattleType battleType, int stageId, MonsterTeamInfo teamInfo) {
			// With a null team the result stays empty, and otherwise only the finish-battle
			// achievement update fills it.
			RewardInfo rewardInfo = new RewardInfo();

			if (teamInfo != null) {
				AchievementHelper.CombineWithNewAchievement(teamInfo, teamInfo.level);

				(new AchievementUpdater_FinishBattle(battleType, stageId)).Update(teamInfo, ref rewardInfo);
			}
			
			return rewardInfo;
		}
        public static RewardInfo createRewardInfo(int randSeed, int clearedStageId, int clearedLevelIdx, int avgRank, MonsterTeamInfo teamInfo, ScoreInfo scoreInfo, BonusInfo bonusInfo, RewardPresetInfo rewardPreset) {
			RewardInfo rewardInfo = new RewardInfo();
			
			// rewardPreset is dereferenced here and below without a null check, so it must not be
			// null.
			if (teamInfo != null && rewardPreset.monsterExp > 0) {
				List<MonsterAndScore> monsterList = new List<MonsterAndScore>();
				// With score data, only listed monsters that are found in the team gain exp.
				// Without it, every team monster gets a fixed score of 7 and counts as alive.
				if (scoreInfo != null)
				{
					for (int i = 0; i < scoreInfo.monsters.Count; ++i)
					{
						MonsterInfo monster = teamInfo.findMonster(scoreInfo.monsters[i].monsterUid);
						if (monster == null)
							continue;

						MonsterAndScore ms = new MonsterAndScore{monster = monster, score = scoreInfo.monsters[i].score, isDead = scoreInfo.monsters[i].isDead};
						monsterList.Add(ms);
					}
				}
				else
				{
					for (int i = 0; i < teamInfo.monsters.Count; ++i)
					{
						MonsterAndScore ms = new MonsterAndScore{monster = teamInfo.monsters[i], score = 7};
						monsterList.Add(ms);
					}
				}

                for (int i = 0; i < monsterList.Count; ++i)
				{
                    MonsterAndScore monsterAndScore = monsterList[i];
                    MonsterInfo monster = monsterAndScore.monster;
					if (monster == null)
						continue;


					int monsterExpBase = rewardPreset.monsterExp;
					int level = monster.level;
					int maxLevel = monster.maxLevel;
                    int score = monsterAndScore.score;

					bool isLevelUp = false;

					// The bonus is a percentage used only above 100. For example, base 200 with
					// bonus 150 gives 300.
					if (bonusInfo != null && bonusInfo.monsterExpBonus > 100) {
						monsterExpBase = (monsterExpBase * bonusInfo.monsterExpBonus) / 100;
					}

					int monsterExp = 0;
					int newExp = 0;
					// A monster already at max level gets gainExp 0 and newExp 0, and its level is
					// unchanged.
					if (level < maxLevel) {
						// The floor of 1 is applied before the dead and reserve ratios, so the
						// float truncation can still bring the gain down to 0.
						monsterExp = Math.Max(1, BalanceManager.getMonsterParameter().calcGainExp(monsterExpBase, score));
                        // A dead monster takes the dead ratio even if its score is 0; only living
                        // monsters with score 0 take the reserve ratio.
                        if (monsterAndScore.isDead)
                        {
                            monsterExp = (int)(((float)monsterExp) * BalanceManager.getMonsterParameter().deadMemgerGainExpRatio);
                        }
                        else if (score == 0)
                        {
                            monsterExp = (int)(((float)monsterExp) * BalanceManager.getMonsterParameter().reserveMemgerGainExpRatio);
                        }
						newExp = monster.exp + monsterExp;
						
						// Several levels can be gained at once. For example, exp 50 plus gain 120
						// is 170; with a threshold of 100 that leaves 70 and one level up, and if
						// the next threshold is 150 the loop stops with 70.
						while (level < maxLevel) {
							int maxExp = BalanceManager.getMonsterParameter().calcMaxExp(level);
							int remainExp = newExp - maxExp;
							
							if (remainExp >= 0) {
								isLevelUp = true;
								newExp = remainExp;
								level++;
							}
							else
								break;
						}
						
						// A monster that reaches max level keeps no leftover exp.
						if (level >= maxLevel)
							newExp = 0;
					}
					
					ExpInfo expInfo = new ExpInfo {
						monsterUid = monster._id,
						isLevelUp = isLevelUp,
						gainExp = monsterExp,
						newExp = newExp,
						newLevel = level
					};
					
					rewardInfo.monsterExps.Add(expInfo);
					// Only the level is written back to the MonsterInfo; the new exp exists only
					// in the ExpInfo.
					monster.level = level;
				}
			}

			if (teamInfo != null && rewardPreset.teamExp > 0) {
				int teamLevel = teamInfo.level;
				bool isLevelUp = false;

				int teamExpBase = rewardPreset.teamExp;
				if (bonusInfo != null && bonusInfo.teamExpBonus > 100) {
					teamExpBase = (teamExpBase * bonusInfo.teamExpBonus) / 100;
				}

				// The monster loop keeps nothing past max level, but team exp left over after
				// reaching max level in the loop is kept.
				int teamExp = teamInfo.exp + teamExpBase;
				int maxLevel = BalanceManager.getTeamParameter().maxLevel;
				
				if (teamLevel < maxLevel) {
					while (teamLevel < maxLevel) {
						int maxExp = BalanceManager.getTeamParameter().calcMaxExp(teamLevel);
						
						// Leveling stops at any level whose threshold is zero or less.
						if (maxExp <= 0)
							break;
						
						int remainExp = teamExp - maxExp;
						if (remainExp >= 0) {
							isLevelUp = true;
							teamExp = remainExp;
							teamLevel++;
						}
						else
							break;
					}
				}
				else {
					// At or above max team level, both the reported gain and the exp are zero.
					teamExp = 0;
					teamExpBase = 0;
				}
				
				ExpInfo expInfo = new ExpInfo {
					monsterUid = string.Empty,
					isLevelUp = isLevelUp,
					gainExp = teamExpBase,
					newExp = teamExp,
					newLevel = teamLevel
				};
				
				rewardInfo.teamExp = expInfo;
			}

			int gold = rewardPreset.gold;
			if (bonusInfo != null && bonusInfo.goldBonus > 100) {
				gold = (gold * bonusInfo.goldBonus) / 100;
			}
			rewardInfo.gold = gold;

			// Crystal, honor point, costume and energy are copied from the preset with no bonus.
			rewardInfo.crystal = rewardPreset.crystal;

			rewardInfo.honorPoint = rewardPreset.honorpoint;

            // One generator serves the item draws and then seeds the monster generator. The same
            // randSeed with the same preset therefore repeats the result, and item draws change
            // the monster seed.
            MersenneTwister mersenneTwister = new MersenneTwister(randSeed);
			// 아이템 가챠
			if (rewardPreset.items.Count > 0) {
                // A chanceBonus of 0 means no bonus, because gotchaItem only applies values above
                // 100.
                int chanceBonus = 0;
				if (bonusInfo != null && bonusInfo.itemDropBonus > 100) {
					chanceBonus = bonusInfo.itemDropBonus;
				}

				if (rewardPreset.giveAllItems) {
					// Each preset is rolled on its own as a one-entry list, so every item can drop
					// independently. An entry still yields nothing if its type is -1 or its group
					// resolves to no item.
					foreach (ItemRewardInfo item in rewardPreset.items) {
						List<ItemRewardInfo> itemList = new List<ItemRewardInfo>();
						itemList.Add(item);
						ItemSchema newItemSchema = gotchaItem(itemList, chanceBonus, mersenneTwister);
						if (newItemSchema != null) {
							rewardInfo.items.Add (newItemSchema);
						}
					}
				}
				else {
					// Otherwise exactly one weighted pick is made across all presets, and it may
					// yield nothing.
					ItemSchema newItemSchema = gotchaItem(rewardPreset.items, chanceBonus, mersenneTwister);
					if (newItemSchema != null) {
						rewardInfo.items.Add (newItemSchema);
					}
				}

				if (teamInfo != null) {
					(new AchievementUpdater_Item(rewardInfo.items)).Update(teamInfo, ref rewardInfo);
				}
			} // if (rewardPreset.items.Count > 0) 아이템 가차

			// 몬스터 가챠
			if (rewardPreset.monsters.units.Count > 0) {
                // The monster generator's seed is the next number from the shared twister.
                MonsterGenerator monsterGenerator = new MonsterGenerator(mersenneTwister.Next());
				int chanceBonus = 0;
				if (bonusInfo != null && bonusInfo.monsterDropBonus > 100) {
					chanceBonus = bonusInfo.monsterDropBonus;
				}

				int raceType = -1, grade = -1, roleType = -1, battleType = -1;
				if (monsterGenerator.gotchaMonster(rewardPreset.monsters, chanceBonus, ref raceType, ref grade, ref roleType, ref battleType) == true) {
					// Only the race type is recorded; the drawn grade, role and battle type are
					// discarded.
					rewardInfo.monsters.Add(raceType);
				}
			}


			// PvE achievements run only when a cleared stage and level are given and the level
			// exists. The wild mob team is rebuilt from every wave of that level.
			if (teamInfo != null && clearedStageId != -1 && clearedLevelIdx != -1) {
				LevelInfo level = BalanceManager.getStageTable().findLevel(clearedStageId, clearedLevelIdx);
				if (level != null)
				{
					AchievementHelper.CombineWithNewAchievement(teamInfo, teamInfo.level);
	
					MonsterTeamInfo mobTeam = new MonsterTeamInfo();
					mobTeam._id = "Predefined_WildMobTeam";
					for (int i = 0; i < level.waves.Count; ++i) {
						BalanceManager.getStageTable().createStageMobTeamInfo(clearedStageId, clearedLevelIdx, i, ref mobTeam);
					}
	
					(new AchievementUpdater_PvE(teamInfo, mobTeam, clearedStageId, clearedLevelIdx, avgRank)).Update(teamInfo, ref rewardInfo);
				}
			}

			rewardInfo.costume = rewardPreset.costume;
			rewardInfo.energy = rewardPreset.energy;

			return rewardInfo;
        }

		/// <summary>
		/// Copies the presets into an array before sorting, so the caller's list order is
		/// untouched. Returns null for an empty list, for a picked entry whose itemType is -1, or
		/// when a group resolves to no item. Random numbers are consumed in this order: the pick,
		/// the count, the group member, then the equipment seed.
		/// </summary>
		public static ItemSchema gotchaItem(List<ItemRewardInfo> itemPresets, int chanceBonus, MersenneTwister random)
		{
			ItemSchema newItem = new ItemSchema();

			ItemRewardInfo[] presetArray = itemPresets.ToArray();
			Array.Sort(presetArray, (a, b) => {
				if (a.chance < b.chance)
					return -1;
				else if (a.chance > b.chance)
					return 1;
				else return 0;
			});

			int totalChance = 0;
			Array.ForEach(presetArray, val => { 
				totalChance += val.chance;
			});

			// chance 보너스 적용
			int chanceSum = 0;
			List<int> chances = new List<int>();
			for (int i = 0; i < presetArray.Length; i++) {
				int chance = presetArray[i].chance;
				// Entries with itemType -1 never get the bonus, so the bonus lowers the relative
				// chance of getting nothing.
				if (presetArray[i].itemType != -1) {
					if (chanceBonus > 100) {
						chance = (chance * chanceBonus) / 100;
					}
				}

				// 보너스 적용했는데 합이 넘어가면 원래 확율을 적용한다.
				if (chanceSum + chance > totalChance) {
					chance = presetArray[i].chance;
				}

				chanceSum += chance;
				chances.Add(chance);
			}

			// An empty preset list returns null without drawing.
			if (chances.Count > 0) {
				int index = RandomSelector.select(random, chances);

				ItemRewardInfo itemInfo = presetArray[index];

				if (itemInfo.itemType != -1) {
					Tuple2 numItems = itemInfo.numItems;
					int itemNum = numItems.x;
					// The count is uniform over numItems.x to numItems.y inclusive. For example, x
					// 2 and y 5 give diff 3, so the result is 2 plus a value from 0 to 3. If y is
					// not above x, the count is x.
					int diff= numItems.y -numItems.x;
					if (diff > 0) {
						itemNum = numItems.x +random.Next() %(diff +1);
					}

					int realItemType = selectItemIfGroup(random, (ItemType)itemInfo.itemType);
					if (realItemType != -1) {
						newItem.itemType = realItemType;
						newItem.numItems = itemNum;
						
						if (ItemTypeUtil.isMaterial(newItem.itemType) || ItemTypeUtil.isTreasure(newItem.itemType)) {
							// 재료 아이템은 랜덤 옵션이 없다.
							newItem.randSeed = -1;
						} else {
							// 장비는 랜덤 옵션이 적용된다.
							newItem.randSeed = random.Next();
						}

						return newItem;
					}
				}
			}

			return null;
		}
		/// <summary>
		/// A type that is not a group is returned unchanged. A group from Group_Start to
		/// Group_Blueprint_G6_Acc collects the item types from Material_Start to
		/// Blueprint_Shield_G6_C that exist in the item table and match the group's grade and icon
		/// filters, then picks one uniformly. Other groups return -1.
		/// </summary>
		private static int selectItemIfGroup(MersenneTwister random, ItemType itemGroupType)
		{
			if (ItemTypeUtil.isGroup(itemGroupType) == false)
				return (int)itemGroupType;

			List<int> list = new List<int>();

			ItemType startItemType = ItemType.__MAX_VALUE__;
			ItemType endItemType = ItemType.__MAX_VALUE__;
			int targetGrade = -1;
			List<ItemIconType> targetIconTypes = new List<ItemIconType>();

			if ((int)itemGroupType >= (int)ItemType.Group_Start &&
				(int)itemGroupType <= (int)ItemType.Group_Blueprint_G6_Acc)
			{
				startItemType	= ItemType.Material_Start;
				endItemType		= ItemType.Blueprint_Shield_G6_C;

				// The G4 groups and Group_Start filter on table grade 2, G5 on 3 and G6 on 4.
				// Other groups in the range have no grade filter.
				if (itemGroupType == ItemType.Group_Start					||
					itemGroupType == ItemType.Group_Blueprint_G4_Weapon		||
					itemGroupType == ItemType.Group_Blueprint_G4_Armor		||
					itemGroupType == ItemType.Group_Blueprint_G4_Acc)
				{
					targetGrade = 2;
				}
				else if (itemGroupType == ItemType.Group_Blueprint_G5			||
						itemGroupType == ItemType.Group_Blueprint_G5_Weapon		||
						itemGroupType == ItemType.Group_Blueprint_G5_Armor		||
						itemGroupType == ItemType.Group_Blueprint_G5_Acc)
				{
					targetGrade = 3;
				}
				else if (itemGroupType == ItemType.Group_Blueprint_G6			||
						itemGroupType == ItemType.Group_Blueprint_G6_Weapon		||
						itemGroupType == ItemType.Group_Blueprint_G6_Armor		||
						itemGroupType == ItemType.Group_Blueprint_G6_Acc)
				{
					targetGrade = 4;
				}

				// Only the weapon, armor and accessory variants restrict icon types; plain G5 and
				// G6 groups accept any icon of their grade.
				if (itemGroupType == ItemType.Group_Blueprint_G4_Weapon		||
					itemGroupType == ItemType.Group_Blueprint_G5_Weapon		||
					itemGroupType == ItemType.Group_Blueprint_G6_Weapon)
				{
					targetIconTypes.Add(ItemIconType.BluePrint_Bow);
					targetIconTypes.Add(ItemIconType.BluePrint_Bible);
					targetIconTypes.Add(ItemIconType.BluePrint_Gun);
					targetIconTypes.Add(ItemIconType.BluePrint_Claw);
					targetIconTypes.Add(ItemIconType.BluePrint_Glove);
					targetIconTypes.Add(ItemIconType.BluePrint_Spear);
					targetIconTypes.Add(ItemIconType.BluePrint_Sword);
					targetIconTypes.Add(ItemIconType.BluePrint_Mace);
					targetIconTypes.Add(ItemIconType.BluePrint_Wand);
					targetIconTypes.Add(ItemIconType.BluePrint_Stick);
				}
				else if (itemGroupType == ItemType.Group_Blueprint_G4_Armor		||
						itemGroupType == ItemType.Group_Blueprint_G5_Armor		||
						itemGroupType == ItemType.Group_Blueprint_G6_Armor)
				{
					targetIconTypes.Add(ItemIconType.BluePrint_HeavyArmor);
					targetIconTypes.Add(ItemIconType.BluePrint_Jacket);
					targetIconTypes.Add(ItemIconType.BluePrint_LightArmor);
					targetIconTypes.Add(ItemIconType.BluePrint_Robe);
				}
				else if (itemGroupType == ItemType.Group_Blueprint_G4_Acc		||
						itemGroupType == ItemType.Group_Blueprint_G5_Acc		||
						itemGroupType == ItemType.Group_Blueprint_G6_Acc)
				{
					targetIconTypes.Add(ItemIconType.BluePrint_Ring);
					targetIconTypes.Add(ItemIconType.BluePrint_Marble);
					targetIconTypes.Add(ItemIconType.BluePrint_Necklace);
				}
			}
			else
			{
				return -1;
			}

			// Walks the enum by its integer values and skips values that have no table entry.
			for (ItemType itemType = startItemType; itemType <= endItemType; itemType++)
			{
				ItemInfo itemInfo = BalanceManager.getItemTable().findItem((int)itemType);
				if (itemInfo == null)
					continue;

				if (targetGrade != -1 &&
					itemInfo.grade != targetGrade)
				{
					continue;
				}

				if (targetIconTypes.Count > 0)
				{
					bool target = false;

					for (int i = 0; i < targetIconTypes.Count; i++)
					{
						if ((int)targetIconTypes[i] == itemInfo.iconType)
						{
							target = true;
							break;
						}
					}

					if (target == false)
						continue;
				}

				list.Add((int)itemType);
			}

			int count = list.Count;
			if (count > 0)
			{
				// Returns -1 when no candidate matched.
				int idx = random.Next() % count;
				return list[idx];
			}

			return -1;
		}

		/// <summary>
		/// Computes the exp gained from a consumed monster's grade, race and level, with the bonus
		/// applied above 100 percent. It then runs the same level-up loop as the battle reward from
		/// the original level, max level and exp passed in. The result is appended to
		/// outRewardInfo, so that must not be null. No MonsterInfo is changed here, isVeteran is
		/// always false, and the method always returns true.
		/// </summary>
		public static bool createStrengthenResultInfo(MonsterTeamInfo teamInfo, string monsterUid, int orgGrade, int orgLevel, int orgMaxLevel, int orgExp, int costGrade, int costRaceType, int costLevel, int bonus, ref RewardInfo outRewardInfo) {
			int monsterExp = BalanceManager.getMonsterParameter().calcStrengthenGainExp(costGrade, costRaceType, costLevel);
			int newLevel = orgLevel;
			int maxLevel = orgMaxLevel;

			bool isLevelUp = false;
			bool isVeteran = false;

			if (bonus > 100)
			{
				monsterExp = (monsterExp * bonus) / 100;
			}

			int newExp = 0;
			// At max level the gain is still reported, but newExp stays 0 and the level is
			// unchanged.
			if (newLevel < maxLevel) {
				newExp = orgExp + monsterExp;
				
				while (newLevel < maxLevel) {
					int maxExp = BalanceManager.getMonsterParameter().calcMaxExp(newLevel);
					int remainExp = newExp - maxExp;
					
					if (remainExp >= 0) {
						isLevelUp = true;
						newExp = remainExp;
						newLevel++;
					}
					else
						break;
				}
				
				if (newLevel >= maxLevel)
					newExp = 0;
			}
			
			ExpInfo expInfo = new ExpInfo {
				monsterUid = monsterUid,
				isLevelUp = isLevelUp,
				isVeteran = isVeteran,
				gainExp = monsterExp,
				newExp = newExp,
				newLevel = newLevel
			};
			
			outRewardInfo.monsterExps.Add(expInfo);

			if (teamInfo != null) {
				AchievementHelper.CombineWithNewAchievement(teamInfo, teamInfo.level);

				(new AchievementUpdater_PvE(teamInfo, null, -1, -1, -1)).Update(teamInfo, ref outRewardInfo);			
				(new AchievementUpdater_Upgrade(AchievementTaskType.StrengthenMonster)).Update(teamInfo, ref outRewardInfo);
			}

			return true;
		}

		/// <summary>
		/// The VIP level is recomputed from the new total. For example, if the total crosses the
		/// next threshold, newVipLevel rises and isLevelUp is true; a total that crosses nothing
		/// leaves the level as it was.
		/// </summary>
		public static VipExpInfo addVipExp(int amount, int vipLevel, int vipExp) {
			int newVipExp = vipExp + amount;
			int newVipLevel = BalanceManager.getTeamParameter().getVipLevel(newVipExp);

			VipExpInfo info = new VipExpInfo {
				newVipLevel = newVipLevel,
				newVipExp = newVipExp,
				isLevelUp = newVipLevel > vipLevel
			};

			return info;
		}

		/// <summary>
		/// teamLevel이나 levelIdx가 -1이 넘어올 수 없다. 새로 해제되는 항목이 없으면 null이 리턴된다.
		/// </summary>
		public static List<int> GetUnlocks(List<int> unlocks, int teamLevel, int stageId, int levelIdx)
		{
			UnlockTable utable = BalanceManager.getUnlockTable();

			List<int> items = null;

			// Assumes unlockByTeamLevel is sorted by level: lower entries are skipped and the loop
			// stops at the first higher one. Only entries exactly at teamLevel are considered.
			foreach (UnlockByTeamLevel unlock in utable.unlockByTeamLevel)
			{
				if (unlock.level < teamLevel)
					continue;

				if (unlock.level > teamLevel)
					break;

				// Unlocks the caller already holds are not returned again.
				if (unlocks != null && unlocks.Exists(c => c == unlock.unlockType))
					continue;

				if (items == null)
					items = new List<int>();

				items.Add(unlock.unlockType);
			}

			foreach (UnlockByStage unlock in utable.unlockByStage)
			{
				// Assumes unlockByStage is sorted by stage, then by level; the loop stops at the
				// first entry at or beyond stageId whose level is past levelIdx. Only exact stage
				// and level matches are collected.
				if (unlock.stage >= stageId && unlock.level > levelIdx)
					break;

				if (unlock.stage == stageId && unlock.level == levelIdx)
				{
					if (unlocks != null && unlocks.Exists(c => c == unlock.unlockType))
						continue;

					if (items == null)
						items = new List<int>();

					items.Add(unlock.unlockType);
				}
			}

			return items;
		}

		
		
		/// <summary>
		/// Holds one monster's battle result. createRewardInfo treats isDead and a score of 0 as
		/// reasons for reduced exp.
		/// </summary>
		public class MonsterScoreInfo : System.ICloneable {
			public string monsterUid;
			public bool isDead;
			public bool isHelper;
			public int score;

			public MonsterScoreInfo() {}

			public object Clone() {
				return new MonsterScoreInfo()
				{
					monsterUid = monsterUid,
					isDead = isDead,
					score = score
				};
			}
		}
		
		public class ScoreInfo : System.ICloneable {
			/// <summary>
			/// The list reference is readonly but its contents are not; Clone deep-copies each
			/// entry.
			/// </summary>
			public readonly List<MonsterScoreInfo> monsters;

			public ScoreInfo() {
				monsters = new List<MonsterScoreInfo>();
			}

			public object Clone()
			{
				ScoreInfo ret = new ScoreInfo();

				monsters.ForEach(val => { ret.monsters.Add(val.Clone() as MonsterScoreInfo); });

				return ret;
			}
		}
		
		/// <summary>
		/// Holds one exp outcome. The team entry in createRewardInfo uses an empty monsterUid.
		/// </summary>
		public class ExpInfo : System.ICloneable {
			public string monsterUid;
			public int newExp;
			public int newLevel;
			public int gainExp;
			public bool isLevelUp;
			public bool isVeteran;
			public bool isDead;

			public ExpInfo() {}

			public object Clone() {
				return new ExpInfo
				{
					monsterUid = monsterUid,
					newExp = newExp,
					newLevel = newLevel,
					gainExp = gainExp,
					isLevelUp = isLevelUp,
					isVeteran = isVeteran,
					isDead = isDead
				};
			}
		}
		
		/// <summary>
		/// The constructor creates teamExp and every list, so callers can add entries without null
		/// checks. teamExp is non-null even when no team exp was computed. Clone deep-copies
		/// entries through their own Clone.
		/// </summary>
		public class RewardInfo : System.ICloneable {
			public int star;
			public ExpInfo teamExp;

			public int gold;
			public int crystal;
			public int honorPoint;
			public int costume;
			public int energy;

			public int honorpoint;

			public List<ExpInfo> monsterExps;
			public List<ItemSchema> items;

			public List<int> monsters;

			public List<AchievementSchema> updatedAchievements;
			public List<AchievementSchema> updatedDailyQuests;

			public List<int> updatedUnlocks;


			public RewardInfo() {
				teamExp = new ExpInfo();

				monsterExps = new List<ExpInfo>();
				items = new List<ItemSchema>();
				monsters = new List<int>();

				updatedAchievements = new List<AchievementSchema>();
				updatedDailyQuests = new List<AchievementSchema>();

				updatedUnlocks = new List<int>();
			}

			public object Clone()
			{
				RewardInfo ret = new RewardInfo
				{
					star = star,
					teamExp = teamExp.Clone() as ExpInfo,
					gold = gold,
					crystal = crystal,
					honorPoint = honorPoint,
					costume = costume,
					energy = energy,

					honorpoint = honorpoint,
				};

				monsterExps.ForEach(val => { ret.monsterExps.Add(val.Clone() as ExpInfo); });
				items.ForEach(val => { ret.items.Add(val.Clone() as ItemSchema); });
				monsters.ForEach(val => { ret.monsters.Add(val); });

				updatedAchievements.ForEach(val => { ret.updatedAchievements.Add(val.Clone() as AchievementSchema); });
				updatedDailyQuests.ForEach(val => { ret.updatedDailyQuests.Add(val.Clone() as AchievementSchema); });

				updatedUnlocks.ForEach(val => { ret.updatedUnlocks.Add(val); });

				return ret;
			}
		}
		
		/// <summary>
		/// Holds bonus percentages; createRewardInfo ignores any value of 100 or less.
		/// </summary>
		public class BonusInfo : System.ICloneable {
			public int goldBonus;
			public int teamExpBonus;
			public int monsterExpBonus;
			public int itemDropBonus;
			public int monsterDropBonus;

			public BonusInfo() {}

			public object Clone() {
				return new BonusInfo
				{
					goldBonus = goldBonus,
					teamExpBonus = teamExpBonus,
					monsterExpBonus = monsterExpBonus,
					itemDropBonus = itemDropBonus,
					monsterDropBonus = monsterDropBonus,
				};
			}
		}
		
		/// <summary>
		/// Holds the result of addVipExp.
		/// </summary>
		public class VipExpInfo : System.ICloneable {
			public int newVipExp;
			public int newVipLevel;
			public bool isLevelUp;

			public VipExpInfo() {}

			public object Clone() {
				return new VipExpInfo
				{
					newVipExp = newVipExp,
					newVipLevel = newVipLevel,
					isLevelUp = isLevelUp
				};
			}
		}
		
		/// <summary>
		/// A value type, so each list read in createRewardInfo is a copy; the MonsterInfo it
		/// references is still shared.
		/// </summary>
		struct MonsterAndScore
		{
			public MonsterInfo monster;
			public int score;
			public bool isDead;
		};
	}
} // namespace
