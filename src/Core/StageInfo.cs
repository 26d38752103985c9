/*
 * Plain data holders for battle content loaded as balance data: stages with levels and waves,
 * raids, world bosses, colosseum, survival and preset teams. Most collections are readonly fields
 * created empty in the constructors, so loaders fill them in place and never replace them.
 * StageTable reads these objects to build monster teams and to pick rank rewards. A reward list
 * lines up by index with its rank-range list. StageInfo adds two small queries over its last
 * level.
 */
using System.Collections.Generic;

namespace Core {
	/// <summary>
	/// Describes one monster to spawn. StageTable.createAndAddMobInfo turns it into a MonsterInfo
	/// and a tactics entry.
	/// </summary>
	public class SpawnUnitInfo {
		public bool			isBoss;	
		public int			mobType;	//MonsterType
		public int			mobGrade;	//MonsterGrade
		public int			mobLevel;
		/// <summary>
		/// Each pair is (skill type, skill level). createAndAddMobInfo adds them to the monster as
		/// extra skill slots.
		/// </summary>
		public List<Tuple2>	skills;

		/// <summary>
		/// The position fields are copied into the monster's tactics. For survival waves they are
		/// filled from the free slots of a formation.
		/// </summary>
		public int			tacticsPosX;
		public int			tacticsPosY;
		public int			tacticsAggressionStep;	//TacticsAggressionStep
		public int			tacticsAttackPriorityStep;	//TacticsAttackPriorityStep

		public SpawnUnitInfo() {
			this.skills		= new List<Tuple2>();
		}
	}

	public class WaveInfo {
		/// <summary>
		/// Lists the units of one wave. StageTable builds one monster team per wave from it.
		/// </summary>
		public readonly List<SpawnUnitInfo>	spawnUnits; 

		public WaveInfo() {
			this.spawnUnits = new List<SpawnUnitInfo>();
		}
	}

	public class LevelInfo {
		/// <summary>
		/// levelIdx is stored data. StageTable.findLevel looks levels up by list position, so the
		/// two should agree.
		/// </summary>
		public int					levelIdx; 
		public readonly List<WaveInfo> waves; 
		public readonly RewardPresetInfo reward; 
		public int					decEnergyAmount;
		public int					coOpMode;
		public int					maxMemberChangeNum;

		public LevelInfo() {
			this.waves				= new List<WaveInfo>();
			this.reward				= new RewardPresetInfo();
			// Defaults to 3 unless the loader sets another value.
			this.maxMemberChangeNum = 3;
		}
	}

	public class RaidMInionInfo {
		public readonly List<SpawnUnitInfo>	spawnUnits; 

		public RaidMInionInfo() {
			this.spawnUnits = new List<SpawnUnitInfo>();
		}
	}

	/// <summary>
	/// Raid settings. The boss comes from bossInfo, and the reward tables pair each rank range with
	/// the entry at the same index.
	/// </summary>
	public class RaidInfo {
		public int			type;
		public readonly List<MonsterShield> shields; 
		public readonly SpawnUnitInfo
							bossInfo;
		public int			minionSpawnTermTime;
		public bool			minionRandomSpawn;
		public readonly List<RaidMInionInfo>
							minionInfos; 
		public int			maxNumHelperTeams;
		public int			maxMemberChangeNum;
		public int			maxNumTimeOut;
		public int			timeoutCoolTime;
		public int			helperSpawnKeepTIme;
		public int			helperSpawnCoolTime;
		public int			decEnergyAmount;
		public int			battleLimitTime;
		public int			battleLimitCount;
		public int			bossRepulseDamage;
		/// <summary>
		/// StageTable compares a rank with x and switches to percent ranking when y is 2. The entry
		/// of the same index in memberRewards is the reward.
		/// </summary>
		public readonly List<Tuple2> 
							memberRewardRankRange; 
		public readonly List<RewardPresetInfo> 
							memberRewards; 
		
		public readonly List<Tuple2> 
							guildRewardRankRange; 
		/// <summary>
		/// Coin amounts matched by index to guildRewardRankRange.
		/// </summary>
		public readonly List<int> guildRewardCoins; 
		public readonly List<Tuple2> 
							guildScoreRewardRankRange; 
		/// <summary>
		/// Score amounts matched by index to guildScoreRewardRankRange.
		/// </summary>
		public readonly List<int> guildScoreRewardScores; 

		public RaidInfo() {
			this.bossInfo					= new SpawnUnitInfo();
			this.shields					= new List<MonsterShield>();
			this.minionInfos				= new List<RaidMInionInfo>();
			this.memberRewardRankRange		= new List<Tuple2>();
			this.memberRewards				= new List<RewardPresetInfo>();

			this.guildRewardRankRange		= new List<Tuple2>();
			this.guildRewardCoins			= new List<int>();
			this.guildScoreRewardRankRange	= new List<Tuple2>();
			this.guildScoreRewardScores		= new List<int>();
		}
	}

	public class RaidCommonnInfo {
		public int			waitingKeepTime;
		public int			openKeepTime;
		public int			completingKeepTime;
		public int			resetBattleCountDelay;

		// 전술 유닛 카운트
		public int			maxNumMonstersInTactics;
		public int			minNumMonstersInTactics;

		/// <summary>
		/// Cycle order that StageTable.getNextRaidType walks, wrapping to the first entry after the
		/// last.
		/// </summary>
		public readonly List<int> raidTypeOrder; 

		public RaidCommonnInfo() {
			this.raidTypeOrder	= new List<int>();
		}
	}

	public class WorldBossInfo {
		public int bossType;
		public int battleLimitCount;
		public int decEnergyAmount;
		/// <summary>
		/// Every unit here is spawned into the world boss team.
		/// </summary>
		public readonly List<SpawnUnitInfo> spawnUnits;
		public readonly List<Tuple2> rewardRankRange; 
		public readonly List<RewardPresetInfo> rewards; 

		public WorldBossInfo() {
			this.spawnUnits			= new List<SpawnUnitInfo>();
			this.rewardRankRange	= new List<Tuple2>();
			this.rewards			= new List<RewardPresetInfo>();
		}
	}

	public class WorldBossCommonInfo {
		public int waitingKeepTime;
		public int emergingKeepTime;
		public int completingKeepTime;

		/// <summary>
		/// Cycle order used by StageTable.getNextWorldBossType.
		/// </summary>
		public readonly List<int> bossTypeOrder; 

		public WorldBossCommonInfo() {
			this.bossTypeOrder		= new List<int>();
		}
	}

	public class ColosseumInfo {
		public int colosseumType;
		public readonly List<Tuple2> rewardRankRange; 
		public readonly List<RewardPresetInfo> rewards; 

		public ColosseumInfo() {
			this.rewardRankRange	= new List<Tuple2>();
			this.rewards			= new List<RewardPresetInfo>();
		}
	}

	public class ColosseumCommonInfo {
		public int			waitingKeepTime;
		public int			openKeepTime;
		public int			completingKeepTime;

		/// <summary>
		/// Cycle order used by StageTable.getNextColosseumType.
		/// </summary>
		public readonly List<int> colosseumTypeOrder; 
		public int			decTicketAmount;
		public int			updateOpponentDelay;
		public int			winPoint;
		public int			lossPoint;
		public int			resetTime;
		public int			colosseumOpponentRefreshPrice;

		public ColosseumCommonInfo() {
			this.colosseumTypeOrder		= new List<int>();
		}
	}

	public class SurvivalWaveInfo {
		/// <summary>
		/// mobLevel and mobGrade are (x, y) bounds passed to the randomizer's Next(x, y) when
		/// survival units are rolled.
		/// </summary>
		public Tuple2		mobLevel; 
		public Tuple2		mobGrade; 

		/// <summary>
		/// Battle types eligible for main-unit slots in this wave. The sub battle type is rolled
		/// separately.
		/// </summary>
		public readonly List<int> mainUnitBattleTypes; 

		public SurvivalWaveInfo() {
			this.mobLevel				= new Tuple2();
			this.mobGrade				= new Tuple2();
			this.mainUnitBattleTypes	= new List<int>();
		}
	}

	public class SurvivalInfo {
		public int			waitingKeepTime;
		public int			openKeepTime;
		public int			completingKeepTime;
		public int			decTicketAmount;
		public readonly List<Tuple2> rewardRankRange; 
		public readonly List<RewardPresetInfo> rewards; 
		public int			maxRound;
		public int			maxWave;
		public int			battleLimitTime;
		public int			spawnDelayTime;
		public int			fastSpawnDelayTime;
		public int			initialSpawnCount;
		public int			maxSpawnCount;
		/// <summary>
		/// Percentage of spawned units that should be sub units, e.g. 30 means 30%.
		/// </summary>
		public int			subRoleRatio;
		public int			killBonusScoreInterval;
		public int			killBonusScore;
		public int			waveClearBonus;
		public int			maxNumMonstersInTactics;
		public int			minNumMonstersInTactics;
		public int			maxMemberChangeNum;
		public readonly List<SurvivalWaveInfo> waves;

		public SurvivalInfo() {
			this.rewardRankRange	= new List<Tuple2>();
			this.rewards			= new List<RewardPresetInfo>();
			this.waves				= new List<SurvivalWaveInfo>();
		}
	}

	public class StageInfo {
		public int					mapType;
		public int					stageId;
		public int					bossRespawnDelay;
		public readonly List<LevelInfo> levels;
		public int					unlockRequireStageId;
		public int					unlockRequireLevelIdx;

		public StageInfo() {
			this.levels					= new List<LevelInfo>();
			// -1 is the default for both unlock requirements.
			this.unlockRequireStageId	= -1;
			this.unlockRequireLevelIdx	= -1;
		}

		/// <summary>
		/// Only the last level is scanned. Waves and units are checked in order, the first unit
		/// marked as boss gives the result, and -1 is returned when none is marked or there are no
		/// levels.
		/// </summary>
		public int getBossType() {
			if (this.levels.Count == 0) {
				return -1;
			}

			var lastLevel			= this.levels[this.levels.Count - 1];

			foreach (var wave in lastLevel.waves) {
				foreach (var spawnInfo in wave.spawnUnits) {
					if (spawnInfo.isBoss) {
						return spawnInfo.mobType;
					}
				}
			}

			return -1;
		}

		public int getLastLevelIdx() {
			if (this.levels.Count == 0) {
				return -1;
			}

			var lastLevel				= this.levels[this.levels.Count - 1];

			// Returns the last level's stored levelIdx field, not its position in the list.
			return lastLevel.levelIdx;
		}
	}

	public class PresetTeamInfo {
		public readonly List<SpawnUnitInfo>	spawnUnits;

		public PresetTeamInfo() {
			this.spawnUnits				= new List<SpawnUnitInfo>();
		}
	}
}
