/*
 * Describes a skill as a header plus one list of operations per effect kind, mirrored by a sub set
 * headed by a list of sub headers. Clone makes a deep copy: it builds a fresh instance and clones
 * the header and each element of every list into it. The lists are readonly and created in the
 * constructor, so they are filled, never reassigned.
 */
using System;
using System.Collections.Generic;

namespace Core {
	public class SkillInfo : ICloneable {
		public int						type;

		public SkillHeaderInfo			header;
		public readonly List<SkillDamageOpInfo>		damageOp;
		public readonly List<SkillCurseOpInfo>		curseOp;
		public readonly List<SkillBlessOpInfo>		blessOp;
		public readonly List<SkillBuffOpInfo>		buffOp;
		public readonly List<SkillDebuffOpInfo>		debuffOp;
		public readonly List<SkillHealOpInfo>		healOp;
		public readonly List<SkillSelfDamageOpInfo>	selfDamageOp;
		public readonly List<SkillWarpOpInfo>		warpOp;
		public readonly List<SkillSummonOpInfo>		summonOp;
	
		public readonly List<SkillSubHeaderInfo>	subHeader;												// 서브 스킬 헤더
		public readonly List<SkillDamageOpInfo>		subDamageOp;											// 서브 스킬 Damage
		public readonly List<SkillCurseOpInfo>		subCurseOp;												// 서브 스킬 Curse
		public readonly List<SkillBlessOpInfo>		subBlessOp;												// 서브 스킬 Bless
		public readonly List<SkillBuffOpInfo>		subBuffOp;												// 서브 스킬 Buff
		public readonly List<SkillDebuffOpInfo>		subDebuffOp;											// 서브 스킬 Debuff
		public readonly List<SkillHealOpInfo>		subHealOp;												// 서브 스킬 회복스킬
		public readonly List<SkillSelfDamageOpInfo>	subSelfDamageOp;										// 서브 스킬 Self Damage
		public readonly List<SkillWarpOpInfo>		subWarpOp;												// 서브 스킬 Warp
		public readonly List<SkillSummonOpInfo>		subSummonOp;											// 서브 스킬 소환

		/// <summary>
		/// Every list is allocated here, so callers and Clone can iterate or add without null
		/// checks.
		/// </summary>
		public SkillInfo() {
			header			= new SkillHeaderInfo();
			damageOp		= new List<SkillDamageOpInfo>();
			curseOp			= new List<SkillCurseOpInfo>();
			blessOp			= new List<SkillBlessOpInfo>();
			buffOp			= new List<SkillBuffOpInfo>();
			debuffOp		= new List<SkillDebuffOpInfo>();
			healOp			= new List<SkillHealOpInfo>();
			selfDamageOp	= new List<SkillSelfDamageOpInfo>();
			warpOp			= new List<SkillWarpOpInfo>();
			summonOp		= new List<SkillSummonOpInfo>();

			subHeader		= new List<SkillSubHeaderInfo>();
			subDamageOp     = new List<SkillDamageOpInfo>();
			subCurseOp      = new List<SkillCurseOpInfo>();
			subBlessOp      = new List<SkillBlessOpInfo>();
			subBuffOp       = new List<SkillBuffOpInfo>();
			subDebuffOp     = new List<SkillDebuffOpInfo>();
			subHealOp       = new List<SkillHealOpInfo>();
			subSelfDamageOp = new List<SkillSelfDamageOpInfo>();
			subWarpOp       = new List<SkillWarpOpInfo>();
			subSummonOp     = new List<SkillSummonOpInfo>();
		}

		/// <summary>
		/// Each element's own Clone is cast with as, so an element whose Clone returns another type
		/// becomes a null entry in the copy. Element order within each list is kept. Any list field
		/// not copied here stays empty in the clone.
		/// </summary>
		public object Clone() {
			var ret = new SkillInfo();

			ret.type		= this.type;
			// header is not readonly and is replaced with its own clone, so the copy shares no
			// header object with the source.
			ret.header		= this.header.Clone() as SkillHeaderInfo;

			this.damageOp.ForEach(val => {
				ret.damageOp.Add(val.Clone() as SkillDamageOpInfo);
			});
	
			this.curseOp.ForEach(val => {
				ret.curseOp.Add(val.Clone() as SkillCurseOpInfo);
			});

			this.blessOp.ForEach(val => {
				ret.blessOp.Add(val.Clone() as SkillBlessOpInfo);
			});

			this.buffOp.ForEach(val => {
				ret.buffOp.Add(val.Clone() as SkillBuffOpInfo);
			});
	
			this.debuffOp.ForEach(val => {
				ret.debuffOp.Add(val.Clone() as SkillDebuffOpInfo);
			});

			this.healOp.ForEach(val => {
				ret.healOp.Add(val.Clone() as SkillHealOpInfo);
			});
	
			this.selfDamageOp.ForEach(val => {
				ret.selfDamageOp.Add(val.Clone() as SkillSelfDamageOpInfo);
			});
	
			this.warpOp.ForEach(val => {
				ret.warpOp.Add(val.Clone() as SkillWarpOpInfo);
			});
	
			this.summonOp.ForEach(val => {
				ret.summonOp.Add(val.Clone() as SkillSummonOpInfo);
			});

			// The sub lists are copied the same way as the main lists, each in its original order.
			this.subHeader.ForEach(val => {
				ret.subHeader.Add(val.Clone() as SkillSubHeaderInfo);
			});

			this.subDamageOp.ForEach(val => {
				ret.subDamageOp.Add(val.Clone() as SkillDamageOpInfo);
			});

			this.subCurseOp.ForEach(val => {
				ret.subCurseOp.Add(val.Clone() as SkillCurseOpInfo);
			});

			this.subBlessOp.ForEach(val => {
				ret.subBlessOp.Add(val.Clone() as SkillBlessOpInfo);
			});

			this.subBuffOp.ForEach(val => {
				ret.subBuffOp.Add(val.Clone() as SkillBuffOpInfo);
			});

			this.subDebuffOp.ForEach(val => {
				ret.subDebuffOp.Add(val.Clone() as SkillDebuffOpInfo);
			});

			this.subHealOp.ForEach(val => {
				ret.subHealOp.Add(val.Clone() as SkillHealOpInfo);
			});

			this.subSelfDamageOp.ForEach(val => {
				ret.subSelfDamageOp.Add(val.Clone() as SkillSelfDamageOpInfo);
			});

			this.subWarpOp.ForEach(val => {
				ret.subWarpOp.Add(val.Clone() as SkillWarpOpInfo);
			});

			this.subSummonOp.ForEach(val => {
				ret.subSummonOp.Add(val.Clone() as SkillSummonOpInfo);
			});
			
			return ret;
		}
	}
}
