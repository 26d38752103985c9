// Part of the game server stand-in (stubs/GameServer): the training centre. Prices, exps and
// limits are those of Core's monster and skill tables.
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		/// <summary>
		/// The cost monsters of a training: the team's, other than the main one, unlocked.
		/// </summary>
		private static List<MonsterInfo> Costs(Team team, MonsterInfo main, List<string> uids)
		{
			if (uids.Count == 0)
			{
				throw ApiError.BadRequest("no cost monsters");
			}
			List<MonsterInfo> costs = new List<MonsterInfo>();
			foreach (string uid in uids)
			{
				if (uid == main._id)
				{
					throw ApiError.BadRequest("the main monster is not its own cost");
				}
				costs.Add(Monster(team, uid));
			}
			return costs;
		}

		private static JObject TrainingAnswer(Team team, MonsterInfo main, Reward.RewardInfo reward)
		{
			JObject answer = new JObject {
				["newGold"] = team.gold,
				["newGrade"] = main.grade,
				["newLevel"] = main.level,
				["newExp"] = main.exp,
				["newMaxLevel"] = main.maxLevel,
			};
			if (reward != null)
			{
				answer["rewardInfo"] = ToJson(reward);
			}
			return answer;
		}

		private void UseTrainingItem(Team team, Req req)
		{
			int useItemType = req.OptInt("useItemType", 0);
			if (useItemType > 0)
			{
				TakeItems(team, useItemType, 1);
			}
		}

		[Request]
		private JToken StrengthenMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			List<MonsterInfo> costs = Costs(team, main, req.Strings("costMonsterUids"));
			MonsterParameter param = BalanceManager.getMonsterParameter();
			int gold = 0;
			foreach (MonsterInfo cost in costs)
			{
				gold += param.calcStrengthenCostGold(main.grade, main.level, cost.grade, cost.level);
			}
			if (team.gold < gold)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			RemoveMonsters(team, req.Strings("costMonsterUids"));
			UseTrainingItem(team, req);
			team.gold -= gold;
			Reward.RewardInfo reward = new Reward.RewardInfo();
			foreach (MonsterInfo cost in costs)
			{
				Reward.createStrengthenResultInfo(team, main._id, main.grade, main.level, main.maxLevel, main.exp, cost.grade, cost.raceType, cost.level, 0, ref reward);
				Reward.ExpInfo exp = reward.monsterExps[reward.monsterExps.Count - 1];
				main.level = exp.newLevel;
				main.exp = exp.newExp;
			}
			return TrainingAnswer(team, main, reward);
		}

		/// <summary>
		/// Evolution exp adds up per cost monster; at 100 the monster takes the next grade. Every
		/// evolution starts the monster again at level 1 unstrengthened, as the client shows it.
		/// </summary>
		[Request]
		private JToken EvolutionMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			List<MonsterInfo> costs = Costs(team, main, req.Strings("costMonsterUids"));
			MonsterParameter param = BalanceManager.getMonsterParameter();
			if (main.grade + 1 >= param.gradeInfos.Count)
			{
				throw ApiError.Named("MaxGrade");
			}
			int gold = 0;
			int exp = 0;
			foreach (MonsterInfo cost in costs)
			{
				gold += param.getEvolutionCost(main.grade, cost.grade);
				exp += param.getEvolutionExp(main.grade, cost.grade, cost.raceType);
			}
			if (team.gold < gold)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			RemoveMonsters(team, req.Strings("costMonsterUids"));
			UseTrainingItem(team, req);
			team.gold -= gold;
			main.evolutionExp += exp;
			main.level = 1;
			main.exp = 0;
			main.strengthenLevel = 0;
			main.strengthenFailExp = 0;
			if (main.evolutionExp >= 100)
			{
				main.grade++;
				main.evolutionExp = 0;
				main.maxLevel = param.getMaxMonsterLevel(main.grade);
			}
			JObject answer = TrainingAnswer(team, main, null);
			answer["newExp"] = main.evolutionExp;
			return answer;
		}

		/// <summary>
		/// Mixing monsters of the main one's grade, each at the mix level, turns the main monster
		/// into a random race of the next grade.
		/// </summary>
		[Request]
		private JToken MixMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			List<MonsterInfo> costs = Costs(team, main, req.Strings("costMonsterUids"));
			MonsterParameter param = BalanceManager.getMonsterParameter();
			if (main.grade + 1 >= param.gradeInfos.Count)
			{
				throw ApiError.Named("MaxGrade");
			}
			costs.Add(main);
			foreach (MonsterInfo monster in costs)
			{
				if (monster.grade != main.grade || monster.level < param.mixInfo.reqLevel || monster.strengthenLevel < param.mixInfo.reqStrengthenLevel)
				{
					throw ApiError.Named("CannotMix");
				}
			}
			int gold = param.mixInfo.getGoldPrice(main.grade);
			MonsterInfo mixed = new MonsterGenerator(NewSeed()).mixMonster(main.grade + 1);
			if (mixed == null)
			{
				throw ApiError.Named("CannotMix");
			}
			if (team.gold < gold)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			RemoveMonsters(team, req.Strings("costMonsterUids"));
			UseTrainingItem(team, req);
			team.gold -= gold;
			int index = team.monsters.IndexOf(main);
			mixed._id = main._id;
			mixed.isNew = true;
			mixed.teamName = team._id;
			team.monsters[index] = mixed;
			if (!team.monsterCollectionList.Contains(mixed.raceType))
			{
				team.monsterCollectionList.Add(mixed.raceType);
			}
			JObject answer = TrainingAnswer(team, mixed, null);
			answer["monster"] = ToJson(mixed);
			return answer;
		}

		[Request]
		private JToken TranscendMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			List<MonsterInfo> costs = Costs(team, main, req.Strings("costMonsterUids"));
			MonsterParameter param = BalanceManager.getMonsterParameter();
			MonsterTranscendCostInfo info = param.getTranscendCostInfo(main.maxLevel);
			if (info == null || main.grade < param.transcendInfo.reqGrade)
			{
				throw ApiError.Named("CannotTranscend");
			}
			foreach (MonsterInfo cost in costs)
			{
				if (cost.grade < info.costMobGrade)
				{
					throw ApiError.Named("CannotTranscend");
				}
			}
			if (costs.Count > info.costMobCount - main.transcendExp)
			{
				throw ApiError.BadRequest("more cost monsters than the step takes");
			}
			PayGold(team, info.costGold * costs.Count);
			RemoveMonsters(team, req.Strings("costMonsterUids"));
			main.transcendExp += costs.Count;
			if (main.transcendExp >= info.costMobCount)
			{
				main.maxLevel = info.maxLevel;
				main.transcendExp = 0;
			}
			return new JObject { ["newGold"] = team.gold, ["newMaxLevel"] = main.maxLevel, ["newExp"] = main.transcendExp };
		}

		/// <summary>
		/// Raises the remodel level by one for its gold and remodel points; the level sent is the
		/// one the monster has.
		/// </summary>
		[Request]
		private JToken RemodelMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			int remodelLevel = req.Int("remodelLevel");
			MonsterParameter param = BalanceManager.getMonsterParameter();
			if (remodelLevel != main.remodelLevel)
			{
				throw ApiError.BadRequest("the monster is at remodel level " + main.remodelLevel);
			}
			if (main.remodelLevel >= param.getMaxRemodelLevel(main.grade))
			{
				throw ApiError.Named("MaxRemodelLevel");
			}
			int points = param.calcRemodelPoint(main.remodelLevel);
			if (team.curRemodelPoint < points)
			{
				throw ApiError.Named("NotEnoughRemodelPoint");
			}
			PayGold(team, param.calcRemodelGoldPrice(main.remodelLevel));
			if (team.curRemodelPoint >= BalanceManager.getTeamParameter().maxRemodelPoint)
			{
				team.lastUseRemodelPointTime = Now();
			}
			team.curRemodelPoint -= points;
			main.remodelLevel++;
			return new JObject {
				["newGold"] = team.gold,
				["newRemodelPoint"] = team.curRemodelPoint,
				["newLastUseRemodelPointTime"] = team.lastUseRemodelPointTime,
				["newRemodelLevel"] = main.remodelLevel,
			};
		}

		/// <summary>
		/// Learning the next level of a skill: its gold and required items (what the bag lacks is
		/// bought at the material shop's price), then the table's success chance.
		/// </summary>
		[Request]
		private JToken LearnSkill(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			int skillType = req.Int("skillType");
			SkillTable table = BalanceManager.getSkillTable();
			SkillSlotInfo slot = main.getSkill(skillType);
			int curLevel = slot != null ? slot.level : -1;
			int nextLevel = Math.Max(1, curLevel + 1);
			int maxLevel = table.getMaxSkillLevel(main.grade);
			if (table.getInfo(skillType) == null || !table.canLearnSkill(main.raceType, main.roleType, main.grade, skillType, curLevel)
				|| (maxLevel > 0 && nextLevel > maxLevel) || (slot == null && main.getRemainExSkillSlot() <= 0))
			{
				throw ApiError.Named("CannotLearnSkill");
			}
			int gold = table.calcLearnGold(skillType, nextLevel);
			int buyGold = 0, buyCrystal = 0;
			List<Tuple2> needs = new List<Tuple2>();
			SkillReqItemInfo reqItems = table.getReqItemInfo(nextLevel);
			if (reqItems != null)
			{
				foreach (Tuple2 need in reqItems.reqItems)
				{
					int lacking = need.y - team.countItem(need.x);
					if (lacking > 0)
					{
						MatShopSalesItem sale = SaleOf(need.x);
						if (sale == null)
						{
							throw ApiError.Named("NotEnoughItem");
						}
						int units = (lacking + sale.itemNum - 1) / sale.itemNum;
						if (sale.currency == "crystal") { buyCrystal += units * sale.price; } else { buyGold += units * sale.price; }
						needs.Add(new Tuple2(need.x, units * sale.itemNum));
					}
				}
			}
			if (team.gold < gold + buyGold)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			PayCrystal(team, buyCrystal);
			team.gold -= gold + buyGold;
			foreach (Tuple2 bought in needs)
			{
				AddItem(team, bought.x, 1, bought.y, -1);
			}
			JArray removed = new JArray();
			if (reqItems != null)
			{
				foreach (Tuple2 need in reqItems.reqItems)
				{
					foreach (ItemSchema item in TakeItems(team, need.x, need.y))
					{
						removed.Add(ToJson(item));
					}
				}
			}
			// The chance table starts at level 2: a skill new to the monster is always learnt.
			int chance = nextLevel <= 1 ? 100 : table.getLearnSkillSuccessChance(skillType, nextLevel);
			bool success = _random.Next(100) < chance;
			if (success)
			{
				if (slot == null)
				{
					slot = new SkillSlotInfo { skillType = skillType, level = 0 };
				}
				slot.level = nextLevel;
				if (!main.exSkills.Exists(s => s.skillType == skillType))
				{
					main.exSkills.Add(slot);
				}
			}
			return new JObject { ["newGold"] = team.gold, ["newCrystal"] = team.crystal, ["isSuccess"] = success, ["removedItems"] = removed };
		}

		[Request]
		private JToken DeleteSkill(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo main = Monster(team, req.Str("monsterUid"));
			if (!main.deleteExSkill(req.Int("skillType")))
			{
				throw ApiError.BadRequest("the monster has no such learnt skill");
			}
			return new JObject();
		}
	}
}
