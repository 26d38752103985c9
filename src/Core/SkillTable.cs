/*
 * Holds the balance data for skills and answers questions about learning them. Skill definitions,
 * learn-success chances and required items are kept in dictionaries keyed by serialized ints.
 * getResult hands a definition to SkillResult to evaluate it for a monster. canLearnSkill and
 * getDefaultSkillLevel read race data from BalanceManager's monster parameters. Race skills are
 * pairs of skill type and default level.
 */
using System;
using System.Collections.Generic;

namespace Core {
	/// <summary>
	/// Lists the items needed for a skill level as pairs of item type and count.
	/// </summary>
	public class SkillReqItemInfo : ICloneable {
		public List<Tuple2> reqItems;

		public SkillReqItemInfo() {
			this.reqItems	= new List<Tuple2>();
		}

		/// <summary>
		/// Makes a deep copy: each Tuple2 is cloned, so changing the copy's pairs does not touch
		/// the original.
		/// </summary>
		public object Clone() {
			var ret			= new SkillReqItemInfo();

			this.reqItems.ForEach(val => {
				ret.reqItems.Add(val.Clone() as Tuple2);
			});

			return ret;
		}
	}

	public class SkillTable : BalanceData {
		public readonly Dictionary<string, SkillInfo> skillMap;
		public readonly Dictionary<string, int>	learnSuccessChanceMap;
		public readonly Dictionary<string, SkillReqItemInfo> reqItemInfoMap;

		public readonly List<int>	maxSkillLevelList;

		public SkillTable() {
			skillMap            = new Dictionary<string, SkillInfo>();
			learnSuccessChanceMap = new Dictionary<string, int>();
			reqItemInfoMap      = new Dictionary<string, SkillReqItemInfo>();
			maxSkillLevelList		= new List<int>();
		}

		/// <summary>
		/// Stamps the key onto the definition itself. Dictionary.Add throws if a skill type is
		/// added twice.
		/// </summary>
		public void addInfo(int skillType, SkillInfo info) {
			info.type = skillType;
			this.skillMap.Add(skillType.toSerializeKey(), info);
		}

		public SkillInfo getInfo(int skillType) {
			if (this.skillMap.ContainsKey(skillType.toSerializeKey()) == false) {
				return null;
			}

			return this.skillMap[skillType.toSerializeKey()];
		}

		/// <summary>
		/// Returns -1 for an unknown race. It returns 0 when the skill is not among the race's
		/// skills, and otherwise that skill's listed default level.
		/// </summary>
		public int getDefaultSkillLevel(int raceType, int skillType) {
			var raceInfo						= BalanceManager.getMonsterParameter()
												.findRaceInfo(raceType);
			if (raceInfo == null) {
				return -1;
			}

			for (var i = 0; i < raceInfo.skillList.Count; i++) {
				if (raceInfo.skillList[i].x == skillType) {
					return raceInfo.skillList[i].y;
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns null for an unknown skill type. Otherwise every operation list is evaluated at
		/// once by the SkillResult constructor.
		/// </summary>
		public SkillResult getResult(int skillType, int skillLevel, MonsterInfo monsterInfo) {
			var skillInfo = this.getInfo(skillType);
			if (skillInfo == null) {
				return null;
			}

			var ret = new SkillResult(monsterInfo, skillInfo, skillLevel);

			return ret;
		}

		/**
		 * 몬스터가 기존 스킬 레벨에서 스킬을 배울 수 있는지 체크
		 * curSkillLevel = -1 : 스킬 배우기 전
		 */
		public bool canLearnSkill(int raceType, int roleType, int grade, int skillType, int curSkillLevel) {
			if (this.skillMap.ContainsKey(skillType.toSerializeKey()) == false) {
				return false;
			}

			// Both lookups use the same serialized key, and the ContainsKey guard above guarantees
			// this one succeeds.
			var skillInfo							= this.skillMap[skillType.toSerializeKey()];
			var monsterRaceInfo						= BalanceManager.getMonsterParameter()
													.findRaceInfo(raceType);
			if (monsterRaceInfo == null) {
				return false;
			}

			// A skill listed among the race's own skills skips every check below and can always be
			// learned, even past maxLevel.
			var bDefaultSkill = false;

			for (var i = 0; i < monsterRaceInfo.skillList.Count; i++) {
				if (monsterRaceInfo.skillList[i].x == skillType) {
					bDefaultSkill = true;

					break;
				}
			}

			if (bDefaultSkill == false) {
				if (skillInfo.header.canLearn == false) {
					return false;
				}

				// 최대 스킬 레벨보다 낮으면 배울 수 있음
				if (curSkillLevel != -1 && curSkillLevel >= skillInfo.header.maxLevel) {
					return false;
				}

				// 몬스터 Role Type
				if ((!((MonsterRoleType) roleType).isCompatible((MonsterRoleType) skillInfo.header.reqRoleType)) || !(raceType.isCompatible(skillInfo.header.reqRaceType))) {
					return false;
				}

				// 등급 체크
				if (grade != -1 && grade < skillInfo.header.reqGrade) {
					return false;
				}


				// Race Magicattr check
				if (this.canLearnSkillForRaceMagicAttr(skillInfo, raceType) == false) {
					return false;
				}
			}

			return true;
		}

		// 다음 스킬 레벨로 배우기 위해 필요한 골드 수
		public int calcLearnGold(int skillType, int nextSkillLevel) {
			if (this.skillMap.ContainsKey(skillType.toSerializeKey()) == false) {
				return -1;
			}

			var skillInfo                           = this.skillMap[skillType.toSerializeKey()];
			var baseLearnGold                       = skillInfo.header.baseLearnGold;
			var incLearnGoldPerLevel                = skillInfo.header.incLearnGoldPerLevel;
			// Linear cost. With baseLearnGold 100, incLearnGoldPerLevel 50 and nextSkillLevel 3,
			// the result is 100 + 2 × 50 = 200. Level 1 costs exactly the base.
			var retLearnCost                        = baseLearnGold + (nextSkillLevel - 1) * incLearnGoldPerLevel;

			return retLearnCost;
		}

		public int getLearnSkillSuccessChance(int skillType, int skillLevelToLearn) {
			var skillInfo                               = this.getInfo(skillType);
			if (skillInfo == null) {
				return 0;
			}

			// The chance is looked up by the pair (required grade of the skill, level to learn). A
			// missing pair gives 0, just like an unknown skill.
			var tuple2                              = new Tuple2 {
				x                               = skillInfo.header.reqGrade,
				y                               = skillLevelToLearn
			};

			if (this.learnSuccessChanceMap.ContainsKey(tuple2.toSerializeKey()) == false) {
				return 0;						
			}

			return this.learnSuccessChanceMap[tuple2.toSerializeKey()];
		}

		private static bool is_damageType(SkillDamageOpInfo op, int compareType) {
			// Tests for any shared bit, so an op whose damageType has several flags set matches
			// each of them.
			if ((op.damageType & compareType) != 0) {
				return true;
			}

			return false;
		}

		/**
		 * 스킬을 배울 때 몬스터의 magicAttr 을 체크
		 */
		private bool canLearnSkillForRaceMagicAttr(SkillInfo skillInfo, int raceType) {
			var monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
			if (null == monsterRaceInfo) {
				return false;
			}

			// Each damage-type bit found in any damage op turns on one fixed magic-attribute bit,
			// and the bits from all ops are OR-ed together.
			var magicType           = 0;
			var damageOpList        = skillInfo.damageOp;
			foreach (var op in damageOpList)
			{
			    if (is_damageType(op, 64))             magicType                |= 2;
			    if (is_damageType(op, 128))            magicType                |= 16;
			    if (is_damageType(op, 256))            magicType                |= 128;
			    if (is_damageType(op, 512))            magicType                |= 1024;
			    if (is_damageType(op, 1024))           magicType                |= 8192;
			    if (is_damageType(op, 2048))           magicType                |= 65536;
			}

		    // A skill with no matching bits fits every race. Otherwise the race needs one shared
		    // bit: ops with bits 64 and 256 give 2 | 128 = 130, which a race whose magicAttrType
		    // is 128 passes.
		    return magicType == 0 || (magicType & monsterRaceInfo.magicAttrType) != 0;
		}

		public void addReqItemInfo(int skillLevel, ItemType reqItemType, int reqItemNum) {
			SkillReqItemInfo foundItem = null;

			// 스킬레벨에 해당하는 테이블에 reqitem을 추가
			if (reqItemInfoMap.TryGetValue(skillLevel.toSerializeKey(), out foundItem)) {
				foundItem.reqItems.Add(new Tuple2((int) reqItemType, reqItemNum));
			}
			else {
				SkillReqItemInfo createItem = new SkillReqItemInfo();
				createItem.reqItems.Add(new Tuple2((int) reqItemType, reqItemNum));
				this.reqItemInfoMap.Add(skillLevel.toSerializeKey(), createItem);
			}
		}

		// 스킬레벨에 대한 ReqItem을 찾아 리턴 
		public SkillReqItemInfo getReqItemInfo(int skillLevel) {
			SkillReqItemInfo foundItemInfo = null;

			if (reqItemInfoMap.TryGetValue(skillLevel.toSerializeKey(), out foundItemInfo)) {
				return foundItemInfo;
			}

			return null;
		}

		public int getMaxSkillLevel(int monsterGrade) {
			// Indexed by grade. Grades outside the list, negative ones included, give 0 instead of
			// throwing.
			if (monsterGrade < 0 || monsterGrade >= this.maxSkillLevelList.Count) { return 0; }

			return this.maxSkillLevelList[monsterGrade];
		}
	}
}
