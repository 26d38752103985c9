// Part of the game server stand-in (stubs/GameServer): adventure battles. A start takes the
// level's energy and is given the seed of GetBattleRandSeed (or a new one); a won end applies the
// reward that Core's Reward rules compute for the level, the seed and the submitted report.
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		[Request]
		private JToken GetBattleRandSeed(Req req)
		{
			Team team = TeamOf(req);
			req.Int("battleType");
			team.lastSeed = NewSeed();
			return new JObject { ["randSeed"] = team.lastSeed };
		}

		/// <summary>
		/// The seed a battle starts with: the one last handed out, used once.
		/// </summary>
		private int TakeSeed(Team team)
		{
			int seed = team.lastSeed > 0 ? team.lastSeed : NewSeed();
			team.lastSeed = -1;
			return seed;
		}

		private static LevelInfo Level(int stageId, int levelIdx)
		{
			LevelInfo level = BalanceManager.getStageTable().findLevel(stageId, levelIdx);
			if (level == null)
			{
				throw ApiError.BadRequest(string.Format("unknown level: {0}-{1}", stageId, levelIdx));
			}
			return level;
		}

		/// <summary>
		/// As the client's MonsterTeamScheme.canEnterLevel: the stage's prerequisite cleared and
		/// the level before this one too.
		/// </summary>
		private static bool CanEnterLevel(Team team, int stageId, int levelIdx)
		{
			StageInfo stage = BalanceManager.getStageTable().findStage(stageId);
			if (stage == null)
			{
				return false;
			}
			if (stage.unlockRequireStageId != -1 && team.findStage(stage.unlockRequireStageId).lastClearedLevelIdx < stage.unlockRequireLevelIdx)
			{
				return false;
			}
			return levelIdx - 1 <= team.findStage(stageId).lastClearedLevelIdx;
		}

		/// <summary>
		/// A helper taken into a battle: its owner is sent the honor of the stage table's helper
		/// gift (a friend's or an adventurer's) as gift mail.
		/// </summary>
		private void CheckHelper(Team team, string helperTeamName)
		{
			if (string.IsNullOrEmpty(helperTeamName))
			{
				return;
			}
			Team helper = OtherTeam(helperTeamName);
			if (helper == team)
			{
				throw ApiError.BadRequest("a team does not help itself");
			}
			team.helperUsed[helper._id] = Now();
			StageTable stages = BalanceManager.getStageTable();
			bool friend = team.friendList.Exists(f => f.name == helper._id);
			NewMail(helper, MailType.Gift, team._id, string.Empty, string.Empty).honorPoint = friend ? stages.helperGiftGiveFriendHonorPoint : stages.helperGiftGiveAdventurerHonorPoint;
		}

		private static void NeedEnergy(Team team, int amount)
		{
			if (!team.useEnergy(amount, Now()))
			{
				throw ApiError.Named("NotEnoughEnergy");
			}
		}

		private static JObject EnergyAnswer(Team team)
		{
			return new JObject { ["curEnergy"] = team.curEnergy, ["lastUseEnergyTime"] = team.lastUseEnergyTime, ["curTicket"] = team.curTicket };
		}

		[Request]
		private JToken StartAdventureBattle(Req req)
		{
			Team team = TeamOf(req);
			int stageId = req.Int("stageId");
			int levelIdx = req.Int("levelIdx");
			req.OptBool("isEventArea", false);
			LevelInfo level = Level(stageId, levelIdx);
			if (!CanEnterLevel(team, stageId, levelIdx))
			{
				throw ApiError.Named("LockedStage");
			}
			CheckHelper(team, req.OptStr("helperTeamName", null));
			NeedEnergy(team, level.decEnergyAmount);
			team.battle = new BattleRecord { kind = "adventure", seed = TakeSeed(team), stageId = stageId, levelIdx = levelIdx, startTime = Now() };
			team.continuedNum = 0;
			JObject answer = EnergyAnswer(team);
			answer["randSeed"] = team.battle.seed;
			return answer;
		}

		private static BattleRecord Battle(Team team, string kind)
		{
			if (team.battle == null || team.battle.kind != kind)
			{
				throw ApiError.BadRequest("no " + kind + " battle has been started");
			}
			return team.battle;
		}

		/// <summary>
		/// The team's monsters in the submitted report: their score and whether they fell.
		/// </summary>
		private static Reward.ScoreInfo ReadScores(Team team, JToken report, out int dead, out int count)
		{
			Reward.ScoreInfo scores = new Reward.ScoreInfo();
			dead = 0;
			count = 0;
			JArray records = report is JObject ? report["records"] as JArray : null;
			if (records == null)
			{
				return null;
			}
			foreach (JToken record in records)
			{
				string uid = record.Value<string>("monsterUid");
				if (uid == null || team.findMonster(uid) == null)
				{
					continue;
				}
				bool isDead = record.Value<bool?>("dead") ?? false;
				scores.monsters.Add(new Reward.MonsterScoreInfo { monsterUid = uid, isDead = isDead, score = Math.Max(0, record.Value<int?>("score") ?? 0) });
				count++;
				if (isDead)
				{
					dead++;
				}
			}
			return count > 0 ? scores : null;
		}

		private static Reward.BonusInfo Bonus(Team team, long now)
		{
			return new Reward.BonusInfo {
				goldBonus = team.fastGoldExpireTime > now ? team.fastGoldRate : 0,
				monsterExpBonus = team.fastMExpExpireTime > now ? team.fastMExpRate : 0,
				itemDropBonus = team.fastMDropExpireTime > now ? team.fastMDropRate : 0,
				monsterDropBonus = team.fastMDropExpireTime > now ? team.fastMDropRate : 0,
			};
		}

		/// <summary>
		/// Puts a reward into the team: exps and levels, gold, crystal, honor, energy, items and
		/// monsters (made from the seed as the client's Session.applyMonsterRewards makes them).
		/// </summary>
		private void ApplyReward(Team team, Reward.RewardInfo reward, int seed, JArray addedItems, JArray monsterRewards, JArray addedMonsters = null)
		{
			foreach (Reward.ExpInfo exp in reward.monsterExps)
			{
				MonsterInfo monster = team.findMonster(exp.monsterUid);
				if (monster != null)
				{
					monster.level = exp.newLevel;
					monster.exp = exp.newExp;
				}
			}
			if (reward.teamExp != null && reward.teamExp.newLevel > 0)
			{
				team.level = reward.teamExp.newLevel;
				team.exp = reward.teamExp.newExp;
				if (reward.teamExp.isLevelUp && team.curEnergy < team.maxEnergy())
				{
					team.curEnergy = team.maxEnergy();
				}
				List<int> unlocks = Reward.GetUnlocks(team.unlock, team.level, -1, -1);
				if (unlocks != null)
				{
					team.unlock.AddRange(unlocks);
					reward.updatedUnlocks.AddRange(unlocks);
				}
				AchievementHelper.CombineWithNewAchievement(team, team.level);
			}
			team.gold += reward.gold;
			team.crystal += reward.crystal;
			team.addHonorPoint(reward.honorPoint);
			team.curEnergy += reward.energy;
			foreach (ItemSchema item in reward.items)
			{
				ItemSchema added = AddItem(team, item.itemType, item.itemLevel, item.numItems, item.randSeed);
				if (added != null && addedItems != null)
				{
					addedItems.Add(ToJson(added));
				}
			}
			foreach (int raceType in reward.monsters)
			{
				MonsterInfo monster = Sandbox.generateMonster(seed, raceType);
				if (monster == null)
				{
					continue;
				}
				monster._id = NewUid();
				monster.isNew = true;
				team.addMonster(monster);
				if (monsterRewards != null)
				{
					monsterRewards.Add(new JObject { ["uid"] = monster._id, ["raceType"] = raceType });
				}
				if (addedMonsters != null)
				{
					addedMonsters.Add(ToJson(monster));
				}
			}
		}

		/// <summary>
		/// The reward of a cleared level, put into the team, and the stage record brought up to it.
		/// </summary>
		private JObject ClearLevel(Team team, BattleType battleType, int seed, int stageId, int levelIdx, int rank, Reward.ScoreInfo scores)
		{
			long now = Now();
			LevelInfo level = Level(stageId, levelIdx);
			Reward.RewardInfo reward = Reward.createRewardInfo(seed, stageId, levelIdx, rank, team, scores, Bonus(team, now), level.reward);
			Reward.RewardInfo finish = Reward.createFinishRewardInfo(battleType, stageId, team);
			reward.updatedAchievements.AddRange(finish.updatedAchievements);
			reward.updatedDailyQuests.AddRange(finish.updatedDailyQuests);
			reward.star = rank;

			JArray addedItems = new JArray();
			JArray monsterRewards = new JArray();
			ApplyReward(team, reward, seed, addedItems, monsterRewards);

			List<int> unlocks = Reward.GetUnlocks(team.unlock, team.level, stageId, levelIdx);
			if (unlocks != null)
			{
				team.unlock.AddRange(unlocks);
				reward.updatedUnlocks.AddRange(unlocks);
			}
			StageRecord stage = team.findStage(stageId);
			stage.lastClearedLevelIdx = Math.Max(stage.lastClearedLevelIdx, levelIdx);
			LevelRecord record = stage.levels.Find(l => l.levelIdx == levelIdx);
			if (record == null)
			{
				record = new LevelRecord { levelIdx = levelIdx };
				stage.levels.Add(record);
			}
			record.rank = Math.Max(record.rank, rank);

			return new JObject {
				["rewardInfo"] = ToJson(reward),
				["rank"] = rank,
				["curTick"] = now,
				["addedItems"] = addedItems,
				["monsterRewards"] = monsterRewards,
				["unlocks"] = new JArray(reward.updatedUnlocks.ToArray()),
				["newGold"] = team.gold,
				["newCrystal"] = team.crystal,
			};
		}

		/// <summary>
		/// A won level: 3 stars with no monster of the team fallen, 2 with up to half, else 1.
		/// </summary>
		[Request]
		private JToken EndAdventureBattle(Req req)
		{
			Team team = TeamOf(req);
			BattleRecord battle = Battle(team, "adventure");
			int stageId = req.Int("stageId");
			int levelIdx = req.Int("levelIdx");
			int winTeamFlag = req.Int("winTeamFlag");
			if (stageId != battle.stageId || levelIdx != battle.levelIdx)
			{
				throw ApiError.BadRequest("the battle was started for another level");
			}
			team.battle = null;
			if (winTeamFlag != 0)
			{
				return new JObject { ["rank"] = 0, ["curTick"] = Now() };
			}
			int dead, count;
			Reward.ScoreInfo scores = ReadScores(team, req.Opt("report"), out dead, out count);
			int rank = dead == 0 ? 3 : (dead * 2 <= count ? 2 : 1);
			return ClearLevel(team, BattleType.Adventure, battle.seed, stageId, levelIdx, rank, scores);
		}

		[Request]
		private JToken ContinueBattle(Req req)
		{
			Team team = TeamOf(req);
			BattleRecord battle = Battle(team, "adventure");
			if (req.Int("stageId") != battle.stageId || req.Int("levelIdx") != battle.levelIdx)
			{
				throw ApiError.BadRequest("the battle was started for another level");
			}
			if (team.continuedNum >= BalanceManager.getBattleParameter().maxContinueNum)
			{
				throw ApiError.Named("ContinueLimit");
			}
			PayCrystal(team, BalanceManager.getStageTable().contineReqCrystal);
			team.continuedNum++;
			return new JObject { ["curCrystal"] = team.crystal, ["newCrystal"] = team.crystal };
		}

		[Request]
		private JToken LeaveAdventureBattle(Req req)
		{
			Team team = TeamOf(req);
			team.battle = null;
			return new JObject();
		}

		/// <summary>
		/// Clears a stage cleared before at once: its last level's energy and a clear card (or
		/// the continue price in crystal), and that level's reward with 3 stars.
		/// </summary>
		[Request]
		private JToken UseClearCard(Req req)
		{
			Team team = TeamOf(req);
			int stageId = req.Int("stageId");
			bool useCrystal = req.OptBool("useCrystal", false);
			req.OptBool("isEventArea", false);
			StageInfo stage = BalanceManager.getStageTable().findStage(stageId);
			if (stage == null || stage.levels.Count == 0)
			{
				throw ApiError.BadRequest("unknown stage: " + stageId);
			}
			int levelIdx = stage.getLastLevelIdx();
			if (team.findStage(stageId).lastClearedLevelIdx < levelIdx)
			{
				throw ApiError.Named("NotClearedStage");
			}
			if (!useCrystal && team.clearCard <= 0)
			{
				throw ApiError.Named("NotEnoughClearCard");
			}
			LevelInfo level = Level(stageId, levelIdx);
			if (useCrystal)
			{
				PayCrystal(team, BalanceManager.getStageTable().contineReqCrystal);
			}
			NeedEnergy(team, level.decEnergyAmount);
			if (!useCrystal)
			{
				team.clearCard--;
			}
			int seed = NewSeed();
			JObject answer = ClearLevel(team, BattleType.UseClearCard, seed, stageId, levelIdx, 3, null);
			answer["randSeed"] = seed;
			answer["curEnergy"] = team.curEnergy;
			answer["lastUseEnergyTime"] = team.lastUseEnergyTime;
			answer["newClearCard"] = team.clearCard;
			return answer;
		}

		private static int BattlePower(Team team)
		{
			try
			{
				// Abilities are worked out from the monsters as they now stand.
				team.applyAndCalcAll();
				return team.getBattlePower(team.getMainTactics() ?? team.tactics);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Other teams that may help: friends first, then the most recently seen; a team helps
		/// once per helperUseDelay.
		/// </summary>
		private JArray Helpers(Team team, int max)
		{
			long now = Now();
			long delay = BalanceManager.getTeamParameter().helperUseDelay;
			List<Team> others = new List<Team>();
			foreach (Team other in _teams.Values)
			{
				long used;
				if (other != team && other.monsters.Count > 0 && !(team.helperUsed.TryGetValue(other._id, out used) && now - used < delay))
				{
					others.Add(other);
				}
			}
			others.Sort((a, b) => {
				int friend = (team.friendList.Exists(f => f.name == b._id) ? 1 : 0) - (team.friendList.Exists(f => f.name == a._id) ? 1 : 0);
				return friend != 0 ? friend : b.lastLoginTime.CompareTo(a.lastLoginTime);
			});
			JArray helpers = new JArray();
			foreach (Team other in others)
			{
				if (helpers.Count >= max)
				{
					break;
				}
				MonsterInfo shown = other.getLeader() ?? other.findMonster(other.avatar.monsterUid) ?? other.monsters[0];
				helpers.Add(new JObject {
					["teamName"] = other._id,
					["level"] = other.level,
					["battlePower"] = BattlePower(other),
					["guildName"] = other.joinGuildName ?? string.Empty,
					["lastLoginTime"] = other.lastLoginTime,
					["isFriend"] = team.friendList.Exists(f => f.name == other._id),
					["monster"] = ToJson(shown),
					["isNew"] = false,
				});
			}
			return helpers;
		}

		[Request]
		private JToken GetHelperList(Req req)
		{
			Team team = TeamOf(req);
			req.OptInt("helperType", 0);
			return new JObject { ["helpers"] = Helpers(team, 10) };
		}
	}
}
