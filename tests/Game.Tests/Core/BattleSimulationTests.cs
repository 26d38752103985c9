using System.Collections.Generic;
using System.Text;
using Core;
using Xunit;
using static Core.Sandbox;

namespace Game.Tests
{
	/// <summary>
	/// The battle simulation (BattleWorld, Monster, Skill and the brains) run through the client's
	/// WorldProxy on the shipped balance data.
	/// </summary>
	public class BattleSimulationTests
	{
		// Races of the balance data: warrior, defender, archer, wizard, healer, assassin.
		private static readonly int[] Races = { 1001, 1002, 1101, 1102, 1201, 1202 };
		/// <summary>
		/// Race codes taken from Races, for the small teams below.
		/// </summary>
		private const int Warrior = 1001;
		private const int Healer = 1201;

		public BattleSimulationTests()
		{
			BalanceDataFiles.ensureLoaded();
		}

		/// <summary>
		/// A team whose i-th monster stands at (xs[i], ys[i]) of the tactics grid (x counts from
		/// the back line toward the enemy) and attacks the nearest enemy.
		/// </summary>
		private static MonsterTeamInfo makeTeam(string name, int[] races, int[] xs, int[] ys)
		{
			// The generator seed is fixed at 1, so equal arguments always give equal teams. Uids
			// are the team name plus the index ("red0", "blue1"), which the tests look monsters up
			// by. The first monster leads.
			MonsterTeamInfo team = new MonsterTeamInfo();
			team._id = name;
			MonsterGenerator generator = new MonsterGenerator(1);
			for (int i = 0; i < races.Length; i++) {
				MonsterInfo monster = generator.generateMonster(races[i], -1, -1, 5, -1);
				monster._id = name + i;
				monster.teamName = name;
				team.monsters.Add(monster);
				team.tactics.personal.Add(new MonsterTacticsInfo {
					monsterUid = monster._id, posx = xs[i], posy = ys[i], attackPriorityStep = 0, isLeader = i == 0,
				});
			}
			return team;
		}

		private static MonsterTeamInfo makeFullTeam(string name)
		{
			// One position per entry of Races, so both arrays must keep its length.
			return makeTeam(name, Races, new[] { 5, 5, 3, 3, 1, 4 }, new[] { 2, 4, 1, 5, 3, 3 });
		}

		private static WorldProxy startBattle(int seed, MonsterTeamInfo red, MonsterTeamInfo blue, List<Event> events)
		{
			WorldProxy world = new WorldProxy((int)BattleType.Colosseum, seed);
			// The callback gathers every tick's events into one list in the order they come.
			world.setEventCallback(list => events.AddRange(list));
			world.addTeam(MonsterTeamFlagType.Red, red, false);
			world.addTeam(MonsterTeamFlagType.Blue, blue, false);
			world.start();
			return world;
		}

		private static Monster monster(WorldProxy world, string uid)
		{
			return world.findMonster(uid).getMonster();
		}

		private static string describe(List<Event> events)
		{
			// Event ids come from a process-wide counter, so they are left out.
			StringBuilder log = new StringBuilder();
			foreach (Event e in events) {
				// One line per event: tick, type, invoker>target and position, then the frame's
				// flag, damage, heal and hp. Equal strings mean equal battles.
				log.Append(e.tick).Append(' ').Append(e.type).Append(' ').Append(e.invoker).Append('>').Append(e.target)
					.Append(' ').Append(e.pos.x).Append(',').Append(e.pos.y);
				if (e.frame != null) {
					log.Append(" f").Append(e.frame.flag).Append(' ').Append(e.frame.damage).Append(' ').Append(e.frame.healAmount).Append(' ').Append(e.frame.hp);
				}
				log.Append('\n');
			}
			return log.ToString();
		}

		[Fact]
		public void TwoTeamsFightToAResultWithTheWinnersRecords()
		{
			List<Event> events = new List<Event>();
			WorldProxy world = startBattle(7, makeFullTeam("red"), makeFullTeam("blue"), events);
			// update returns false once the battle is over, so the loop runs it to its end.
			while (world.update()) {
			}

			int winner = world.getWinTeamFlag();
			Assert.True(world.isFinished());
			// There is no draw: the winner is always one of the two team flags.
			Assert.True(winner == 0 || winner == 1);
			// The battle ends before the tick limit, so it is decided by elimination and not by
			// running out of time.
			Assert.True(world.accumTick < world.limitTick);
			Assert.Equal(BattleEventType.GameOver, events[events.Count - 1].type);
			Assert.Equal(winner, events[events.Count - 1].winTeamFlag);

			TeamProxy winners = world.getTeams().Find(t => t.teamFlag == winner);
			TeamProxy losers = world.getTeams().Find(t => t.teamFlag != winner);
			int kills = 0;
			Monster mvp = null;
			int bestScore = 0;
			for (int i = 0; i < losers.getMonsterNo(); i++) {
				Assert.True(losers.getMonster(i).isDead());
			}
			for (int i = 0; i < winners.getMonsterNo(); i++) {
				Monster mob = winners.getMonster(i).getMonster();
				kills += mob.getRecord().kill;
				Assert.InRange(mob.getRecord().score, 0, 10);
				bestScore = System.Math.Max(bestScore, mob.getRecord().score);
				if (mob.getRecord().isMvp) {
					// No more than one winner may be marked MVP.
					Assert.Null(mvp);
					mvp = mob;
				}
			}
			// Every loser fell to a winner, and the best scorer of the winners is the MVP.
			Assert.Equal(losers.getMonsterNo(), kills);
			Assert.NotNull(mvp);
			Assert.Equal(bestScore, mvp.getRecord().score);
			Assert.True(winners.getMonster(0).didCombat());

			ColosseumBattleReport report = world.getColosseumBattleReport(false);
			Assert.Equal(winner, report.resultInfo.winTeamFlag);
			Assert.Equal(world.accumTick, report.resultInfo.accumTick);
			Assert.Equal(winner, report.historyInfo.matchRecord.winTeamFlag);
			Assert.Equal(mvp.getUid(), report.historyInfo.matchRecord.mvp.uid);
			Assert.Equal(losers.getMonsterNo(), report.historyInfo.matchRecord.getKillCount(winners.teamName));
			Assert.True(report.historyInfo.matchRecord.getTotalDamage(winners.teamName) > 0);
			Assert.True(report.historyInfo.personalRecords.Count > 0);
		}

		[Fact]
		public void TheSameSeedGivesTheSameBattle()
		{
			List<Event> first = new List<Event>();
			// Each run gets new but identical teams (generator seed 1), so only the battle seed
			// differs.
			WorldProxy a = startBattle(21, makeFullTeam("red"), makeFullTeam("blue"), first);
			while (a.update()) {
			}
			List<Event> second = new List<Event>();
			WorldProxy b = startBattle(21, makeFullTeam("red"), makeFullTeam("blue"), second);
			while (b.update()) {
			}
			List<Event> other = new List<Event>();
			WorldProxy c = startBattle(22, makeFullTeam("red"), makeFullTeam("blue"), other);
			while (c.update()) {
			}

			Assert.Equal(a.getWinTeamFlag(), b.getWinTeamFlag());
			Assert.Equal(a.accumTick, b.accumTick);
			Assert.Equal(describe(first), describe(second));
			// Evasion, critical hits and skill rolls all come from the seed.
			Assert.NotEqual(describe(first), describe(other));
		}

		[Fact]
		public void AMonsterTargetsTheNearestEnemy()
		{
			List<Event> events = new List<Event>();
			// Both front monsters stand at x 6, y 3, while blue0 waits at the back line at y 6. So
			// red0 and blue1 are each other's nearest enemy.
			WorldProxy world = startBattle(3,
				makeTeam("red", new[] { Warrior }, new[] { 6 }, new[] { 3 }),
				makeTeam("blue", new[] { Warrior, Warrior }, new[] { 0, 6 }, new[] { 6, 3 }), events);
			world.update();

			Monster red = monster(world, "red0");
			Assert.Same(monster(world, "blue1"), red.getCurSkillTarget());
			Assert.Same(red, monster(world, "blue1").getCurSkillTarget());

			// The prediction is made on separately built, identical teams. It only returns the red
			// side's target.
			Dictionary<string, string> predicted = Sandbox.getTargetingInfo((int)BattleType.Colosseum, 3, 40, 16, 7,
				makeTeam("red", new[] { Warrior }, new[] { 6 }, new[] { 3 }),
				makeTeam("blue", new[] { Warrior, Warrior }, new[] { 0, 6 }, new[] { 6, 3 }));
			Assert.Equal("blue1", predicted["red0"]);
			Assert.Single(predicted);
		}

		[Fact]
		public void AHealerHealsTheMostWoundedAlly()
		{
			List<Event> events = new List<Event>();
			WorldProxy world = startBattle(5,
				makeTeam("red", new[] { Warrior, Warrior, Healer }, new[] { 0, 0, 0 }, new[] { 1, 5, 3 }),
				makeTeam("blue", new[] { Warrior }, new[] { 0 }, new[] { 0 }), events);
			Monster lightly = monster(world, "red0");
			Monster badly = monster(world, "red1");
			Monster healer = monster(world, "red2");
			// red0 loses 30% of its HP and red1 loses 60%, so red1 is the most wounded.
			lightly.decreaseHp(null, false, 0, lightly.getMaxHp() * 3 / 10, 0, true);
			badly.decreaseHp(null, false, 0, badly.getMaxHp() * 6 / 10, 0, true);
			int badlyHp = badly.getCurHp();
			int lightlyHp = lightly.getCurHp();

			Event heal = null;
			// Ticks on for up to 90 updates and stops at the first heal event.
			for (int i = 0; i < 90 && heal == null; i++) {
				world.update();
				heal = events.Find(e => e.frame != null && e.frame.isHeal);
			}

			Assert.NotNull(heal);
			Assert.Equal("red2", heal.invoker);
			Assert.Equal("red1", heal.target);
			Assert.True(heal.frame.healAmount > 0);
			Assert.Equal(badlyHp + heal.frame.healAmount, badly.getCurHp());
			// red0's HP is unchanged, so the one heal went only to red1.
			Assert.Equal(lightlyHp, lightly.getCurHp());
			Assert.Equal(1, healer.getRecord().healCount);
			Assert.Equal(heal.frame.healAmount, healer.getRecord().healAmount);
		}

		[Fact]
		public void ABuffLastsItsTimeAndThenExpires()
		{
			// A one-second move speed buff of 20 points on its target.
			SkillInfo info = new SkillInfo();
			info.header.skillMarkType = MonsterSkillMarkType.Buff;
			info.header.applyToFriend = true;
			info.buffOp.Add(new SkillBuffOpInfo {
				abilityType = (int)MonsterAbilityType.MoveSpdRate, amountType = AmountType.POINT, fixAmount = 20,
				keepTime = 1000, keepType = (int)BuffKeepType.DurationTime,
			});
			// The skill table outlives a single test, so the test skill is added only when it is
			// not there yet.
			if (BalanceManager.getSkillTable().getInfo(990001) == null) {
				BalanceManager.getSkillTable().addInfo(990001, info);
			}
			List<Event> events = new List<Event>();
			WorldProxy world = startBattle(9,
				makeTeam("red", new[] { Healer, Warrior }, new[] { 0, 0 }, new[] { 0, 1 }),
				makeTeam("blue", new[] { Warrior }, new[] { 0 }, new[] { 6 }), events);
			Monster caster = monster(world, "red0");
			Monster target = monster(world, "red1");
			int before = target.getInfo().getAbility(MonsterAbilityType.MoveSpdRate);

			Skill skill = new Skill();
			skill.init(990001, 1);
			Assert.True(skill.canApplyBuffDebuff(caster, target));
			// The skill is run directly, between world ticks, and not by the brains.
			skill.execute(Frame.EventIdGenerator.generate(), null, caster, new List<Monster> { target }, false);

			Assert.Equal(before + 20, target.getInfo().getAbility(MonsterAbilityType.MoveSpdRate));
			Assert.Equal(1, caster.getRecord().buffCount);
			int lasts = 0;
			// Counts the ticks until the buff is gone. The cap of 100 ends the loop if it never
			// expires.
			while (target.getInfo().getAbility(MonsterAbilityType.MoveSpdRate) != before && lasts < 100) {
				world.update();
				lasts++;
			}
			Assert.Equal(Global.timeToTick(1000), lasts);
			// Events made between ticks reach the client with the next tick's.
			Assert.Contains(events, e => e.frame != null && e.frame.isBuff && e.target == "red1" && e.tick == 0);
			// The expiry is told with the monster's (now empty) list of timed effects.
			Event update = events.FindLast(e => e.frame != null && e.frame.updateBuffDebuff && e.target == "red1");
			Assert.Equal(world.accumTick, update.tick);
			Assert.Empty(update.frame.buffDebuffs);
		}

		[Fact]
		public void ADeadMonsterLeavesTheBattleAndItsKillerGetsTheKill()
		{
			List<Event> events = new List<Event>();
			WorldProxy world = startBattle(11,
				makeTeam("red", new[] { Warrior, Warrior }, new[] { 0, 0 }, new[] { 0, 6 }),
				makeTeam("blue", new[] { Warrior }, new[] { 0 }, new[] { 3 }), events);
			Monster first = monster(world, "red0");
			Monster second = monster(world, "red1");
			Monster victim = monster(world, "blue0");

			// 10 damage is not lethal and returns false. The second hit deals the remaining HP, so
			// it kills and returns true. The first attacker, which had hurt the victim, gets the
			// assist.
			Assert.False(victim.decreaseHp(first, false, DamageType.Blade, 10, 10, false));
			Assert.True(victim.decreaseHp(second, false, DamageType.Blade, victim.getCurHp(), victim.getCurHp(), false));

			Assert.True(victim.isDead());
			Assert.Equal(0, victim.getCurHp());
			Assert.Equal(1, second.getRecord().kill);
			Assert.Equal(1, first.getRecord().assist);
			List<Monster> enemies = new List<Monster>();
			// The dead monster is no longer an enemy to anyone and no longer blocks its position.
			world.getWorld().getAllEnemyList(first, ref enemies);
			Assert.Empty(enemies);
			Assert.False(world.getWorld().isCollide(victim.getPos(), first.getId()));

			// The next tick tells the death and ends the battle: no one is left on the Blue side.
			Assert.False(world.update());
			Event die = events.Find(e => e.type == BattleEventType.Die);
			Assert.Equal("blue0", die.target);
			Assert.Equal("red1", die.invoker);
			Assert.Equal(MonsterTeamFlagType.Red, world.getWinTeamFlag());
			Assert.Equal(1, world.getWorld().getMatchRecord().getDeathCount("blue"));
			Assert.Equal(BattleEventType.GameOver, events[events.Count - 1].type);
		}
	}
}
