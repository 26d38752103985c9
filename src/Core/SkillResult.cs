/*
 * Turns a skill definition into concrete per-monster values for one skill level. The
 * SkillResultUtil extension methods each walk one list of operation definitions and build a
 * matching result list. All but the warp overload do it by letting each definition's calc fill the
 * result fields through out parameters. SkillResult runs the eight overloads twice, once for the
 * main operation lists and once for the sub lists of the same SkillInfo. It then exposes the
 * definition's headers through read-only properties.
 */
using System.Collections.Generic;

namespace Core {
	public static class SkillResultUtil {
		/// <summary>
		/// Builds one result per self-damage definition, in input order. Each damage value comes
		/// from that definition's calc for the given monster and level. An empty input gives an
		/// empty list, not null.
		/// </summary>
		public static List<SkillSelfDamageOpResult> toResult(this List<SkillSelfDamageOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillSelfDamageOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillSelfDamageOpResult();
				// calc writes straight into the new result's field through out, so the result
				// needs no further setup before it is added.
				skillInfo.calc(monster, skillLevel, out tmp.damage);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillDamageOpResult> toResult(this List<SkillDamageOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillDamageOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillDamageOpResult();
				// calc fills two result fields here: the damage type and the damage amount.
				skillInfo.calc(monster, skillLevel, out tmp.damageType, out tmp.damage);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillBuffOpResult> toResult(this List<SkillBuffOpInfo> oplist, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillBuffOpResult>();

			foreach (var op in oplist) {
				var skillResult = new SkillBuffOpResult();
				// The buff result's five fields are all written by one calc call, in the order
				// calc declares its out parameters.
				op.calc(monster, skillLevel, out skillResult.abilityType, out skillResult.amountType, out skillResult.amount, out skillResult.keepTime, out skillResult.keepType);

				retList.Add(skillResult);
			}

			return retList;
		}

		public static List<SkillDebuffOpResult> toResult(this List<SkillDebuffOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillDebuffOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillDebuffOpResult();
				// Debuff results carry the same five fields as buff results, each filled by the
				// debuff definition's own calc.
				skillInfo.calc(monster, skillLevel, out tmp.abilityType, out tmp.amountType, out tmp.amount, out tmp.keepTime, out tmp.keepType);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillCurseOpResult> toResult(this List<SkillCurseOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillCurseOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillCurseOpResult();
				// Curse results get a keep time, which bless results below do not.
				skillInfo.calc(monster, skillLevel, out tmp.abnormalStateType, out tmp.successChance, out tmp.keepTime);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillBlessOpResult> toResult(this List<SkillBlessOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillBlessOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillBlessOpResult();
				skillInfo.calc(monster, skillLevel, out tmp.abnormalStateType, out tmp.successChance);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillHealOpResult> toResult(this List<SkillHealOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillHealOpResult>();

			foreach (var skillInfo in opList) {
				var tmp = new SkillHealOpResult();
				// Unlike the other overloads, heal passes the monster's maximum HP into calc as an
				// extra argument.
				skillInfo.calc(monster, skillLevel, monster.getMaxHp(), out tmp.amountType, out tmp.amount);

				retList.Add(tmp);
			}

			return retList;
		}

		public static List<SkillWarpOpResult> toResult(this List<SkillWarpOpInfo> opList, MonsterInfo monster, int skillLevel) {
			var retList = new List<SkillWarpOpResult>();

			foreach (var skillInfo in opList) {
				// Warp results are copied field by field from the definition; monster and
				// skillLevel play no part here.
				var tmp = new SkillWarpOpResult {
					warpType = skillInfo.warpType,
					dist = skillInfo.dist
				};

				retList.Add(tmp);
			}

			return retList;
		}
	}

	/// <summary>
	/// Holds the evaluated operations of one skill for one monster and level, with info keeping the
	/// definition they came from.
	/// </summary>
	public class SkillResult {
		public SkillInfo					info;

		public List<SkillSelfDamageOpResult>selfDamageOp;
		public List<SkillDamageOpResult>	damageOp;
		public List<SkillCurseOpResult>		curseOp;
		public List<SkillBlessOpResult>		blessOp;
		public List<SkillBuffOpResult>		buffOp;
		public List<SkillDebuffOpResult>	debuffOp;
		public List<SkillHealOpResult>		healOp;
		public List<SkillWarpOpResult>		warpOp;

		/// <summary>
		/// The sub lists mirror the main lists type for type and are filled from the definition's
		/// sub operation lists.
		/// </summary>
		public List<SkillSelfDamageOpResult>subSelfDamageOp;
		public List<SkillDamageOpResult>	subDamageOp;
		public List<SkillCurseOpResult>		subCurseOp;
		public List<SkillBlessOpResult>		subBlessOp;
		public List<SkillBuffOpResult>		subBuffOp;
		public List<SkillDebuffOpResult>	subDebuffOp;
		public List<SkillHealOpResult>		subHealOp;
		public List<SkillWarpOpResult>		subWarpOp;
	
		public SkillResult(MonsterInfo monster, SkillInfo skillInfo, int skillLevel) {
			info = skillInfo;

			// Every list is computed eagerly here. Each toResult call iterates info's list, so a
			// null list in the definition would make construction throw.
			this.selfDamageOp	= SkillResultUtil.toResult(this.info.selfDamageOp,	monster, skillLevel);
			this.subSelfDamageOp= SkillResultUtil.toResult(this.info.subSelfDamageOp,monster, skillLevel);
			this.damageOp		= SkillResultUtil.toResult(this.info.damageOp,		monster, skillLevel);
			this.subDamageOp	= SkillResultUtil.toResult(this.info.subDamageOp,	monster, skillLevel);
			this.buffOp			= SkillResultUtil.toResult(this.info.buffOp,		monster, skillLevel);
			this.subBuffOp		= SkillResultUtil.toResult(this.info.subBuffOp,		monster, skillLevel);
			this.debuffOp		= SkillResultUtil.toResult(this.info.debuffOp,		monster, skillLevel);
			this.subDebuffOp	= SkillResultUtil.toResult(this.info.subDebuffOp,	monster, skillLevel);
			this.curseOp		= SkillResultUtil.toResult(this.info.curseOp,		monster, skillLevel);
			this.subCurseOp		= SkillResultUtil.toResult(this.info.subCurseOp,	monster, skillLevel);
			this.blessOp		= SkillResultUtil.toResult(this.info.blessOp,		monster, skillLevel);
			this.subBlessOp		= SkillResultUtil.toResult(this.info.subBlessOp,	monster, skillLevel);
			this.healOp			= SkillResultUtil.toResult(this.info.healOp,		monster, skillLevel);
			this.subHealOp		= SkillResultUtil.toResult(this.info.subHealOp,		monster, skillLevel);
			this.warpOp			= SkillResultUtil.toResult(this.info.warpOp,		monster, skillLevel);
			this.subWarpOp		= SkillResultUtil.toResult(this.info.subWarpOp,		monster, skillLevel);
		}

		/// <summary>
		/// Both properties read through to info, so they show whatever the shared definition holds
		/// at the time of reading.
		/// </summary>
		public SkillHeaderInfo header		{ get { return this.info.header;	} }
		public List<SkillSubHeaderInfo> subHeader	{ get { return this.info.subHeader;	} }
	}
}
