/*
 * Builds monsters from one seeded MersenneTwister shared by every call, so results depend on the
 * seed and on the order of calls. gotchaMonster makes a weighted pick of a roulette unit.
 * getRandRaceType makes a weighted pick of a race from the balance tables when no race is fixed.
 * generateMonster turns race, grade and role into a MonsterInfo. Mix, gift and reborn differ only
 * in which filters and chance column they pass to getRandRaceType.
 */
using System;
using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	public class MonsterGenerator
	{
		MersenneTwister _random;

		public MonsterGenerator(int seed)
		{
			_random = new MersenneTwister(seed);
		}

		public bool gotchaMonster(MonsterRouletteInfo rouletteInfo, int chanceBonus, ref int outRaceType, ref int outGrade, ref int outRoleType, ref int outBattleType)
		{
			if (rouletteInfo.units.Count == 0)
				return false;

			List<MonsterRouletteInfo.UnitInfo> units = rouletteInfo.units;
			// This sorts the caller's rouletteInfo.units list in place, ascending by chance, and
			// later indexes refer to this sorted order.
			units.Sort((a, b) => {
				return a.chance < b.chance ? -1 : 1;
			});

			int totalChance = 0;
			units.ForEach(unit => { totalChance += unit.chance; });

			int sumChance = 0;
			List<int> chances = new List<int>();
			foreach (MonsterRouletteInfo.UnitInfo unit in units) {
				int monsterDropChance = unit.chance;
				// The bonus is a percentage that applies only above 100, and only to units that
				// fix a race or grade. For example, chance 10 with bonus 150 becomes 15.
				if ((unit.raceType != -1 || unit.grade != -1) && chanceBonus > 100) {
					monsterDropChance = (monsterDropChance * chanceBonus) / 100;
				}
				
				// 보너스 적용했는데 합이 넘어가면 원래 확율을 적용한다.
				if (sumChance + monsterDropChance > totalChance) {
					monsterDropChance = unit.chance;
				}
				
				sumChance += monsterDropChance;
				chances.Add(monsterDropChance);
			}

			int index = 0;
			// A single unit is taken without drawing from the random source.
			if (chances.Count > 1) {
				index = RandomSelector.select(_random, chances);
			}

			// A unit with both race and grade at -1 yields nothing, and the ref outputs are left
			// untouched.
			if (units[index].raceType == -1 && units[index].grade == -1)
				return false;

			outRaceType = units[index].raceType;
			outGrade = units[index].grade;
			outRoleType = units[index].roleType;
			outBattleType = units[index].battleType;

			if (outRaceType == -1)
			{
				// With no race fixed, a race of the unit's grade is drawn, filtered by the unit's
				// role, battle type and race groups.
				outRaceType = getRandRaceType(units[index].grade, false, outRoleType, outBattleType, units[index].raceGroupTypes);
			}

			return true;
		}

		public MonsterInfo gotchaMonster(MonsterRouletteInfo rouletteInfo, int chanceBonus)
		{
			int raceType = -1, grade = -1, roleType = -1, battleType = -1;
			if (gotchaMonster(rouletteInfo, chanceBonus, ref raceType, ref grade, ref roleType, ref battleType) == false)
				return null;

			// Returns null when the roulette yields nothing or when generateMonster rejects the
			// values.
			return generateMonster(raceType, grade, roleType);
		}

		public MonsterInfo mixMonster(int grade)
		{
			// Mixing weights races by raceChanceForMix and applies no role or battle filter.
			int raceType = getRandRaceType(grade, true);
			return generateMonster(raceType, grade, -1);
		}

		public MonsterInfo giftMonster(int raceType, int grade, int roleType, int battleType)
		{
			if (raceType == -1)
			{
				raceType = getRandRaceType(grade, false, roleType, battleType);
			}
			return generateMonster(raceType, grade, roleType);
		}

		public MonsterInfo rebornMonster(int raceType, int grade)
		{
			// The current race is excluded, so rebirth gives a different race of the same grade
			// whenever one qualifies.
			int newRaceType = getRandRaceType(grade, false, -1, -1, null, raceType);
			return generateMonster(newRaceType, grade, -1);
		}

		/// <summary>
		/// Returns null if the race is unknown, if the grade (defaulted from the race) is outside 0
		/// to 8, or if the role is still -1 after defaulting. Level defaults to 1 and
		/// strengthenLevel to 0. Each monster consumes one number from _random for randSeed.
		/// </summary>
		public MonsterInfo generateMonster(int raceType, int grade, int roleType, int level = -1, int strengthenLevel = -1)
		{
			MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
			if (raceInfo == null)
				return null;

			if (grade == -1)
			{
				grade = raceInfo.grade;
			}

			if (grade < 0 || grade >= 9)
				return null;

			if (roleType == -1)
			{
				roleType = raceInfo.roleType;
			}

			if (roleType == -1)
				return null;

			MonsterInfo monster = new MonsterInfo {
				grade = grade,
				raceType = raceType,
				roleType = roleType,
				maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(grade),
				level = (level != -1 ? level : 1),
				strengthenLevel = (strengthenLevel != -1 ? strengthenLevel : 0),
				randSeed = _random.Next()
			};

			monster.applyAndCalcAll(null, true, true, true, true, true);

			return monster;
		}

		private int getRandRaceType(int grade, bool forMix, int fixRoleType = -1, int fixBattleType = -1, List<int> fixRaceGroupTypes = null, int excludeRaceType = -1)
		{
			List<Tuple2> dropList = new List<Tuple2>();

			foreach (KeyValuePair<string, MonsterRaceInfo> entry in BalanceManager.getMonsterParameter().raceInfoMap)
			{
				// Offering races are never drawn.
				if (entry.Value.isOffering)
					continue;

				if (excludeRaceType != -1 &&
					excludeRaceType == entry.Key.ToInt())
				{
					continue;
				}

				bool matched = true;

				// A race must belong to every listed group, not just one of them.
				if (fixRaceGroupTypes != null)
				{
					for(int i = 0; i < fixRaceGroupTypes.Count; i++)
					{
						if (MonsterRaceTypeUtil.checkIsInGroup(entry.Key.ToInt(), fixRaceGroupTypes[i]) == false)
						{
							matched = false;
							break;
						}
					}
				}

				if (matched == false)
					continue;

				if (fixBattleType != -1 && fixBattleType != entry.Value.battleType) 
					continue;

				if (fixRoleType != -1 && fixRoleType != entry.Value.roleType)
					continue;

				// Only races whose table grade equals the requested grade are candidates.
				if (entry.Value.grade == grade)
				{
					string raceKey = entry.Key;

					int chance = 0;
					if (forMix) {
						chance = entry.Value.raceChanceForMix;
					}
					else {
						chance = entry.Value.raceChanceForGotcha;
					}

					// Races with zero or negative chance are left out of the draw.
					if (chance <= 0)
						continue;

					dropList.Add(new Tuple2(raceKey.ToInt(), chance));
				}
			}

			List<int> chances = new List<int>();
			for (int i = 0; i < dropList.Count; i++)
			{
				chances.Add(dropList[i].y);
			}

			int selected = RandomSelector.select(_random, chances);

			return dropList[selected].x;
		}
	}
}
