using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Battle balance: HP and battle power from abilities, damage reduction, and the numbers the
	/// battle brain decides with. Delays are in milliseconds, rates in percent and distances in
	/// world units. Lists indexed by battle type or tactics step give 0 past their end.
	/// </summary>
	public class BattleParameter : BalanceData
	{
		// hp
		public int hpBase;
		public int hpPerStamina;

		// battle power
		public int battlePowerWeightHp;
		public readonly List<int> battlePowerWeightPerAbility = new List<int>();	// by MonsterAbilityType

		// damage
		public int damDecBaseRate;		// a damage decrease is applied in steps of at most this rate

		// retreat
		public readonly List<int> aggressionFallbackHpRatioPerStep = new List<int>();	// HP ratio under which a monster retreats, by aggression step
		public int fallbackCheckDelay;
		public int fallbackAfterMovePenaltyDelay;

		// skills and targets
		public int checkAndCancelLaunchedSkillDelay;
		public readonly List<int> buffPriorityPerBattleType = new List<int>();
		public readonly List<int> debuffPriorityPerBattleType = new List<int>();
		public readonly List<int> attackPriorityPerBattleType = new List<int>();
		public readonly List<int> attackPriorityDistPerStep = new List<int>();	// distance one attack priority point is worth, by attack priority step

		// states
		public int fearRunawayMaxDist;
		public int poisoningDamageRate;		// of the poisoned monster's max HP, per poison tick
		public int poisoningDamageDelay;

		// new type (the awakening a monster may have at low HP)
		public int newTypeConditionHpRate;
		public int newTypeMaxTryCount;
		public int newTypeCheckDelay;
		public int newTypeSuccessChance;
		public int newTypeSuccessChanceIncPerGrade;
		public int newTypeAbilityIncRate;
		public int newTypeAbilityIncRatePerGrade;

		// adventure
		public int maxContinueNum;

		private static int at(List<int> list, int idx)
		{
			if (idx < 0 || idx >= list.Count) {
				return 0;
			}
			return list[idx];
		}

		public int calcHpForStamina(int stamina)
		{
			return hpBase + stamina * hpPerStamina;
		}

		public int calcMaxHp(MonsterInfo info)
		{
			return calcHpForStamina(info.getAbility(MonsterAbilityType.BaseAbilityStart));
		}

		/// <summary>
		/// Max HP and every final ability, each weighted in percent.
		/// </summary>
		public int calcMonsterBattlePower(MonsterInfo info)
		{
			int power = Global.MultRatio(info.getMaxHp(), battlePowerWeightHp);
			for (int abilityType = 0; abilityType < (int)MonsterAbilityType.Max; abilityType++) {
				power += Global.MultRatio(info.getAbility((MonsterAbilityType)abilityType), at(battlePowerWeightPerAbility, abilityType));
			}
			return power;
		}

		/// <summary>
		/// The summed battle power of the team's monsters in the formation (the team's own when
		/// none is given).
		/// </summary>
		public int calcTeamBattlePower(MonsterTeamInfo teamInfo, TeamTacticsInfo tactics)
		{
			if (tactics == null) {
				tactics = teamInfo.tactics;
			}

			int power = 0;
			foreach (MonsterTacticsInfo personal in tactics.personal) {
				MonsterInfo monster = teamInfo.findMonster(personal.monsterUid);
				if (monster != null) {
					power += calcMonsterBattlePower(monster);
				}
			}
			return power;
		}

		/// <summary>
		/// Magic attack, or the better of melee and range attack.
		/// </summary>
		public int calcMonsterAttackPower(MonsterInfo info, bool magical)
		{
			if (magical) {
				return info.getAbility(MonsterAbilityType.MagicAtk);
			}

			return Math.Max(info.getAbility(MonsterAbilityType.BattleAbilityStart), info.getAbility(MonsterAbilityType.RangeAtk));
		}

		public MonsterHexagonAbilities calcHexagonAbilities(MonsterInfo info)
		{
			return new MonsterHexagonAbilities {
				stamina = info.getAbility(MonsterAbilityType.BaseAbilityStart),
				defense = info.getAbility(MonsterAbilityType.Defense),
				agility = info.getAbility(MonsterAbilityType.Agility),
				perception = info.getAbility(MonsterAbilityType.Perception),
				power = info.getPower(),
				intelligence = info.getAbility(MonsterAbilityType.Intelligence)
			};
		}

		public int calcBuffPriortyPoint(int battleType)
		{
			return at(buffPriorityPerBattleType, battleType);
		}

		public int calcDebuffPriortyPoint(int battleType)
		{
			return at(debuffPriorityPerBattleType, battleType);
		}

		/// <summary>
		/// Whether a target at dist of battleType is better than the best so far (prevDist away, of
		/// prevBattleType, -1 before any). Each attack priority point of a battle type takes the
		/// step's distance off the target's distance, so a high step goes for the important enemy
		/// and a low one for the nearest.
		/// </summary>
		public bool shouldChangeTargetByAttackPriority(int battleType, float dist, int prevBattleType, int prevDist, int attackPriorityStep)
		{
			int distPerPoint = at(attackPriorityDistPerStep, attackPriorityStep);
			float score = dist - at(attackPriorityPerBattleType, battleType) * distPerPoint;
			float prevScore = prevDist - at(attackPriorityPerBattleType, prevBattleType) * distPerPoint;
			return score < prevScore;
		}

		public int calcPoisoningDamage(MonsterInfo info)
		{
			return Math.Max(1, Global.MultRatio(info.getMaxHp(), poisoningDamageRate));
		}

		/// <summary>
		/// The chance in percent that a monster awakens, higher for higher grades.
		/// </summary>
		public int calcNewTypeSuccesChance(MonsterInfo info)
		{
			int chance = newTypeSuccessChance + info.grade * newTypeSuccessChanceIncPerGrade;
			return Math.Max(0, Math.Min(100, chance));
		}

		/// <summary>
		/// How much an awakening raises each base ability, in percent.
		/// </summary>
		public int calcNewTypeAbilityIncRate(MonsterInfo info)
		{
			return newTypeAbilityIncRate + info.grade * newTypeAbilityIncRatePerGrade;
		}
	}
}
