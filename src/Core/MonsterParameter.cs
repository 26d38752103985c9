/*
 * Stores monster balance tables and derives game values from them. The tables cover races, grades,
 * ability growth steps, roulettes, exp and level caps, and strengthen, evolution, transcend,
 * remodel and set-buff data. Setter methods fill the tables first. Race and ability tables are
 * keyed by strings from Serialize.toSerializeKey, and the others are lists indexed by step, grade
 * or score. The calc and get methods then read those tables, and the remodel and max-exp methods
 * pass straight through to remodelInfo and expTableInfo. Several lookups return 0 or null on a
 * missing key or index, but others index lists directly, so those lists must be filled before use.
 */
using System.Collections.Generic;

namespace Core
{
	public class MonsterParameter : BalanceData
	{
		/// <summary>
		/// Keyed by the serialized race type. addRaceInfo fills it and findRaceInfo reads it.
		/// </summary>
		public readonly Dictionary<string, MonsterRaceInfo> raceInfoMap = new Dictionary<string, MonsterRaceInfo>();
		/// <summary>
		/// Indexed by grade number. getGradeInfo reads it with no bounds check.
		/// </summary>
		public readonly List<MonsterGradeInfo> gradeInfos = new List<MonsterGradeInfo>();
		
		//////////////////////////////////////////////////////////////////////////
		
		public int growingAbilityIncVal = 0; // 1단계당 증가되는 수치
		/// <summary>
		/// Indexed by step. calcAbilityGrowingIncVal never reads index 0, because a step of 0
		/// returns before the lookup.
		/// </summary>
		public readonly List<int> growingAbilityWeightPerStep = new List<int>(); // 1단계 증가되는 수치에 대한 가중치
		/// <summary>
		/// A two-level map from serialized race key to serialized ability key to step number.
		/// </summary>
		public readonly Dictionary<string, Dictionary<string, int>> abilityStepsPerMob = new Dictionary<string, Dictionary<string, int>>();
		/// <summary>
		/// Indexed by step, and each entry holds a min/max pair.
		/// </summary>
		public readonly List<Tuple2> generateAbilityValRangePerStep = new List<Tuple2>();
		
		//////////////////////////////////////////////////////////////////////////
				
		public readonly MonsterRouletteInfo freeRouletteInfo = new MonsterRouletteInfo();
		public readonly MonsterRouletteInfo honorPointRangeRouletteInfo = new MonsterRouletteInfo();
		public readonly MonsterRouletteInfo crystalRangeRouletteInfo = new MonsterRouletteInfo();
		public readonly MonsterRouletteInfo crystal3StarRouletteInfo = new MonsterRouletteInfo();
		public readonly MonsterRouletteInfo crystal4StarRouletteInfo = new MonsterRouletteInfo();
		public readonly MonsterRouletteInfo crystal5StarRouletteInfo = new MonsterRouletteInfo();

		//////////////////////////////////////////////////////////////////////////
		
		public readonly List<int> gainExpWeightPerScore = new List<int>();
		public readonly List<int> maxLevelTable = new List<int>();
		public readonly ExpTableInfo expTableInfo = new ExpTableInfo();
		/// <summary>
		/// Unlike the sibling info objects this field is not readonly, so the whole transcend data
		/// can be replaced. getTranscendCostInfo and getMaxTranscendLevel read its costTable at
		/// call time.
		/// </summary>
		public MonsterTranscendInfo transcendInfo = new MonsterTranscendInfo();
		public readonly MonsterStrengthenInfo strengthenInfo = new MonsterStrengthenInfo();
		public readonly MonsterEvolutionInfo evolutionInfo = new MonsterEvolutionInfo();
		public readonly MonsterMixInfo mixInfo = new MonsterMixInfo();
		public readonly MonsterRebornInfo rebornInfo = new MonsterRebornInfo();
		public float deadMemgerGainExpRatio = 0.0f;
		public float reserveMemgerGainExpRatio = 0.0f;
		public readonly MonsterRemodelInfo remodelInfo = new MonsterRemodelInfo();
		
		public readonly List<MonsterSetBuffInfo> monsterSetBuffInfos = new List<MonsterSetBuffInfo>();
		
		public MonsterParameter()
		{
		}
		
		public void setGrowingAbilityWeightPerStep(int step, int val) { growingAbilityWeightPerStep.Set(step, val); }
		
		/// <summary>
		/// Creates the inner map the first time a race is seen. A step is stored only when the pair
		/// has none yet, so a repeated call for the same race and ability keeps the first value.
		/// </summary>
		public void setAbilityStep(int raceType, MonsterAbilityType abilityType, int step)
		{
			if (abilityStepsPerMob.ContainsKey(Serialize.toSerializeKey(raceType)) == false)
				abilityStepsPerMob.Add(Serialize.toSerializeKey(raceType), new Dictionary<string, int>());
			
			Dictionary<string, int> steps = abilityStepsPerMob[Serialize.toSerializeKey(raceType)];
			if (steps.ContainsKey(Serialize.toSerializeKey(abilityType)) == false)
				steps.Add(Serialize.toSerializeKey(abilityType), step);
		}
		
		/// <summary>
		/// A missing race or ability gives 0, which calcAbilityGrowingIncVal treats as no growth.
		/// </summary>
		public int getAbilityStep(int raceType, int abilityType)
		{
			if (abilityStepsPerMob.ContainsKey(Serialize.toSerializeKey(raceType)) == false)
				return 0;
			
			Dictionary<string, int> steps = abilityStepsPerMob[Serialize.toSerializeKey(raceType)];
			if (steps.ContainsKey(Serialize.toSerializeKey(abilityType)) == false)
				return 0;
			
			return steps[Serialize.toSerializeKey(abilityType)];
		}
		
		public void setGenerateAbilityValRangePerStep(int step, int min, int max) { generateAbilityValRangePerStep.Set(step, new Tuple2(min, max)); }
		public Tuple2 getGenerateAbilityValRangePerStep(int step) { return generateAbilityValRangePerStep[step]; }

		/// <summary>
		/// A duplicate race type is ignored and the first info stays. Otherwise the caller's info
		/// object has its type overwritten with raceType before it is stored.
		/// </summary>
		public void addRaceInfo(int raceType, MonsterRaceInfo info)
		{
			if (raceInfoMap.ContainsKey(Serialize.toSerializeKey(raceType)) == true)
				return;
			
			info.type = raceType;
			raceInfoMap.Add(Serialize.toSerializeKey(raceType), info);
		}
		
		public void setGradeInfo(int gradeType, MonsterGradeInfo info) { gradeInfos.Set(gradeType, info); }
		public MonsterRaceInfo findRaceInfo(int raceType)
		{
			if (raceInfoMap.ContainsKey(Serialize.toSerializeKey(raceType)) == false)
				return null;
			
			return raceInfoMap[Serialize.toSerializeKey(raceType)];
		}
		
		/// <summary>
		/// Direct index, so an out-of-range grade throws ArgumentOutOfRangeException.
		/// </summary>
		public MonsterGradeInfo getGradeInfo(int gradeType) { return gradeInfos[gradeType]; }
		
		/// <summary>
		/// Growth is growingAbilityIncVal times the step's weight divided by 100, times (level −
		/// 1), truncated to int. Example: incVal 10, weight 150, level 5 gives a factor of 1.5,
		/// then 15 per level, then 60. A level of 1 or below, or step 0, gives 0.
		/// </summary>
		public int calcAbilityGrowingIncVal(int raceType, int style, int abilityType, int level)
		{
			if (level <= 1)
				return 0;
			
			int step = getAbilityStep(raceType, abilityType);
			if (step == 0)
				return 0;
			
			// Dividing by 100f keeps the fraction, so a weight of 150 becomes 1.5 and not 1.
			float factor = growingAbilityWeightPerStep[step] / 100f;
			float incVal = growingAbilityIncVal * factor;
			int result = (int)(incVal * (level - 1));
			
			return result;
		}
		
		public int calcMaxExp(int level) 
		{ 
			return expTableInfo.calcMaxExp(level); 
		}
		
		/// <summary>
		/// The index is 10 − score, clamped into the list. A score of 10 or more uses the first
		/// weight, and each point below 10 moves one entry further. Example: score 7 gives index 3.
		/// Low scores stick at the last entry. With an empty list the clamp leaves −1 and indexing
		/// throws.
		/// </summary>
		public int calcGainExp(int orgExp, int score) 
		{ 
			int size = gainExpWeightPerScore.Count;
			int index = -(score - 10);
			if (index < 0)
				index = 0;
			if (index >= size)
				index = size - 1;
			
			int result = Global.MultRatio(orgExp, gainExpWeightPerScore[index]);
			return result;
		}
		
		/// <summary>
		/// Example: base 100, per-level weight 20, level 4 gives 100 + 3 × 20 = 160. Level 1 gives
		/// the base price.
		/// </summary>
		public int calcSellGoldPrice(int grade, int level)
		{
			int baseVal = getGradeInfo(grade).sellGoldPrice;
			int inc = (level - 1) * getGradeInfo(grade).sellGoldPriceWeightPerLevel;
			return baseVal + inc;
		}
		
		public int getMaxRemodelLevel(int grade)
		{
			return remodelInfo.getMaxRemodelLevelPerGrade(grade);
		}
		
		public int getRemodelAbilityVal()
		{
			return remodelInfo.remodelAbilityVal;
		}
		
		public int calcRemodelGoldPrice(int remodelLevel)
		{
			int cost = remodelInfo.getGoldPrice(remodelLevel);
			return cost;
		}
		
		public int calcRemodelPoint(int remodelLevel)
		{
			int cost = remodelInfo.getRemodelPoint(remodelLevel);
			return cost;
		}
		
		public void setGainExpWeightPerScore(int score, int weight) { gainExpWeightPerScore.Set(score, weight); }
		
		/// <summary>
		/// Starts from the grade's cap, using the wild-mob cap for wild races. It subtracts one for
		/// each skill in the race's skillList that is neither a leader skill nor passive, then
		/// clamps at 0. Example: cap 3 and four skills, one leader and one passive, gives 1. A
		/// missing race, or any skill index absent from the skill table, gives 0.
		/// </summary>
		public int getMaxNumExSkills(int grade, int raceType)
		{
			MonsterGradeInfo gradeInfo = getGradeInfo(grade);
			if (gradeInfo == null)
				return 0;
			
			MonsterRaceInfo raceInfo = findRaceInfo(raceType);
			if (raceInfo == null)
				return 0;
			
			int maxNumEspSkills = (WildMobUtil.IsWildMob(raceType) == true) ? gradeInfo.maxNumExSkillsForWildMob : gradeInfo.maxNumExSkills;
			
			foreach (Tuple2 t in raceInfo.skillList)
			{
				int idx = t.x;
				SkillInfo info = BalanceManager.getSkillTable().getInfo(idx);
				if (info == null)
					return 0;
				
				if (info.header.isLeaderSkill == true)
					continue;
				
				// Passive is a bit flag, tested with a bitwise AND.
				if ((info.header.skillMarkType & (int)SkillMarkType.Passive) != 0)
					continue;
				
				--maxNumEspSkills;
			}
			
			if (maxNumEspSkills < 0)
				maxNumEspSkills = 0;
			
			return maxNumEspSkills;
		}

		/// <summary>
		/// Returns the first costTable entry, in table order, whose maxLevel exceeds curMaxLevel.
		/// Returns null when no entry does.
		/// </summary>
		public MonsterTranscendCostInfo getTranscendCostInfo(int curMaxLevel)
		{
			for( int i = 0; i < transcendInfo.costTable.Count; i++ )
			{
				if(transcendInfo.costTable[i].maxLevel > curMaxLevel)
				{
					return transcendInfo.costTable[i];
				}

			}
			return null;
		}

		/// <summary>
		/// Reads the last entry's maxLevel, so an empty costTable throws.
		/// </summary>
		public int getMaxTranscendLevel()
		{
			return transcendInfo.costTable[transcendInfo.costTable.Count - 1].maxLevel;
		}
		
		public int getEvolutionCost(int orgGrade, int costGrade)
		{
			if (orgGrade < 0 || orgGrade >= evolutionInfo.table.Count)
				return 0;
			
			MonsterEvolutionInfoPerGrade info = evolutionInfo.table[orgGrade];
			if (costGrade < 0 || costGrade >= info.price.Count)
				return 0;
			
			return info.price[costGrade];
		}
		
		/// <summary>
		/// Non-offering mobs give exp[costGrade]. Offering mobs that are also evolution mobs give
		/// expForEvolutionMob[costGrade]. Any other offering mob gives 0.
		/// </summary>
		public int getEvolutionExp(int orgGrade, int costGrade, int costRaceType)
		{
			if (orgGrade < 0 || orgGrade >= evolutionInfo.table.Count)
				return 0;
			
			MonsterEvolutionInfoPerGrade info = evolutionInfo.table[orgGrade];
			if (costGrade < 0 || costGrade >= info.price.Count)
				return 0;
			
			if (WildMobUtil.IsOfferingMob(costRaceType) == false) // 제물몹이 아니면?
				return info.exp[costGrade];
			
			// 진화몹이면?
			if (WildMobUtil.IsEvolutionMob(costRaceType) == true)
				return info.expForEvolutionMob[costGrade];
			
			return 0;
		}
		
		/// <summary>
		/// Grades below UnsealGrade are capped at level 1. Grades past the table's end reuse the
		/// last entry.
		/// </summary>
		public int getMaxMonsterLevel(int grade)
		{
			if (grade < (int)MonsterGradeType.UnsealGrade)
				return 1;
			
			if (grade >= maxLevelTable.Count)
				return maxLevelTable[maxLevelTable.Count - 1];
			
			return maxLevelTable[grade];
		}
		
		/// <summary>
		/// The cost is initial + factor × costLevel × incPerLevel for costGrade. Example: 100 + 2 ×
		/// 5 × 10 = 200. Only costGrade is bounds-checked, against priceFactors.
		/// </summary>
		public int calcStrengthenCostGold(int orgGrade, int orgLevel, int costGrade, int costLevel)
		{
			if (costGrade < 0 || costGrade >= strengthenInfo.priceFactors.Count)
				return 0;
			
			return strengthenInfo.priceInitials[costGrade] + strengthenInfo.priceFactors[costGrade] * costLevel * strengthenInfo.priceIncPerLevels[costGrade];
		}
		
		/// <summary>
		/// Same formula shape as the gold cost. Offering mobs that are also strengthen mobs use the
		/// strengthen-mob arrays instead, and any other offering mob gives 0.
		/// </summary>
		public int calcStrengthenGainExp(int grade, int raceType, int level)
		{
			if (grade < 0 || grade >= strengthenInfo.expFactors.Count)
				return 0;
			
			if (WildMobUtil.IsOfferingMob(raceType) == false) // 제물몹이 아니면?
				return strengthenInfo.expInitials[grade] + strengthenInfo.expFactors[grade] * level * strengthenInfo.expIncPerLevels[grade];
			
			// 강화몹이면?
			if (WildMobUtil.IsStrengthenMob(raceType) == true)
				return strengthenInfo.expForStrengthenMobInitials[grade] + strengthenInfo.expForStrengthenMobFactors[grade] * level * strengthenInfo.expForStrengthenMobIncPerLevels[grade];
						
			return 0;
		}
		
		/// <summary>
		/// Builds a new list on each call by appending the buffOp entries of every set whose
		/// canApplay passes, in monsterSetBuffInfos order. Returns an empty list when none apply.
		/// </summary>
		internal List<MonsterSetBuffOp> findSetBuff(MonsterTeamInfo monsterTeamInfo)
		{
			List<MonsterSetBuffOp> buffOps = new List<MonsterSetBuffOp>();
			foreach (MonsterSetBuffInfo info in monsterSetBuffInfos)
			{
				if (info.canApplay(monsterTeamInfo) == false)
					continue;
				
				buffOps.AddRange(info.buffOp);
			}
			
			return buffOps;
		}
	}
}
