using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	/// <summary>
	/// The client's way into the simulation: WorldProxy runs a battle, TeamProxy and MonsterProxy
	/// show its teams and monsters, and the static calls make monsters and teams outside a battle.
	/// </summary>
	public static partial class Sandbox
	{
		public delegate void EventCallback(List<Event> events);

		public static MonsterInfo generateMonster(int seed, int raceType, int roleType = -1)
		{
			return new MonsterGenerator(seed).generateMonster(raceType, -1, roleType);
		}

		/// <summary>
		/// Like generateMonster, at a given level and strengthen level (-1 for the defaults).
		/// </summary>
		public static MonsterInfo generatorMonsterEx(int seed, int raceType, int level, int strengthenLevel, int roleType)
		{
			return new MonsterGenerator(seed).generateMonster(raceType, -1, roleType, level, strengthenLevel);
		}

		/// <summary>
		/// A new player's team of the given type (1 or 2): the team parameter's initial races and
		/// money, the first monster the leader, all in the middle column of the tactics grid.
		/// </summary>
		public static MonsterTeamInfo generateInitialTeam(int type)
		{
			return makeInitialTeam(type, type);
		}

		private static MonsterTeamInfo makeInitialTeam(int type, int seed)
		{
			TeamParameter param = BalanceManager.getTeamParameter();
			MonsterTeamInfo team = new MonsterTeamInfo();
			team.level = 1;
			team.gold = param.initialGold;
			team.crystal = param.initialCrystal;
			List<int> races = param.getInitialMonsterRaces(type);
			if (races == null)
			{
				return team;
			}
			MonsterGenerator generator = new MonsterGenerator(seed);
			foreach (int raceType in races)
			{
				MonsterInfo monster = generator.generateMonster(raceType, -1, -1);
				if (monster == null)
				{
					continue;
				}
				monster._id = Uid.gen().ToString();
				int n = team.monsters.Count;
				team.monsters.Add(monster);
				team.tactics.personal.Add(new MonsterTacticsInfo {
					monsterUid = monster._id,
					posx = 3,
					posy = 3 + ((n % 2 == 0) ? n / 2 : -(n + 1) / 2),
					isLeader = n == 0,
				});
			}
			return team;
		}

		/// <summary>
		/// An offline test team named teamName: the type 1 initial team made from seed.
		/// </summary>
		public static MonsterTeamInfo createTestMonsterTeamInfo(int seed, string teamName)
		{
			MonsterTeamInfo team = makeInitialTeam(1, seed);
			team._id = teamName;
			foreach (MonsterInfo monster in team.monsters)
			{
				monster.teamName = teamName;
			}
			return team;
		}

		/// <summary>
		/// A monster of a collectable race drawn from seed, with a new uid.
		/// </summary>
		public static MonsterInfo testGotchaMonster(int seed)
		{
			List<int> races = new List<int>();
			foreach (MonsterRaceInfo race in BalanceManager.getMonsterParameter().raceInfoMap.Values)
			{
				if (race.collectable)
				{
					races.Add(race.type);
				}
			}
			if (races.Count == 0)
			{
				return null;
			}
			MersenneTwister random = new MersenneTwister(seed);
			MonsterInfo monster = new MonsterGenerator(seed).generateMonster(races[random.Next(0, races.Count)], -1, -1);
			if (monster != null)
			{
				monster._id = Uid.gen().ToString();
			}
			return monster;
		}

		/// <summary>
		/// Plays the first seconds of a battle between copies of the two teams and tells, for each
		/// monster (uid) of the friend team, the uid of the first monster its brain targeted.
		/// </summary>
		public static Dictionary<string, string> getTargetingInfo(int battleType, int seed, int cellSize, int gridWidth, int gridHeight, MonsterTeamInfo friendTeam, MonsterTeamInfo enemyTeam)
		{
			WorldInfo info = new WorldInfo { seed = seed, cellSize = cellSize, gridWidth = gridWidth, gridHeight = gridHeight };
			BattleWorld world = new BattleWorld((BattleType)battleType, info);
			world.addTeam(MonsterTeamFlagType.Red, copyTeam(friendTeam), false);
			world.addTeam(MonsterTeamFlagType.Blue, copyTeam(enemyTeam), false);
			world.start();

			Dictionary<string, string> result = new Dictionary<string, string>();
			int maxTick = Global.timeToTick(5000);
			while (world.update() && world.accumTick < maxTick && result.Count < friendTeam.monsters.Count)
			{
				foreach (Monster monster in world.getMonsters())
				{
					Monster target = monster.getCurSkillTarget();
					if (monster.getTeamFlag() == MonsterTeamFlagType.Red && target != null && target != monster && !result.ContainsKey(monster.getUid()))
					{
						result.Add(monster.getUid(), target.getUid());
					}
				}
				world.takeEvents();
			}
			return result;
		}

		/// <summary>
		/// The battle changes the monsters it is given, so a look-ahead works on clones.
		/// </summary>
		private static MonsterTeamInfo copyTeam(MonsterTeamInfo source)
		{
			MonsterTeamInfo team = new MonsterTeamInfo();
			team._id = source._id;
			team.tactics = (TeamTacticsInfo)source.tactics.Clone();
			foreach (MonsterInfo monster in source.monsters)
			{
				team.monsters.Add((MonsterInfo)monster.Clone());
			}
			return team;
		}
	}
}
