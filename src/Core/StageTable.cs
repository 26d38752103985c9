/*
 * Owns the stage, raid, world boss, colosseum, survival and preset-team tables, and builds monster
 * teams and rewards from them. Every team-building method funnels spawn descriptions through
 * createAndAddMobInfo, which generates a monster and its tactics entry. Survival teams are
 * produced procedurally by SurvivalUtil from a seed, the wave index and a magic attribute, so the
 * same inputs give the same team. Rank rewards use one shared pattern: the first range entry whose
 * x is not below the rank picks the reward at the same index. The next-type methods cycle through
 * configured order lists.
 */
using System;
using System.Collections.Generic;
using com.mansion.util;

namespace Core {
    public class StageTable : BalanceData {

        /// <summary>
        /// Helpers for procedural survival waves: formation slots, candidate lists by battle type
        /// and magic attribute, and slot assignment.
        /// </summary>
        public static class SurvivalUtil {
            /// <summary>
            /// Line numbers used as the x of formation slots: 5, 3 and 1, with y as the column
            /// within a line.
            /// </summary>
            public const int FrontLine = 5;
            public const int MidLine = 3;
            public const int BackLine = 1;

            public enum TacticsType {
                T123,
                T231,
                T312,
                Max,
            }

            /// <summary>
            /// Each formation has six (line, column) slots. T123 puts one unit on the front line,
            /// two in the middle and three at the back; the others rotate that split. Max or any
            /// other value gives an empty list.
            /// </summary>
            public static List<Vec2> getTactics(TacticsType type) {
                List<Vec2> tactics = new List<Vec2>();
                switch (type) {
                    case TacticsType.T123:
                        tactics.Add(new Vec2(FrontLine, 3));
                        tactics.Add(new Vec2(MidLine, 2));
                        tactics.Add(new Vec2(MidLine, 4));
                        tactics.Add(new Vec2(BackLine, 1));
                        tactics.Add(new Vec2(BackLine, 3));
                        tactics.Add(new Vec2(BackLine, 5));
                        break;
                    case TacticsType.T231:
                        tactics.Add(new Vec2(FrontLine, 2));
                        tactics.Add(new Vec2(FrontLine, 4));
                        tactics.Add(new Vec2(MidLine, 1));
                        tactics.Add(new Vec2(MidLine, 3));
                        tactics.Add(new Vec2(MidLine, 5));
                        tactics.Add(new Vec2(BackLine, 3));
                        break;
                    case TacticsType.T312:
                        tactics.Add(new Vec2(FrontLine, 1));
                        tactics.Add(new Vec2(FrontLine, 3));
                        tactics.Add(new Vec2(FrontLine, 5));
                        tactics.Add(new Vec2(MidLine, 3));
                        tactics.Add(new Vec2(BackLine, 1));
                        tactics.Add(new Vec2(BackLine, 5));
                        break;
                }
                return tactics;
            }

            /// <summary>
            /// Picks one of the six attributes by Next() modulo 6, so the result depends only on
            /// the generator's state.
            /// </summary>
            public static void selectMagicAttrs(MersenneTwister random, out int magicAttrType) {
                List<int> types = new List<int>();
                types.Add((int)MonsterMagicAttrType.Fire);
                types.Add((int)MonsterMagicAttrType.Leaf);
                types.Add((int)MonsterMagicAttrType.Ghost);
                types.Add((int)MonsterMagicAttrType.Rock);
                types.Add((int)MonsterMagicAttrType.Water);
                types.Add((int)MonsterMagicAttrType.Wind);

                int idx = random.Next() % types.Count;
                magicAttrType = (int)types[idx];
            }

            public enum UnitType {
                Main = 0,	// 메인 딜러, 메인 탱커 
                Sub = 1,	// 서브 마법 딜러, 서브 범위 딜러, 서브 백서폿
                None = 2,
            }

            /// <summary>
            /// Sorts battle types into Main and Sub. Any value not listed here, including DummyNum,
            /// gives None.
            /// </summary>
            public static UnitType GetUnitType(int battleType) {
                switch ((MonsterBattleType)battleType) {
                    case MonsterBattleType.Dealer_Magic:
                    case MonsterBattleType.Supporter_Physical_Melee:
                    case MonsterBattleType.Supporter_Physical_Range:
                    case MonsterBattleType.Supporter_Magic:
                        return UnitType.Sub;
                    case MonsterBattleType.Dealer_Physical_Melee:
                    case MonsterBattleType.Dealer_Physical_Range:
                    case MonsterBattleType.Tanker_Physical:
                    case MonsterBattleType.Tanker_Magic:
                        return UnitType.Main;
                }
                return UnitType.None;
            }

            /// <summary>
            /// Collects every battle type below DummyNum that GetUnitType classes as Sub, then
            /// picks one with a single Next() call.
            /// </summary>
            public static int selectSubUnitBattleType(MersenneTwister random) {
                List<int> types = new List<int>();
                for (int i = 0; i < (int)MonsterBattleType.DummyNum; ++i) {
                    if (GetUnitType(i) == UnitType.Sub) {
                        types.Add(i);
                    }
                }

                int idx = random.Next() % types.Count;
                return (int)types[idx];
            }

            /// <summary>
            /// Takes the first free slot on the given line and removes it from the list. The shared
            /// list therefore shrinks, and no slot is handed out twice.
            /// </summary>
            public static bool findPosition(List<Vec2> tactics, int lineType, ref Vec2 pos) {
                for (int i = 0; i < tactics.Count; ++i) {
                    if (tactics[i].x == lineType) {
                        pos = tactics[i];
                        tactics.RemoveAt(i);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Sub units try back, middle, then front; main units try front, middle, then back.
            /// When the formation is full the unit keeps its current position fields.
            /// </summary>
            public static void setPosition(List<Vec2> tactics, UnitType roleType, ref SpawnUnitInfo newUnit) {
                List<int> lines = new List<int>();
                if (roleType == UnitType.Sub) {
                    lines.Add(BackLine);
                    lines.Add(MidLine);
                    lines.Add(FrontLine);
                } else {// main
                    lines.Add(FrontLine);
                    lines.Add(MidLine);
                    lines.Add(BackLine);
                }
                for (int i = 0; i < lines.Count; ++i) {
                    Vec2 pos = Vec2.Zero;
                    if (findPosition(tactics, lines[i], ref pos)) {
                        newUnit.tacticsPosX = (int)pos.x;
                        newUnit.tacticsPosY = (int)pos.y;
                        return;
                    }
                }
            }

            public static void buildSpawnCandidateList(int randSeed, List<int> mainUnitBattleTypes, int magicAttrType, int waveIdx, ref List<int> mainUnit, ref List<int> subUnit) {
                // Seeded with randSeed + waveIdx, so the chosen sub battle type is the same every
                // time for the same seed and wave.
                MersenneTwister randSeedRand = new MersenneTwister(randSeed + waveIdx);
                int subBattleType = selectSubUnitBattleType(randSeedRand);
                // Candidates follow the race dictionary's enumeration order. The later random
                // index picks depend on that order.
                foreach (KeyValuePair<string, MonsterRaceInfo> pair in BalanceManager.getMonsterParameter().raceInfoMap) {
                    string raceTypeKey = pair.Key;
                    MonsterRaceInfo raceInfo = pair.Value;
                    int battleType = raceInfo.battleType;
                    // Only races marked collectable that share at least one magic-attribute bit
                    // with the wave are kept.
                    if (raceInfo.collectable == false) {
                        continue;
                    }
                    if ((raceInfo.magicAttrType & magicAttrType) == 0) {
                        continue;
                    }

                    for (int j = 0; j < mainUnitBattleTypes.Count; ++j) {
                        if (mainUnitBattleTypes[j] == battleType) {
                            mainUnit.Add(raceTypeKey.ToInt());
                            break;
                        }
                    }

                    // sub
                    if (subBattleType == battleType) {
                        // A race counts as sub only when its battle type equals the one rolled sub
                        // type. A race can also appear in mainUnit if that type is listed as a
                        // main type.
                        subUnit.Add(raceTypeKey.ToInt());
                    }
                }
            }

        }

        /// <summary>
        /// Stage keys come from toSerializeKey. Raid, world boss and colosseum keys come from
        /// int.ToString, so each map must be read with the form it was written with.
        /// </summary>
        public readonly Dictionary<string, StageInfo> stageMap;
        public readonly Dictionary<string, RaidInfo> raidMap;
        public readonly RaidCommonnInfo raidCommonInfo;
        public readonly Dictionary<string, WorldBossInfo> worldBossMap;
        public readonly WorldBossCommonInfo worldBossCommonInfo;
        public readonly Dictionary<string, ColosseumInfo> colosseumMap;
        public readonly ColosseumCommonInfo colosseumCommonInfo;
        public readonly Dictionary<string, PresetTeamInfo> presetTeamMap;
        public readonly SurvivalInfo survivalInfo;
        public int contineReqCrystal;
        public int helperGiftGiveFriendHonorPoint;
        public int helperGiftTakeFriendHonorPoint;
        public int helperGiftGiveAdventurerHonorPoint;
        public int helperGiftTakeAdventurerHonorPoint;
        public int colosseumHonorPoint;
        public int survivalHonorPoint;
        public int worldBossHonorPoint;

        public StageTable() {
            stageMap = new Dictionary<string, StageInfo>();
            raidMap = new Dictionary<string, RaidInfo>();
            worldBossMap = new Dictionary<string, WorldBossInfo>();
            colosseumMap = new Dictionary<string, ColosseumInfo>();
            presetTeamMap = new Dictionary<string, PresetTeamInfo>();

            raidCommonInfo = new RaidCommonnInfo();
            worldBossCommonInfo = new WorldBossCommonInfo();
            colosseumCommonInfo = new ColosseumCommonInfo();
            survivalInfo = new SurvivalInfo();
        }

        /// <summary>
        /// Refuses a duplicate stage id and returns false instead of throwing.
        /// </summary>
        public bool addStage(StageInfo stage) {
            if (findStage(stage.stageId) != null) {
                return false;
            }
            stageMap.Add(stage.stageId.toSerializeKey(), stage);
            return true;
        }

        public StageInfo findStage(int stageId) {
            string key = stageId.toSerializeKey();
            if (stageMap.ContainsKey(key)) {
                return stageMap[key];
            }
            return null;
        }

        /// <summary>
        /// levelIdx is a list position; findLevel checks only its upper bound.
        /// </summary>
        public LevelInfo findLevel(int stageId, int levelIdx) {
            StageInfo stage = findStage(stageId);
            if (stage == null) {
                return null;
            }
            if (levelIdx >= stage.levels.Count) {
                return null;
            }
            return stage.levels[levelIdx];
        }

        public WaveInfo findWave(int stageId, int levelIdx, int waveIdx) {
            LevelInfo level = findLevel(stageId, levelIdx);
            if (level == null) {
                return null;
            }
            if (waveIdx >= level.waves.Count) {
                return null;
            }
            return level.waves[waveIdx];
        }

        /// <summary>
        /// Appends one monster per spawn unit of the wave into the given team with fresh uids, and
        /// marks default skill levels fixed. It returns false only when the wave does not exist.
        /// </summary>
        public bool createStageMobTeamInfo(int stageId, int levelIdx, int waveIdx, ref MonsterTeamInfo teamInfo) {
            WaveInfo wave = findWave(stageId, levelIdx, waveIdx);
            if (wave == null) {
                return false;
            }

            // populate monster info
            for (int i = 0; i < wave.spawnUnits.Count; ++i) {
                createAndAddMobInfo(teamInfo, Uid.gen().ToString(), wave.spawnUnits[i], 0, null, true);
            }
            return true;
        }

        /// <summary>
        /// Builds a throwaway team for each wave and scores it. It returns the highest score and
        /// sets outCombatantNum to that wave's combatant count. Ties keep the earlier wave, and a
        /// missing level gives 0 and 0.
        /// </summary>
        public int getBattlePower(int stageId, int levelIdx, out int outCombatantNum) {
            outCombatantNum = 0;
            LevelInfo level = findLevel(stageId, levelIdx);
            if (level == null) {
                return 0;
            }

            int maxBattlePower = 0;
            for (int i = 0; i < level.waves.Count; ++i) {
                MonsterTeamInfo teamInfo = new MonsterTeamInfo();
                teamInfo._id = "Predefined_WildMobTeam";

                // monster team
                bool success = createStageMobTeamInfo(stageId, levelIdx, i, ref teamInfo);
                if (success) {
                    // Team-wide values have to be applied before calcTeamBattlePower reads the
                    // team.
                    teamInfo.applyAndCalcAll(false, true, true);

                    int battlePower = BalanceManager.getBattleParameter().calcTeamBattlePower(teamInfo, teamInfo.tactics);
                    if (battlePower > maxBattlePower) {
                        maxBattlePower = battlePower;
                        outCombatantNum = teamInfo.tactics.personal.Count;  
                    }
                }
            }
            return maxBattlePower;
        }

        /// <summary>
        /// Shared by all team builders. It generates the monster from the spawn unit and adds spawn
        /// skills as extra slots. Then it replaces the monster's shields with indexed clones of the
        /// given ones, or leaves none, and adds a tactics entry keyed by the monster's id.
        /// </summary>
        public void createAndAddMobInfo(MonsterTeamInfo teamInfo, string uid, SpawnUnitInfo spawnInfo, int fixedCurHp, List<MonsterShield> shields=null, bool fixDefaultSkillLevel = false) {
							int raceType = spawnInfo.mobType;
							int mobGrade = spawnInfo.mobGrade;
							int mobLevel = spawnInfo.mobLevel;
							MonsterGenerator mobGen = new MonsterGenerator(-1);
							MonsterInfo monster = mobGen.generateMonster(raceType, mobGrade, -1, -1, -1);
							monster.teamName = teamInfo._id;
							// The tactics entry below copies this id, so it must be set first.
							monster._id = uid; // vital
							monster.level = mobLevel;
							monster.fixDefaultSkillLevel = fixDefaultSkillLevel;
							// 임시
							foreach (var pair in spawnInfo.skills) {
									SkillSlotInfo newInfo = new SkillSlotInfo {
											skillType = pair.x,
											level = pair.y
									};
									monster.exSkills.Add(newInfo);
							}
							monster.getShields().Clear();
							if (shields != null) { // customize
									for (int i = 0; i < shields.Count; ++i) {
											MonsterShield shield = shields[i];
											// Cloning lets each monster own its shields. The
											// shared definition list, such as a raid's shields,
											// stays unchanged.
											MonsterShield myInfo = (MonsterShield)shield.Clone();
											myInfo.setIndex(i);
											monster.getShields().Add(myInfo);
									}
							}

							// tactics
							MonsterTacticsInfo tactics = new MonsterTacticsInfo {
									aggressionStep = spawnInfo.tacticsAggressionStep,
									attackPriorityStep = spawnInfo.tacticsAttackPriorityStep,
									posx = spawnInfo.tacticsPosX,
									posy = spawnInfo.tacticsPosY,
									monsterUid = monster._id
							};
							// Stats are computed before the fixed HP and boss flag are set.
							// setFixedCurHp therefore runs on the finished monster.
							monster.applyAndCalcAll(null, true, true, true, true, true);
							monster.setFixedCurHp(fixedCurHp);
							monster.setBoss(spawnInfo.isBoss);

							teamInfo.monsters.Add(monster);
							teamInfo.tactics.personal.Add(tactics);
					}

        public void addRaid(int raidType, RaidInfo raid) {
            // Dictionary.Add throws if a raid type is added twice, unlike addStage and
            // addWorldBoss.
            raidMap.Add(raidType.ToString(), raid);
        }

        public RaidInfo findRaid(int raidType) {
            if (raidMap.ContainsKey(raidType.ToString())) {
                return raidMap[raidType.ToString()];
            }
            return null;
        }

        public MonsterTeamInfo createRaidMobTeamInfo(int raidType, int bossHp, List<MonsterShield> bossShields) {
            MonsterTeamInfo teamInfo = new MonsterTeamInfo();
            teamInfo._id = "Predefined_WildMobTeam";

            RaidInfo raid = findRaid(raidType);
            if (raid == null) {
                return null;
            }
            // populate monster info
            createAndAddMobInfo(teamInfo, Uid.gen().ToString(), raid.bossInfo, bossHp, bossShields);
            return teamInfo;
        }

        public void addWorldBoss(int bossType, WorldBossInfo info) {
            if (worldBossMap.ContainsKey(bossType.ToString())) {
                return;
            }
            // A duplicate boss type is ignored silently; the first registration wins.
            worldBossMap.Add(bossType.ToString(), info);
        }

        public WorldBossInfo findWorldBoss(int bossType) {
            if (worldBossMap.ContainsKey(bossType.ToString())) {
                return worldBossMap[bossType.ToString()];
            }
            return null;
        }

        public int getNextWorldBossType(int bossType) {
            if (bossType == (int)EnumWorldBossType.None) {
                // None starts the cycle at the first entry, so bossTypeOrder must not be empty.
                return worldBossCommonInfo.bossTypeOrder[0];
            }

            for (int i = 0; i < worldBossCommonInfo.bossTypeOrder.Count; ++i) {
                if (bossType == worldBossCommonInfo.bossTypeOrder[i]) {
                    int nextIndex = i + 1;
                    if (nextIndex >= worldBossCommonInfo.bossTypeOrder.Count) {
                        // After the last entry the cycle wraps to the first. An unknown type
                        // returns None.
                        return worldBossCommonInfo.bossTypeOrder[0]; // 첫번째로 이동한다.
                    }
                    return worldBossCommonInfo.bossTypeOrder[nextIndex];
                }
            }

            return (int)EnumWorldBossType.None;
        }

        public MonsterTeamInfo createWorldBossTeamInfo(int bossType) {
            WorldBossInfo boss = findWorldBoss(bossType);
            if (boss == null) {
                return null;
            }

            MonsterTeamInfo teamInfo = new MonsterTeamInfo();
            teamInfo._id = "Predefined_WildMobTeam";

            // populate monster info
            for (int i = 0; i < boss.spawnUnits.Count; ++i) {
                createAndAddMobInfo(teamInfo, Uid.gen().ToString(), boss.spawnUnits[i], 0);
            }
            return teamInfo;
        }

        public Reward.RewardInfo createWorldBossRewardInfo(int bossType, int randSeed, int rankNo, int totalCount) {
            // Treating a total of 0 as 1 keeps the percent division below finite.
            if (totalCount == 0) {
                totalCount = 1;
            }
            WorldBossInfo boss = findWorldBoss(bossType);
            if (boss == null) {
                return null;
            }
            if (boss.rewards.Count == 0) {
                return null;
            }
            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            bool found = false;
            RewardPresetInfo preset = new RewardPresetInfo();
            for (int i = 0; i < boss.rewardRankRange.Count; ++i) {
                int rankMin = boss.rewardRankRange[i].x;
                int rankMax = boss.rewardRankRange[i].y;
                int curRank = rankNo;
                // When a range's y is 2, its x is compared with the percent rank; otherwise with
                // the raw rank.
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                // Ranges are scanned in order and the first whose x is at least the rank wins.
                // With x values 1, 10, 100 and rank 5, the second entry is chosen.
                if (curRank > rankMin) {
                    continue;
                }
                // A matching range with no reward at that index gives null here. The colosseum,
                // survival and raid versions break out instead, with the same null result.
                if (i >= boss.rewards.Count) {
                    return null;
                }

                found = true;
                preset = boss.rewards[i];
                break;
            }

            if (found) {
                // Only the randomizer seed and the chosen preset are passed. The preset decides
                // the reward contents.
                return Reward.createRewardInfo(randSeed, -1, -1, -1, null, null, null, preset);
            }
            return null;
        }

        public void addColosseum(int colType, ColosseumInfo info) {
            if (colosseumMap.ContainsKey(colType.ToString())) {
                return;
            }
            colosseumMap.Add(colType.ToString(), info);
        }

        public ColosseumInfo findColosseum(int colType) {
            if (colosseumMap.ContainsKey(colType.ToString())) {
                return colosseumMap[colType.ToString()];
            }
            return null;
        }

        /// <summary>
        /// Same cycle rule as getNextWorldBossType: None starts at the first entry, the last wraps
        /// around, unknown types give None.
        /// </summary>
        public int getNextColosseumType(int colType) {
            if (colType == (int)EnumColosseumType.None) {
                return colosseumCommonInfo.colosseumTypeOrder[0];
            }

            for (int i = 0; i < colosseumCommonInfo.colosseumTypeOrder.Count; ++i) {
                if (colType == colosseumCommonInfo.colosseumTypeOrder[i]) {
                    int nextIndex = i + 1;
                    if (nextIndex >= colosseumCommonInfo.colosseumTypeOrder.Count) {
                        return colosseumCommonInfo.colosseumTypeOrder[0]; // 첫번째로 이동한다.
                    }
                    return colosseumCommonInfo.colosseumTypeOrder[nextIndex];
                }
            }

            return (int)EnumColosseumType.None;
        }

        public Reward.RewardInfo createColosseumRewardInfo(int colType, int randSeed, int rankNo, int totalCount) {
            if (totalCount == 0) {
                totalCount = 1;
            }
            ColosseumInfo col = findColosseum(colType);
            if (col == null) {
                return null;
            }
            if (col.rewards.Count == 0) {
                return null;
            }
            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            bool found = false;
            RewardPresetInfo preset = new RewardPresetInfo();
            for (int i = 0; i < col.rewardRankRange.Count; ++i) {
                int rankMin = col.rewardRankRange[i].x;
                int rankMax = col.rewardRankRange[i].y;
                int curRank = rankNo;
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                if (curRank > rankMin) {
                    continue;
                }
                if (i >= col.rewards.Count) {
                    break;
                }

                found = true;
                preset = col.rewards[i];
                break;
            }

            if (found) {
                return Reward.createRewardInfo(randSeed, -1, -1, -1, null, null, null, preset);
            }
            return null;
        }

        /// <summary>
        /// Cycles through the six attributes in fixed order. Wind goes back to Fire, and an unknown
        /// prevType also gives Fire.
        /// </summary>
        public int getNextSurvivalMagicAttrType(int prevType) {
            List<int> typeList = new List<int>();
            typeList.Add((int)MonsterMagicAttrType.Fire);
            typeList.Add((int)MonsterMagicAttrType.Leaf);
            typeList.Add((int)MonsterMagicAttrType.Ghost);
            typeList.Add((int)MonsterMagicAttrType.Rock);
            typeList.Add((int)MonsterMagicAttrType.Water);
            typeList.Add((int)MonsterMagicAttrType.Wind);

            int prevIdx = -1;
            for (int i = 0; i < typeList.Count; ++i) {
                if (typeList[i] == prevType) {
                    prevIdx = i;
                    break;
                }
            }

            if (prevIdx == -1) {
                prevIdx = 0;
            } else {
                prevIdx++;
            }

            if (prevIdx >= typeList.Count) {
                prevIdx = 0;
            } else if (prevIdx < 0) {
                prevIdx = 0;
            }

            return typeList[prevIdx];
        }

        /// <summary>
        /// Builds the opening survival team for a wave. It makes candidate lists, splits
        /// initialSpawnCount into sub and main counts, rolls a formation, places subs then mains
        /// into its slots, and creates the monsters with fixed default skill levels.
        /// </summary>
        public MonsterTeamInfo createSurvivalTeamInfo(int randSeed, int magicAttr, int waveIdx) {
            MonsterTeamInfo teamInfo = new MonsterTeamInfo();
            teamInfo._id = "Predefined_WildMobTeam";

            if (waveIdx >= survivalInfo.waves.Count) {
                return null;
            }
            SurvivalWaveInfo waveInfo = survivalInfo.waves[waveIdx];

            List<int> mainUnit = new List<int>();
            List<int> subUnit = new List<int>();
            SurvivalUtil.buildSpawnCandidateList(randSeed, waveInfo.mainUnitBattleTypes, magicAttr, waveIdx, ref mainUnit, ref subUnit);

            List<SpawnUnitInfo> spawnUnitList = new List<SpawnUnitInfo>();
            // Rounds half up. With 6 units and a subRoleRatio of 30, 6 × 0.3 + 0.5 = 2.3 gives 2
            // sub units and 4 main units.
            int subUnitCount = (int)((float)survivalInfo.initialSpawnCount * (survivalInfo.subRoleRatio / 100.0f) + 0.5f);
            int mainUnitCount = survivalInfo.initialSpawnCount - subUnitCount;
            int diff = survivalInfo.initialSpawnCount - (mainUnitCount + subUnitCount);
            if (diff > 0) {
                mainUnitCount += diff;
            } else if (diff < 0) {
                mainUnitCount -= diff;
            }

            // Same seed formula as buildSpawnCandidateList but a separate generator. The whole
            // team is reproducible from randSeed and waveIdx, as long as the calls below keep
            // their order.
            MersenneTwister randomizer = new MersenneTwister(randSeed + waveIdx);

            // The roll covers the three real formations because Max is the count of them.
            SurvivalUtil.TacticsType tacticsType = (SurvivalUtil.TacticsType)(randomizer.Next() % (int)SurvivalUtil.TacticsType.Max);
            List<Vec2> tactics = SurvivalUtil.getTactics(tacticsType);

            // Subs are placed first, so they get their preferred back slots before mains claim the
            // front. With no sub candidates this step is skipped and fewer units spawn.
            if (subUnit.Count > 0) {
                for (int i = 0; i < subUnitCount; ++i) {
                    int subMobIdx = randomizer.Next() % subUnit.Count;
                    SpawnUnitInfo newUnit = new SpawnUnitInfo {
                        mobType = subUnit[(int)subMobIdx],
                        mobLevel = randomizer.Next(waveInfo.mobLevel.x, waveInfo.mobLevel.y),
                        mobGrade = randomizer.Next(waveInfo.mobGrade.x, waveInfo.mobGrade.y)
                    };
                    SurvivalUtil.setPosition(tactics, SurvivalUtil.UnitType.Sub, ref newUnit);
                    spawnUnitList.Add(newUnit);
                }
            }

            if (mainUnit.Count > 0) {
                for (int i = 0; i < mainUnitCount; ++i) {
                    int mainMobIdx = randomizer.Next() % mainUnit.Count;
                    SpawnUnitInfo newUnit = new SpawnUnitInfo {
                        mobType = mainUnit[(int)mainMobIdx],
                        mobLevel = randomizer.Next(waveInfo.mobLevel.x, waveInfo.mobLevel.y),
                        mobGrade = randomizer.Next(waveInfo.mobGrade.x, waveInfo.mobGrade.y)
                    };
                    SurvivalUtil.setPosition(tactics, SurvivalUtil.UnitType.Main, ref newUnit);
                    spawnUnitList.Add(newUnit);
                }
            }

            // Monsters are created in spawn-list order: all subs, then all mains.
            for (int i = 0; i < spawnUnitList.Count; ++i) {
                var spawnUnit = spawnUnitList[i];
                createAndAddMobInfo(teamInfo, Uid.gen().ToString(), spawnUnit, 0, fixDefaultSkillLevel: true);
            }
            return teamInfo;
        }

        /// <summary>
        /// Rolls one reinforcement monster for a running survival wave. It is a main unit once the
        /// team's sub count reaches its share, otherwise a sub. It returns null if the needed
        /// candidate list is empty or the wave index is out of range.
        /// </summary>
        public MonsterInfo createSurvivalMonsterInfo(int randSeed, int magicAttr, int waveIdx, int accumTick, MonsterTeam team) {
            if (waveIdx >= survivalInfo.waves.Count) {
                return null;
            }
            SurvivalWaveInfo waveInfo = survivalInfo.waves[waveIdx];

            List<int> mainUnit = new List<int>();
            List<int> subUnit = new List<int>();
            SurvivalUtil.buildSpawnCandidateList(randSeed, waveInfo.mainUnitBattleTypes, magicAttr, waveIdx, ref mainUnit, ref subUnit);

            int subUnitCount = 0;
            List<Monster> monsters = team.getCombatants();
            monsters.ForEach(monster => {
                // Each combatant's roleType is passed to GetUnitType to decide whether it counts
                // as a sub.
                if (SurvivalUtil.GetUnitType(monster.getInfo().roleType) == SurvivalUtil.UnitType.Sub) {
                    subUnitCount++;
                }
            });

            // Same rounding as the opening wave. With 5 combatants at 30%, 1.5 + 0.5 = 2.0 gives a
            // limit of 2.
            int maxSubUnitCount = (int)(team.getCombatants().Count * (survivalInfo.subRoleRatio / 100.0f) + 0.5f);

            // Adding accumTick makes each spawn moment roll differently while staying
            // reproducible.
            MersenneTwister randomizer = new MersenneTwister(randSeed + waveIdx + accumTick);
            int spawnRaceType = -1;
            // Level and grade are drawn before the candidate index. Changing the order would
            // change every result for the same seed.
            int spawnLevel = randomizer.Next(waveInfo.mobLevel.x, waveInfo.mobLevel.y);
            int spawnGrade = randomizer.Next(waveInfo.mobGrade.x, waveInfo.mobGrade.y);

            if (subUnitCount >= maxSubUnitCount) {
                if (mainUnit.Count == 0) {
                    return null;
                }
                int mainMobIdx = randomizer.Next() % mainUnit.Count;
                spawnRaceType = mainUnit[mainMobIdx];
            } else {
                if (subUnit.Count == 0) {
                    return null;
                }
                int subMobIdx = randomizer.Next() % subUnit.Count;
                spawnRaceType = subUnit[subMobIdx];
            }
            MonsterGenerator mobGen = new MonsterGenerator(-1);
            MonsterInfo monster = mobGen.generateMonster(spawnRaceType, spawnGrade, -1, -1, -1);
            monster.teamName = team.getTeamInfo()._id;
            monster.level = spawnLevel;
            monster.setTacticsAggressionStep(2);  // 어그로 놨
            monster.setTacticsAttackPriorityStep(0);  // HP 낮은놈부터 때림
            monster.applyAndCalcAll(null, true, true, true, true, true);
            // The id is assigned after the stat calculation. This monster gets no tactics entry,
            // only the aggression and priority steps set above.
            monster._id = Uid.gen().ToString();

            return monster;
        }

        /// <summary>
        /// Same first-match rank rule as the world boss rewards, using the single survival table.
        /// </summary>
        public Reward.RewardInfo createSurvivalRewardInfo(int randSeed, int rankNo, int totalCount) {
            if (totalCount == 0) {
                totalCount = 1;
            }

            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            bool found = false;
            RewardPresetInfo preset = new RewardPresetInfo();
            for (int i = 0; i < survivalInfo.rewardRankRange.Count; ++i) {
                int rankMin = survivalInfo.rewardRankRange[i].x;
                int rankMax = survivalInfo.rewardRankRange[i].y;
                int curRank = rankNo;
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                if (curRank > rankMin) {
                    continue;
                }
                if (i >= survivalInfo.rewards.Count) {
                    break;
                }

                found = true;
                preset = survivalInfo.rewards[i];
                break;
            }

            if (found) {
                return Reward.createRewardInfo(randSeed, -1, -1, -1, null, null, null, preset);
            }
            return null;
        }

        /// <summary>
        /// Cycles through raidTypeOrder. An unknown prevType starts at the first entry, and the
        /// last entry wraps to the first, so the list must not be empty.
        /// </summary>
        public int getNextRaidType(int prevType) {
            int prevIdx = -1;
            List<int> raidOrder = raidCommonInfo.raidTypeOrder;
            for (int i = 0; i < raidOrder.Count; ++i) {
                if (raidOrder[i] == prevType) {
                    prevIdx = i;
                    break;
                }
            }

            if (prevIdx == -1) {
                prevIdx = 0;
            } else {
                prevIdx++;
            }

            if (prevIdx >= raidOrder.Count) {
                prevIdx = 0;
            } else if (prevIdx < 0) {
                prevIdx = 0;
            }

            return raidOrder[prevIdx];
        }

        /// <summary>
        /// Same first-match rank rule, applied to the raid's member ranges and member rewards.
        /// </summary>
        public Reward.RewardInfo createRaidMemberRewardInfo(int raidType, int randSeed, int rankNo, int totalCount) {
            if (totalCount == 0) {
                totalCount = 1;
            }
            RaidInfo raid = findRaid(raidType);
            if (raid == null) {
                return null;
            }
            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            bool found = false;
            RewardPresetInfo preset = new RewardPresetInfo();
            for (int i = 0; i < raid.memberRewardRankRange.Count; ++i) {
                int rankMin = raid.memberRewardRankRange[i].x;
                int rankMax = raid.memberRewardRankRange[i].y;
                int curRank = rankNo;
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                if (curRank > rankMin) {
                    continue;
                }
                if (i >= raid.memberRewards.Count) {
                    break;
                }

                found = true;
                preset = raid.memberRewards[i];
                break;
            }

            if (found) {
                return Reward.createRewardInfo(randSeed, -1, -1, -1, null, null, null, preset);
            }
            return null;
        }

        /// <summary>
        /// Returns the coin amount for the first matching guild range. It returns 0 for an unknown
        /// raid, no match, or a missing coin entry.
        /// </summary>
        public int getRaidGuildReward(int raidType, int rankNo, int totalCount) {
            if (totalCount == 0) {
                totalCount = 1;
            }
            RaidInfo raid = findRaid(raidType);
            if (raid == null) {
                return 0;
            }
            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            for (int i = 0; i < raid.guildRewardRankRange.Count; ++i) {
                int rankMin = raid.guildRewardRankRange[i].x;
                int rankMax = raid.guildRewardRankRange[i].y;
                int curRank = rankNo;
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                if (curRank > rankMin) {
                    continue;
                }
                if (i >= raid.guildRewardCoins.Count) {
                    break;
                }

                return raid.guildRewardCoins[i];
            }
            return 0;
        }

        /// <summary>
        /// Same as getRaidGuildReward but reads the score tables.
        /// </summary>
        public int getRaidGuildScoreReward(int raidType, int rankNo, int totalCount) {
            if (totalCount == 0) {
                totalCount = 1;
            }
            RaidInfo raid = findRaid(raidType);
            if (raid == null) {
                return 0;
            }
            // 상위
            int rankPercent = (int)(((float)rankNo / (float)totalCount) * 100.0f);

            for (int i = 0; i < raid.guildScoreRewardRankRange.Count; ++i) {
                int rankMin = raid.guildScoreRewardRankRange[i].x;
                int rankMax = raid.guildScoreRewardRankRange[i].y;
                int curRank = rankNo;
                if (rankMax == 2) {
                    curRank = rankPercent;
                }
                if (curRank > rankMin) {
                    continue;
                }
                if (i >= raid.guildScoreRewardScores.Count) {
                    break;
                }

                return raid.guildScoreRewardScores[i];
            }
            return 0;
        }

        /// <summary>
        /// Refuses a duplicate name and returns false instead of throwing.
        /// </summary>
        public bool addPresetTeam(string name, PresetTeamInfo info) {
            if (presetTeamMap.ContainsKey(name)) {
                return false;
            }
            presetTeamMap.Add(name, info);
            return true;
        }

        /// <summary>
        /// An unknown name leaves outTeamInfo untouched. Otherwise the team's id becomes the preset
        /// name and the preset's monsters are added to what the team already holds.
        /// </summary>
        public void createPresetTeamInfo(string name, ref MonsterTeamInfo outTeamInfo) {
            if (!presetTeamMap.ContainsKey(name)) {
                return;
            }

            PresetTeamInfo info = presetTeamMap[name];
            outTeamInfo._id = name;

            for (int i = 0; i < info.spawnUnits.Count; ++i) {
                createAndAddMobInfo(outTeamInfo, Uid.gen().ToString(), info.spawnUnits[i], 0);
            }
        }
    }
}
