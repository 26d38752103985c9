using System;

namespace Core
{
	/// <summary>
	/// 자기 데미지 연산자
	/// </summary>
	public class SkillSelfDamageOpInfo : ICloneable
	{
		public int fixDamage;
		public ParamCalcInfo calcDamage;				
		public int damageAfterWeight; //데이지 비율(%)
		public int damageInc; //레벨(강화) 증가량
		
		public SkillSelfDamageOpInfo()
		{
			fixDamage = 0;
			damageAfterWeight = 100;
			damageInc = 0;
			
			calcDamage = new ParamCalcInfo();
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillSelfDamageOpInfo result = new SkillSelfDamageOpInfo
			{
				fixDamage = fixDamage,
				damageAfterWeight = damageAfterWeight,
				damageInc = damageInc,
				calcDamage = calcDamage.Clone() as ParamCalcInfo,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outDmg)
		{
			// A fixDamage of -1 is a sentinel that is passed straight out as -1 with no weighting,
			// so callers must check for it before using the damage as a number.
			if (fixDamage == -1)
			{
				outDmg = -1;
				return;
			}
			
			// Scaling is linear from skill level 1. Example: an inc of 5 at level 3 adds 10
			// percentage points to damageAfterWeight.
			int damageInc = (skillLevel - 1) * this.damageInc;
			
			int dmg = 0;
			// A positive fixDamage replaces the formula. Zero or any negative other than -1 falls
			// through to calcDamage.
			if (fixDamage > 0)
				dmg = fixDamage;
			else
				dmg = calcDamage.calcResult(info);

			// A weight of 0 or less skips the weighting entirely, so the raw value is used at 100%
			// and the level increment is ignored.
			if (damageAfterWeight > 0)
				dmg = Global.MultRatio(dmg, damageAfterWeight + damageInc);
			
			outDmg = dmg;
		}
	}

	public class SkillSelfDamageOpResult
	{
		public int damage;
	}
	
	/// <summary>
	/// 데미지 연산자
	/// </summary>
	public class SkillDamageOpInfo : ICloneable
	{
		public int damageType;
		public bool applyCritical;
		
		public ParamCalcInfo calcDamage;				
		public int damageAfterWeight; //데이지 비율(%)
		public float damageInc; //레벨(강화) 증가량
		
		public int bloodsuckingRate; 	// 흡혈 비율.

		public SkillDamageOpInfo()
		{
			calcDamage = new ParamCalcInfo();
			damageType = (int)MonsterDamageType.PhysicalDamage;
			applyCritical = false;
			damageAfterWeight = 100;
			damageInc = 0;
			
			bloodsuckingRate = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillDamageOpInfo result = new SkillDamageOpInfo
			{
				damageType = damageType,
				applyCritical = applyCritical,
			calcDamage = calcDamage.Clone() as ParamCalcInfo,
			damageAfterWeight = damageAfterWeight,
			damageInc = damageInc,
			
			bloodsuckingRate = bloodsuckingRate,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outDmgType, out int outDmg)
		{
			// damageInc is a float per level that is truncated after multiplying, so 0.5 at level
			// 4 gives 1 point, not 1.5.
			int damageInc = (int)((skillLevel - 1) * this.damageInc);
			int dmg = calcDamage.calcResult(info);
			if (damageAfterWeight > 0)
				dmg = Global.MultRatio(dmg, damageAfterWeight + damageInc);
			
			//몬스터 능력치(물리 or 마법 공격 시) 보정
			int ratio = 0;
			int realDamageType = damageType;
			int attType = info.getMagicAttrType();
				

			// Only the first matching attribute, in this order, tags the damage type, so a monster
			// with several attribute bits gets one subtype.
			if ((attType & (int)MagicAttrType.Slash) != 0)
				realDamageType |= (int)MonsterDamageType.PhysicalSlash;
			else if ((attType & (int)MagicAttrType.Pierce) != 0)
				realDamageType |= (int)MonsterDamageType.PhysicalPierce;
			else if ((attType & (int)MagicAttrType.Impact) != 0)
				realDamageType |= (int)MonsterDamageType.PhysicalImpact;
			else if ((attType & (int)MagicAttrType.Fire) != 0)
				realDamageType |= (int)MonsterDamageType.MagicFire;
			else if ((attType & (int)MagicAttrType.Ice) != 0)
				realDamageType |= (int)MonsterDamageType.MagicIce;
			else if ((attType & (int)MagicAttrType.Thunder) != 0)
				realDamageType |= (int)MonsterDamageType.MagicThunder;
			
			if ((realDamageType & (int)MonsterDamageType.PhysicalDamage) != 0)
				ratio += info.getAbility(MonsterAbilityType.AllPhysicalDamRate);
			
			if ((realDamageType & (int)MonsterDamageType.MagicDamage) != 0) // 해당 마법 데미지 보정
				ratio += info.getAbility(MonsterAbilityType.AllMagicDamRate);
			
			if (ratio != 0)
			{
				// Reductions are applied in chunks of at most damDecBaseRate percent, each on the
				// damage left over, so they compound instead of subtracting all at once. Example:
				// 300 damage, ratio -150 and base 100 gives 300 -> 0, with 50% of 0 staying 0,
				// then a floor of 1.
				if (ratio < 0)
				{
					ratio = -ratio;
					// A damDecBaseRate of 0 or less would stop ratio from ever going down, so the
					// loop relies on it being positive.
					int maxUnit = BalanceManager.getBattleParameter().damDecBaseRate;					
					while (ratio > 0)
					{
						if (dmg < 0)
							break;
						int unit = Math.Min(maxUnit, ratio);
						dmg -= Global.MultRatio(dmg, unit);
						
						ratio -= maxUnit;
					}
					// A negative ratio never brings damage below 1. A positive ratio has no cap.
					dmg = Math.Max(1, dmg);
				}
				else
					dmg += Global.MultRatio(dmg, ratio);
			}
			
			outDmgType = realDamageType;
			outDmg = dmg;
		}
	}
	
	public class SkillDamageOpResult
	{
		public int damageType;
		public int damage;
	}

	/// <summary>
	/// 저주 Debuff연산자
	/// </summary>
	public class SkillCurseOpInfo : ICloneable
	{
		public int abnormalStateType; //buff상태
		public int fixSuccessChance;
		public int keepTime;
		public int successChanceInc; //레벨(강화) 증가량
		public int keepTimeInc; //레벨(강화) 증가량
		
		public SkillCurseOpInfo()
		{
			abnormalStateType = (int)AbnormalStateType.Sleep;
			fixSuccessChance = 0;
			keepTime = 0;
			successChanceInc = 0;
			keepTimeInc = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillCurseOpInfo result = new SkillCurseOpInfo
			{
				abnormalStateType = abnormalStateType,
				fixSuccessChance = fixSuccessChance,
				keepTime = keepTime,
				successChanceInc = successChanceInc,
				keepTimeInc = keepTimeInc,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outAbnormalStateType, out int outSuccessChance, out int outKeepTime)
		{
			// Chance and duration both grow linearly from skill level 1. info is not read.
			int successChanceInc = (skillLevel - 1) * this.successChanceInc;
			int keepTimeInc = (skillLevel - 1) * this.keepTimeInc;
			
			outAbnormalStateType = abnormalStateType;
			outSuccessChance = fixSuccessChance;
			outSuccessChance += successChanceInc;
			outKeepTime = keepTime + keepTimeInc;
		}
	}

	public class SkillCurseOpResult
	{
		public int abnormalStateType;
		public int successChance;
		public int keepTime;
	}

	/// <summary>
	/// 버프 Buff연산자
	/// </summary>
	public class SkillBlessOpInfo : ICloneable
	{
		public int abnormalStateType; //buff상태
		public int fixSuccessChance;
		public int successChanceInc; //레벨(강화) 증가량
		
		public SkillBlessOpInfo()
		{
			abnormalStateType = (int)AbnormalStateType.Sleep;
			fixSuccessChance = 0;
			successChanceInc = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillBlessOpInfo result = new SkillBlessOpInfo
			{
				abnormalStateType = abnormalStateType,
				fixSuccessChance = fixSuccessChance,
				successChanceInc = successChanceInc,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outAbnormalStateType, out int outSuccessChance)
		{
			int successChanceInc = (skillLevel - 1) * this.successChanceInc;
			outAbnormalStateType = abnormalStateType;
			outSuccessChance = fixSuccessChance + successChanceInc;
		}
	}

	public class SkillBlessOpResult
	{
		public int abnormalStateType;
		public int successChance;
	}

	/// <summary>
	/// 버프 연산자
	/// </summary>
	public class SkillBuffOpInfo : ICloneable
	{
		public int abilityType;
		public int amountType;
		public int fixAmount;
		public int keepTime;
		public int keepType;
		public float amountInc;		//레벨(강화) 증가량
		public int keepTimeInc;		//레벨(강화) 증가량
		
		public SkillBuffOpInfo()
		{
			abilityType = (int)MonsterAbilityType.Attack;
			amountType = 0;
			fixAmount = 0;
			keepTime = 0;
			keepType = (int)BuffKeepType.DurationTime;
			amountInc = 0;
			keepTimeInc = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillBuffOpInfo result = new SkillBuffOpInfo
			{
				abilityType = abilityType,
				amountType = amountType,
				fixAmount = fixAmount,
				keepTime = keepTime,
				keepType = keepType,
				amountInc = amountInc,
				keepTimeInc = keepTimeInc,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outAbilityType, out int outAmountType, out int outAmount, out int outKeepTime, out int outKeepType)
		{
			float amountInc = (skillLevel - 1) * this.amountInc;
			int keepTimeInc = (skillLevel - 1) * this.keepTimeInc;
			
			outAbilityType = abilityType;
			outAmountType = amountType;
			// The float increment is added before truncating, so 10 + 2.5 gives 12 and fractional
			// parts of a level are dropped.
			outAmount = (int)(fixAmount + amountInc);
			outKeepTime = keepTime + keepTimeInc;
			outKeepType = keepType;
		}
	}
	
	public class SkillBuffOpResult
	{
		public int abilityType;
		public int amountType;
		public int amount;
		public int keepTime;
		public int keepType;
	}

	/// <summary>
	/// 디버프 연산자
	/// </summary>
	public class SkillDebuffOpInfo : ICloneable
	{
		public int abilityType;
		public int amountType;
		public int fixAmount;
		public int keepTime;
		public int keepType;
		public float amountInc;		//레벨(강화) 증가량
		public int keepTimeInc;		//레벨(강화) 증가량
		
		public SkillDebuffOpInfo()
		{
			abilityType = (int)MonsterAbilityType.Attack;
			amountType = 0;
			fixAmount = 0;
			keepTime = 0;
			keepType = (int)BuffKeepType.DurationTime;
			amountInc = 0;
			keepTimeInc = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillDebuffOpInfo result = new SkillDebuffOpInfo
			{
				abilityType = abilityType,
				amountType = amountType,
				fixAmount = fixAmount,
				keepTime = keepTime,
				keepType = keepType,
				amountInc = amountInc,
				keepTimeInc = keepTimeInc,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, out int outAbilityType, out int outAmountType, out int outAmount, out int outKeepTime, out int outKeepType)
		{
			float amountInc = (skillLevel - 1) * this.amountInc;
			int keepTimeInc = (skillLevel - 1) * this.keepTimeInc;
			
			outAbilityType = abilityType;
			outAmountType = amountType;
			// This scales the same way as the buff op, and it is the same truncation of fixAmount
			// plus the float increment.
			outAmount = (int)(fixAmount + amountInc);
			outKeepTime = keepTime + keepTimeInc;
			outKeepType = keepType;
		}
	}

	public class SkillDebuffOpResult
	{
		public int abilityType;
		public int amountType;
		public int amount;
		public int keepTime;
		public int keepType;
	}
	
	/// <summary>
	/// 회복 연산자
	/// </summary>
	public class SkillHealOpInfo : ICloneable
	{
		public int amountType;
		public int fixAmount;
		public ParamCalcInfo calcAmount;
		public int amountAfterWeight;
		public float amountInc;		//레벨(강화) 증가량
		
		public SkillHealOpInfo()
		{
			amountType = 0;
			fixAmount = 0;
			// This defaults to 0, unlike the damage ops, so the formula result is used unweighted
			// unless data sets a weight.
			amountAfterWeight = 0;
			amountInc = 0;
			
			calcAmount = new ParamCalcInfo();
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillHealOpInfo result = new SkillHealOpInfo
			{
				amountType = amountType,
				fixAmount = fixAmount,
				calcAmount = calcAmount.Clone() as ParamCalcInfo,
				amountAfterWeight = amountAfterWeight,
				amountInc = amountInc,
			};
			
			return result;
		}
		#endregion
		
		public void calc(MonsterInfo info, int skillLevel, int targetMaxHp, out int outAmountType, out int outAmount)
		{
			int amountInc = (int)((skillLevel - 1) * this.amountInc);
			int amount = 0;
			// A positive fixAmount adds the level increment directly and ignores
			// amountAfterWeight. The formula path uses the increment as extra weight percent
			// instead.
			if (fixAmount > 0)
				amount = (int)((float)fixAmount + (float)amountInc);
			else // 능력치 계산식 사용
			{
				amount = calcAmount.calcResult(info);
				if (amountAfterWeight > 0)
					amount = Global.MultRatio(amount, amountAfterWeight + amountInc);
			}
			
			// In percent mode the amount so far is a percentage of the target's max HP. Example:
			// 20 against 500 max HP gives 100. When targetMaxHp is 0 the percentage is kept as an
			// absolute value.
			if (amountType == (int)AmountType.PERCENT)
			{
				// 스킬회복은 상대 hpMax 에 대한 %
				if (targetMaxHp != 0) 
				{
					float ratio = amount / 100f;
					amount = (int)(targetMaxHp * ratio);
				}
			}
			
			// The caster's HealAmtRate is applied after the percent conversion, so it scales the
			// final HP amount. The result is always reported as Absolute.
			amount += Global.MultRatio(amount, info.getAbility(MonsterAbilityType.HealAmtRate));

			outAmountType = (int)AmountType.POINT;
			outAmount = amount;
		}
	}

	public class SkillHealOpResult
	{
		public int amountType;
		public int amount;
	}
	
	/// <summary>
	/// 워프 연산자
	/// </summary>
	public class SkillWarpOpInfo : ICloneable
	{
		public int targetType;
		public int warpType;
		public int dist;
		public int movePenaltyDelay;
		
		public SkillWarpOpInfo()
		{
			targetType = (int)MonsterWarpTargetType.Target;
			warpType = (int)MonsterWarpType.Teleport;
			dist = 0;
			movePenaltyDelay = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillWarpOpInfo result = new SkillWarpOpInfo
			{
				targetType = targetType,
				warpType = warpType,
				dist = dist,
				movePenaltyDelay = movePenaltyDelay,
			};
			
			return result;
		}
		#endregion
	}
	
	public class SkillWarpOpResult
	{
		public int warpType;
		public int dist;
	}
	
	/// <summary>
	/// 소환 연산자
	/// </summary>
	public class SkillSummonOpInfo : ICloneable
	{
		public int raceType;
		public int grade;
		public int level;
		public int keepTime;
		public int amount;
		
		public SkillSummonOpInfo()
		{
			raceType = 0;
			grade = 0;
			level = 0;
			keepTime = 0;
			amount = 0;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillSummonOpInfo result = new SkillSummonOpInfo
			{
				raceType = raceType,
				grade = grade,
				level = level,
				keepTime = keepTime,
				amount = amount,
			};
			
			return result;
		}
		#endregion
	}

	/// <summary>
	/// 기술 헤더 정보
	/// </summary>
	public class SkillHeaderInfo : ICloneable
	{
		public int skillIconType;
		public int skillIconBGType;
		public int skillMarkType;
		public int useChance;
		public int tacticsLimitType;
		
		public int minDist;
		public int maxDist;
		
		public int applyTargetType;
		public int applyAreaWidth;
		public int applyAreaHeight;
		public int applyLimitMagicAttrType;
		public int applyLimitRoleType;
		public int applyLimitRaceType;
		public int maxNumTargets;
		public bool applyToFriend;
		public bool applyToEnemy;

		public int postMovePenaltyTime;
		public int preActionDelay;
		public int postActionDelay;
		
		public int reuseDelay;
		public int maxUseCount;
		public int maxUseCountResetDelay;
		
		public int triggerType;
		public int triggerSubInfo;
		
		//--------------------------------------------------------
		// 습득 조건
		public int reqRoleType;
		public int reqRaceType;
		public int reqGrade;
		public bool canLearn;
		
		public int baseLearnGold; // 기본 비용
		public int incLearnGoldPerLevel; //레벨(강화) 증가량
		public int maxLevel;
		
		
		//--------------------------------------------------------
		// 기타
		public bool isLeaderSkill; //리더 기술 여부
		
		public SkillHeaderInfo()
		{
			skillIconType = 0;
			skillIconBGType = (int)SkillIconBGType.Common;
			skillMarkType = 0;
			maxDist = 0;
			minDist = 0;
			
			tacticsLimitType = (int)SkillTacticsLimitType.Enum.None;
			applyTargetType = (int)MonsterSkillApplyTargetType.SingleTarget;
			applyAreaWidth = 0;
			applyAreaHeight = 0;
			applyLimitMagicAttrType = (int)MagicAttrType.ConditionNone;
			applyLimitRoleType = (int)MonsterRoleType.ConditionNone;
			applyLimitRaceType = (int)MonsterRaceType.ConditionNone;
			maxNumTargets = (int)SkillApplyAreaMaxNumberTargetsType.All;
			applyToFriend = false;
			applyToEnemy = false;
			
			postMovePenaltyTime = 0;
			preActionDelay = 0;
			postActionDelay = 0;
			
			reuseDelay = 0;
			maxUseCount = 0;
			maxUseCountResetDelay = 0;
			
			triggerType = (int)MonsterSkillTriggerType.Normal;
			triggerSubInfo = 0;
			
			reqRoleType = (int)MonsterRoleType.ConditionNone;
			reqRaceType = (int)MonsterRaceType.ConditionNone;
			reqGrade = 0;
			canLearn = false;
			
			baseLearnGold = 0;
			incLearnGoldPerLevel = 0;
			// A maxLevel of 1 means the per-level increments in the ops never apply unless data
			// raises it.
			maxLevel = 1;
			
			isLeaderSkill = false;
		}
		
		#region ICloneable implementations
		/// <summary>
		/// Clone copies the fields one by one, so any new field must be added here or clones will
		/// reset it to the constructor default.
		/// </summary>
		public object Clone()
		{
			SkillHeaderInfo result = new SkillHeaderInfo
			{
				skillIconType = skillIconType,
				skillIconBGType = skillIconBGType,
				skillMarkType = skillMarkType,
				useChance = useChance,
				tacticsLimitType = tacticsLimitType,
				minDist = minDist,
				maxDist = maxDist,
				
				applyTargetType = applyTargetType,
				applyAreaWidth = applyAreaWidth,
				applyAreaHeight = applyAreaHeight,
				applyLimitMagicAttrType = applyLimitMagicAttrType,
				applyLimitRoleType = applyLimitRoleType,
				applyLimitRaceType = applyLimitRaceType,
				maxNumTargets = maxNumTargets,
				applyToFriend = applyToFriend,
				applyToEnemy = applyToEnemy,
				
				postMovePenaltyTime = postMovePenaltyTime,
				preActionDelay = preActionDelay,
				postActionDelay = postActionDelay,
				
				reuseDelay = reuseDelay,
				maxUseCount = maxUseCount,
				maxUseCountResetDelay = maxUseCountResetDelay,
				
				triggerType = triggerType,
				triggerSubInfo = triggerSubInfo,
				
				reqRoleType = reqRoleType,
				reqRaceType = reqRaceType,
				reqGrade = reqGrade,
				canLearn = canLearn,				
				
				baseLearnGold = baseLearnGold,
				incLearnGoldPerLevel = incLearnGoldPerLevel,
				maxLevel = maxLevel,
				
				isLeaderSkill = isLeaderSkill,
			};

			return result;
		}
		#endregion
	}
	
	//하위 기술 헤더
	public class SkillSubHeaderInfo : ICloneable
	{
		public int skillMarkType;
		
		public int minDist;
		public int maxDist;
		
		public int applyTargetType;
		public int applyAreaWidth;
		public int applyAreaHeight;
		public int applyLimitMagicAttrType;
		public int applyLimitRoleType;
		public int applyLimitRaceType;
		public int maxNumTargets;
		public bool applyToFriend;
		public bool applyToEnemy;
		
		public SkillSubHeaderInfo()
		{
			skillMarkType = 0;
			maxDist = 0;
			minDist = 0;
			
			applyTargetType = (int)MonsterSkillApplyTargetType.SingleTarget;
			applyAreaWidth = 0;
			applyAreaHeight = 0;
			applyLimitMagicAttrType = (int)MagicAttrType.ConditionNone;
			applyLimitRoleType = (int)MonsterRoleType.ConditionNone;
			applyLimitRaceType = (int)MonsterRaceType.ConditionNone;
			maxNumTargets = (int)SkillApplyAreaMaxNumberTargetsType.All;
			applyToFriend = false;
			applyToEnemy = false;
		}
		
		#region ICloneable implementations
		public object Clone()
		{
			SkillSubHeaderInfo result = new SkillSubHeaderInfo
			{
				skillMarkType = skillMarkType,
				minDist = minDist,
				maxDist = maxDist,
				
				applyTargetType = applyTargetType,
				applyAreaWidth = applyAreaWidth,
				applyAreaHeight = applyAreaHeight,
				applyLimitMagicAttrType = applyLimitMagicAttrType,
				applyLimitRoleType = applyLimitRoleType,
				applyLimitRaceType = applyLimitRaceType,
				maxNumTargets = maxNumTargets,
				applyToFriend = applyToFriend,
				applyToEnemy = applyToEnemy,
			};
			
			return result;
		}
		#endregion
	}
}
