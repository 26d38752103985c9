using System.Collections.Generic;
using Core;
using com.mansion.util;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shared rules that the game's jobs rest on, run on the shipped balance data.
	/// </summary>
	public class CoreRulesTests
	{
		public CoreRulesTests()
		{
			BalanceDataFiles.ensureLoaded();
		}

		private static MonsterInfo makeMonster(MonsterTeamInfo team, int raceType, string uid, int posx)
		{
			MonsterInfo monster = new MonsterGenerator(1).generateMonster(raceType, -1, -1);
			monster._id = uid;
			monster.teamName = team._id;
			team.monsters.Add(monster);
			team.tactics.personal.Add(new MonsterTacticsInfo { monsterUid = uid, posx = posx, posy = 3 });
			return monster;
		}

		[Fact]
		public void MonsterGeneratorMakesAMonsterOfTheRace()
		{
			MonsterInfo monster = new MonsterGenerator(3).generateMonster(1001, -1, -1);

			Assert.Equal(1001, monster.raceType);
			Assert.Equal(1, monster.grade);
			Assert.Equal((int)MonsterRoleType.Warrior, monster.roleType);
			Assert.Equal(1, monster.level);
			Assert.Equal(20, monster.maxLevel);
			// Grade 1 base 50: stamina step 4 is 125% of it plus one remodel step of 2, so 63 + 2.
			Assert.Equal(65, monster.getAbility(MonsterAbilityType.BaseAbilityStart));
			// Melee step 5 is 150%: 75 + 2, and the race bonus adds 3.
			Assert.Equal(80, monster.getAbility(MonsterAbilityType.BattleAbilityStart));
			Assert.Equal(100 + 65 * 10, monster.getMaxHp());
			Assert.Equal(3, monster.getEquipSkills().Count);
			Assert.Null(new MonsterGenerator(3).generateMonster(12345, -1, -1));

			// A set of both races in the team adds its buff to a member's abilities.
			MonsterTeamInfo team = new MonsterTeamInfo { _id = "team" };
			MonsterInfo member = makeMonster(team, 1001, "m1", 1);
			makeMonster(team, 1002, "m2", 2);
			int defense = member.getAbility(MonsterAbilityType.Defense);
			MonsterSetBuffInfo set = new MonsterSetBuffInfo { reqCount = 2 };
			set.raceTypes.AddRange(new[] { 1001, 1002 });
			set.buffOp.Add(new MonsterSetBuffOp { abilityType = (int)MonsterAbilityType.Defense, amountType = (int)Core.ValueType.Point, amountBase = 7 });
			List<MonsterSetBuffInfo> sets = BalanceManager.getMonsterParameter().monsterSetBuffInfos;
			sets.Add(set);
			try {
				member.applyAndCalcAll(team);
			} finally {
				sets.Remove(set);
			}
			Assert.Equal(defense + 7, member.getAbility(MonsterAbilityType.Defense));
		}

		[Fact]
		public void GotchaDrawsAMonsterOfTheRouletteGrade()
		{
			MonsterRouletteInfo roulette = BalanceManager.getMonsterParameter().crystal3StarRouletteInfo;
			for (int seed = 0; seed < 20; seed++) {
				MonsterInfo monster = new MonsterGenerator(seed).gotchaMonster(roulette, 0);
				Assert.Equal(2, monster.grade);
				Assert.False(monster.isOffering());
				Assert.Equal(2, BalanceManager.getMonsterParameter().findRaceInfo(monster.raceType).grade);
			}
		}

		[Fact]
		public void AdventureRewardGivesExperienceAndLevelUps()
		{
			MonsterTeamInfo team = new MonsterTeamInfo { _id = "team", level = 1, exp = 30 };
			MonsterInfo first = makeMonster(team, 1001, "m1", 1);
			MonsterInfo second = makeMonster(team, 1101, "m2", 3);
			first.exp = 50;
			team.dailyQuest.Add(new AchievementSchema { achievementId = 2001000, result = 0 });

			Reward.ScoreInfo score = new Reward.ScoreInfo();
			score.monsters.Add(new Reward.MonsterScoreInfo { monsterUid = "m1", score = 10 });
			score.monsters.Add(new Reward.MonsterScoreInfo { monsterUid = "m2", score = 7, isDead = true });

			Reward.RewardInfo reward = BattleHelper.getAdventureBattleReward(7, 1, 0, 3, team, score, null);

			// Stage 1 level 0 gives 60 monster exp. Score 10 weighs 150%: 90 exp, 50 + 90 = 140
			// passes level 1's 100, leaving 40 at level 2.
			Reward.ExpInfo firstExp = reward.monsterExps.Find(e => e.monsterUid == "m1");
			Assert.Equal(90, firstExp.gainExp);
			Assert.True(firstExp.isLevelUp);
			Assert.Equal(2, firstExp.newLevel);
			Assert.Equal(40, firstExp.newExp);
			Assert.Equal(2, first.level);
			// Score 7 weighs 120% (72), halved for a dead monster.
			Reward.ExpInfo secondExp = reward.monsterExps.Find(e => e.monsterUid == "m2");
			Assert.Equal(36, secondExp.gainExp);
			Assert.False(secondExp.isLevelUp);
			Assert.Equal(1, second.level);
			// Team: 30 + 40 passes level 1's 50, leaving 20.
			Assert.True(reward.teamExp.isLevelUp);
			Assert.Equal(2, reward.teamExp.newLevel);
			Assert.Equal(20, reward.teamExp.newExp);
			Assert.Equal(100, reward.gold);

			// The win, the level clear and the three slimes beaten count for the achievements.
			Assert.Equal(AchievementResultType.WaitForComplete, team.achievement.Find(a => a.achievementId == 40000).result);
			Assert.Equal(AchievementResultType.WaitForComplete, team.achievement.Find(a => a.achievementId == 40001).result);
			Assert.Equal(3, team.achievement.Find(a => a.achievementId == 40003).result);
			Assert.Equal(1, team.achievement.Find(a => a.achievementId == 40006).result);
			Assert.Equal(0, team.achievement.Find(a => a.achievementId == 40002).result);
			Assert.Contains(reward.updatedAchievements, a => a.achievementId == 40000);
			Assert.Equal(1, reward.updatedDailyQuests.Find(a => a.achievementId == 2001000).result);
		}

		[Fact]
		public void RewardDropsFollowTheSeed()
		{
			RewardPresetInfo preset = BalanceManager.getStageTable().findLevel(2, 0).reward;
			for (int seed = 0; seed < 30; seed++) {
				Reward.RewardInfo a = Reward.createRewardInfo(seed, -1, -1, -1, null, null, null, preset);
				Reward.RewardInfo b = Reward.createRewardInfo(seed, -1, -1, -1, null, null, null, preset);
				Assert.Equal(Serialize.serializeToJson(a), Serialize.serializeToJson(b));
			}

			// A blueprint group turns into one of its blueprints.
			List<ItemRewardInfo> group = new List<ItemRewardInfo> { new ItemRewardInfo((int)ItemType.Group_Start, new Tuple2(1, 1), 100) };
			ItemSchema item = Reward.gotchaItem(group, 0, new MersenneTwister(5));
			Assert.True(ItemTypeUtil.isBlueprint(item.itemType));
			Assert.Equal(2, BalanceManager.getItemTable().findItem(item.itemType).grade);
			Assert.Equal(-1, item.randSeed);
		}

		[Fact]
		public void StrengtheningFeedsExperienceAndCountsTheUpgrade()
		{
			MonsterTeamInfo team = new MonsterTeamInfo { _id = "team", level = 2 };
			makeMonster(team, 1001, "m1", 1);
			Reward.RewardInfo reward = new Reward.RewardInfo();

			Reward.createStrengthenResultInfo(team, "m1", 1, 1, 20, 0, 0, (int)WildMobType.Strengthen_Kobolt_G1, 1, 0, ref reward);

			// A grade 0 strengthen mob at level 1 gives 100 + 1 * 1 * 10.
			Reward.ExpInfo exp = reward.monsterExps[0];
			Assert.Equal(110, exp.gainExp);
			Assert.Equal(2, exp.newLevel);
			Assert.Equal(10, exp.newExp);
			Assert.Equal(1, team.achievement.Find(a => a.achievementId == 40200).result);
		}

		[Fact]
		public void StageWavesBecomeEnemyTeams()
		{
			MonsterTeamInfo mobs = new MonsterTeamInfo { _id = "Predefined_WildMobTeam" };
			Assert.True(BalanceManager.getStageTable().createStageMobTeamInfo(1, 1, 1, ref mobs));

			Assert.Equal(2, mobs.monsters.Count);
			Assert.Equal(2, mobs.tactics.personal.Count);
			MonsterInfo boss = mobs.monsters.Find(m => m.isBoss());
			Assert.Equal((int)WildMobType.QueenSlime, boss.raceType);
			Assert.Equal(4, boss.level);
			Assert.Equal(mobs.tactics.personal[0].monsterUid, mobs.monsters[0]._id);
			Assert.True(boss.getMaxHp() > 0);

			int combatants;
			Assert.True(BalanceManager.getStageTable().getBattlePower(1, 1, out combatants) > 0);
			Assert.Equal(2, combatants);
			Assert.Equal((int)WildMobType.QueenSlime, BalanceManager.getStageTable().findStage(1).getBossType());
		}

		[Fact]
		public void ClearingStagesAndLevelsUnlocksFeatures()
		{
			List<int> byStage = Reward.GetUnlocks(null, 1, 1, 0);
			Assert.Equal(new List<int> { (int)UnlockType.StrengthenMonster, (int)UnlockType.SellItem, (int)UnlockType.SellMonster }, byStage);

			List<int> byLevel = Reward.GetUnlocks(new List<int> { (int)UnlockType.Dungeon }, 5, 0, 0);
			Assert.Equal(new List<int> { (int)UnlockType.Colosseum, (int)UnlockType.Survival, (int)UnlockType.HonorPoint }, byLevel);

			UnlockTable unlocks = BalanceManager.getUnlockTable();
			Assert.True(unlocks.IsLocked(UnlockType.Colosseum, 1, 1, 4));
			Assert.False(unlocks.IsLocked(UnlockType.Colosseum, 1, 1, 5));
			// Stage 2's first level unlocks remodelling; a player on stage 1 past its level 0 has not.
			Assert.True(unlocks.IsLocked(UnlockType.RemodelMonster, 1, 1, 0));
		}

		[Fact]
		public void SkillsAreLearnedByGradeForGold()
		{
			SkillTable skills = BalanceManager.getSkillTable();
			int buff = (int)MonsterSkillType.Buff_PhyDam;

			Assert.True(skills.canLearnSkill(1001, (int)MonsterRoleType.Warrior, 1, buff, -1));
			Assert.False(skills.canLearnSkill(1001, (int)MonsterRoleType.Warrior, 0, buff, -1));
			Assert.False(skills.canLearnSkill(1001, (int)MonsterRoleType.Warrior, 1, buff, 5));
			Assert.Equal(100 + 2 * 50, skills.calcLearnGold(buff, 3));
			Assert.Equal(100, skills.getLearnSkillSuccessChance(buff, 2));
			Assert.Equal(15001, skills.getReqItemInfo(2).reqItems[0].x);
		}

		[Fact]
		public void EquipmentIsCraftedLevelByLevelAndSalvaged()
		{
			ItemTable items = BalanceManager.getItemTable();

			Assert.True(items.canCraftFromEquipment(-1, 1001, 1, -1, -1));
			Assert.True(items.canCraftFromEquipment(1, 1001, 2, 1001, 1));
			Assert.False(items.canCraftFromEquipment(1, 1001, 2, 1002, 1));
			Assert.Equal((int)ItemKindType.Weapon, items.canEquipItem(1001, 1, 1001, (int)MonsterRoleType.Warrior));

			// Level 2 adds one step to the sword's melee bonus.
			Assert.Equal(7, items.createItemInfo(-1, 1001, 2).buffOp[0].amountBase);

			CraftInfo salvage = items.salvageCraftedItem(1001, 2);
			Assert.Equal((100 + 200) / 2, salvage.costGold);
			Assert.Equal(new Tuple2(10001, 5).toSerializeKey(), salvage.costItems[0].toSerializeKey());
		}

		[Fact]
		public void DailyQuestsArePickedFromTheDailyOnes()
		{
			List<int> picked = new List<int> { 1 };
			DailyQuestHelper.SelectRandomDailyQuests(ref picked);

			Assert.Equal(3, picked.Count);
			Assert.Equal(3, new HashSet<int>(picked).Count);
			Assert.All(picked, id => Assert.True(BalanceManager.getAchievementTable().find(id).isDailyQuest));
		}
	}
}
