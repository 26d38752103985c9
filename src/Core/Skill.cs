using System;
using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	/// <summary>
	/// A skill of a monster in battle: its definition and level, its cooldown (reuseDelay) and use
	/// count (maxUseCount, 0 for no limit, reset maxUseCountResetDelay after the limit is reached),
	/// and the effects of its ops on the targets that SkillManager picked.
	/// </summary>
	public class Skill
	{
		// Chances in percent. Evasion and critical both weigh one side's ability against the other's:
		// equal Agility and Perception give half the cap.
		private const int MaxEvadeChance = 20;
		private const int MaxCriticalChance = 20;

		private int _skillType;
		private int _skillLevel;
		private SkillInfo _info;
		private int _reuseDelayTick;
		private int _useCount;
		private int _useCountResetTick;

		public Skill()
		{
			_skillType = -1;
			_skillLevel = 0;
			_info = null;
		}

		public void init(int skillType, int skillLevel)
		{
			_skillType = skillType;
			_skillLevel = skillLevel;
			_info = BalanceManager.getSkillTable().getInfo(skillType);
			_reuseDelayTick = 0;
			_useCount = 0;
			_useCountResetTick = 0;
		}

		public SkillInfo getInfo() { return _info; }
		public int getSkillType() { return _skillType; }
		public int getSkillLevel() { return _skillLevel; }

		public void update()
		{
			if (_reuseDelayTick > 0)
			{
				_reuseDelayTick--;
			}
			if (_useCountResetTick > 0)
			{
				_useCountResetTick--;
				if (_useCountResetTick == 0)
				{
					_useCount = 0;
				}
			}
		}

		public bool canUse()
		{
			return _info != null && _reuseDelayTick <= 0 && !isOverMaxUseCount();
		}

		public bool isOverMaxUseCount()
		{
			return _info != null && _info.header.maxUseCount > 0 && _useCount >= _info.header.maxUseCount;
		}

		public void useCompleted()
		{
			_useCount++;
			_reuseDelayTick = Global.timeToTick(_info.header.reuseDelay);
			if (isOverMaxUseCount() && _info.header.maxUseCountResetDelay > 0)
			{
				_useCountResetTick = Math.Max(1, Global.timeToTick(_info.header.maxUseCountResetDelay));
			}
		}

		/// <summary>
		/// True when the skill's mark shares any bit with the mask.
		/// </summary>
		public bool checkSkillMarkType(int mask)
		{
			return _info != null && (_info.header.skillMarkType & mask) != 0;
		}

		private static bool isMagicAbility(int abilityType)
		{
			return abilityType == (int)MonsterAbilityType.MagicAtk
				|| abilityType == (int)MonsterAbilityType.AllMagicDamRate
				|| abilityType == (int)MonsterAbilityType.AllMagicResRate
				|| abilityType == (int)MonsterAbilityType.AllMagicResIgnoreRate
				|| abilityType == (int)MonsterAbilityType.AllMagicDamAbsorbRate
				|| abilityType == (int)MonsterAbilityType.AllMagicDamReflectRate;
		}

		public bool hasMagicBuffDebuff()
		{
			foreach (SkillBuffOpInfo op in _info.buffOp)
			{
				if (isMagicAbility(op.abilityType))
				{
					return true;
				}
			}
			foreach (SkillDebuffOpInfo op in _info.debuffOp)
			{
				if (isMagicAbility(op.abilityType))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Debuff ops lower an ability whatever the sign in the data; buff ops raise or lower it as given.
		/// </summary>
		private static int debuffAmount(int amount)
		{
			return -Math.Abs(amount);
		}

		private static bool canApplyAbility(Monster target, int abilityType, int amount, int amountType)
		{
			if (abilityType < 0 || abilityType >= (int)MonsterAbilityType.Max)
			{
				return false;
			}
			return target.getInfo().canApplyBuffDebuff(abilityType, amount, amountType);
		}

		/// <summary>
		/// True when at least one buff or debuff op would take a slot on the target.
		/// </summary>
		public bool canApplyBuffDebuff(Monster caster, Monster target)
		{
			if (target == null || target.isDead())
			{
				return false;
			}
			foreach (SkillBuffOpResult r in _info.buffOp.toResult(caster.getInfo(), _skillLevel))
			{
				if (canApplyAbility(target, r.abilityType, r.amount, r.amountType))
				{
					return true;
				}
			}
			foreach (SkillDebuffOpResult r in _info.debuffOp.toResult(caster.getInfo(), _skillLevel))
			{
				if (canApplyAbility(target, r.abilityType, debuffAmount(r.amount), r.amountType))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Curse ops give the state bits in abnormalStateType. True when one of them can be given.
		/// </summary>
		public bool canApplyCurse(Monster caster, Monster target)
		{
			if (target == null || target.isDead())
			{
				return false;
			}
			foreach (SkillCurseOpInfo op in _info.curseOp)
			{
				if (op.abnormalStateType != 0 && target.canAddState(op.abnormalStateType))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Bless ops cure the state bits in abnormalStateType. True when the target has one of them.
		/// </summary>
		public bool canApplyBless(Monster caster, Monster target)
		{
			if (target == null || target.isDead())
			{
				return false;
			}
			foreach (SkillBlessOpInfo op in _info.blessOp)
			{
				if (findStates(target, op.abnormalStateType) != 0)
				{
					return true;
				}
			}
			return false;
		}

		private static int findStates(Monster target, int mask)
		{
			int found = 0;
			for (int bit = 1; bit > 0 && bit <= mask; bit <<= 1)
			{
				if ((mask & bit) != 0 && target.checkState(bit))
				{
					found |= bit;
				}
			}
			return found;
		}

		private static int chanceOf(int mine, int theirs, int cap)
		{
			if (mine <= 0)
			{
				return 0;
			}
			return cap * mine / (mine + Math.Max(0, theirs));
		}

		/// <summary>
		/// Applies the skill (or its sub-skill) to each target in order, sending one frame per
		/// effect. invoker is what set off a reaction skill, or null. Stops if the caster dies.
		/// </summary>
		public void execute(int eventId, Monster invoker, Monster body, List<Monster> targets, bool isSub)
		{
			SkillResult result = new SkillResult(body.getInfo(), _info, _skillLevel);
			List<SkillDamageOpInfo> damageInfos = isSub ? _info.subDamageOp : _info.damageOp;
			List<SkillWarpOpInfo> warpInfos = isSub ? _info.subWarpOp : _info.warpOp;

			foreach (Monster target in targets)
			{
				if (body.isDead())
				{
					break;
				}
				if (target.isDead() || target.isInvalidTarget())
				{
					continue;
				}
				List<SkillDamageOpResult> damageOps = isSub ? result.subDamageOp : result.damageOp;
				for (int i = 0; i < damageOps.Count && !target.isDead() && !body.isDead(); i++)
				{
					applyDamage(eventId, body, target, damageOps[i], damageInfos[i]);
				}
				if (target.isDead())
				{
					continue;
				}
				applyHeal(eventId, body, target, isSub ? result.subHealOp : result.healOp);
				applyBuffDebuff(eventId, body, target, isSub ? result.subBuffOp : result.buffOp, isSub ? result.subDebuffOp : result.debuffOp);
				applyCurse(eventId, body, target, isSub ? result.subCurseOp : result.curseOp);
				applyBless(eventId, body, target, isSub ? result.subBlessOp : result.blessOp);
				List<SkillWarpOpResult> warpOps = isSub ? result.subWarpOp : result.warpOp;
				for (int i = 0; i < warpOps.Count; i++)
				{
					applyWarp(body, target, warpOps[i], warpInfos[i].movePenaltyDelay);
				}
			}

			foreach (SkillSelfDamageOpResult r in isSub ? result.subSelfDamageOp : result.selfDamageOp)
			{
				if (body.isDead())
				{
					break;
				}
				// -1 is the whole of the caster's HP (a sacrifice).
				int damage = r.damage == -1 ? body.getCurHp() : r.damage;
				if (damage <= 0)
				{
					continue;
				}
				body.decreaseHp(body, false, 0, damage, damage, true);
				Frame frame = Frame.create(eventId, body, body, _skillType);
				frame.flag |= Frame.FlagSelfDamage;
				frame.damage = damage;
				frame.realDamage = damage;
				if (body.isDead())
				{
					frame.flag |= Frame.FlagLastHit;
				}
				body.getProtocol().onMonsterAddBattleFrame(frame);
			}
		}

		private void applyDamage(int eventId, Monster body, Monster target, SkillDamageOpResult op, SkillDamageOpInfo opInfo)
		{
			MonsterInfo atk = body.getInfo();
			MonsterInfo def = target.getInfo();
			MersenneTwister random = body.getWorld().getRandom();
			Frame frame = Frame.create(eventId, body, target, _skillType);
			frame.damageType = op.damageType;
			bool isPhysical = (op.damageType & DamageType.Physical) != 0;

			if (target.isEnemy(body))
			{
				int evadeChance = chanceOf(def.getAbility(MonsterAbilityType.Agility), atk.getAbility(MonsterAbilityType.Perception), MaxEvadeChance);
				if (random.Next(0, 100) < evadeChance)
				{
					frame.flag |= Frame.FlagEvade;
					target.getRecord().evadeCount++;
					target.getProtocol().onMonsterAddBattleFrame(frame);
					target.getSkillManager().selectAndExecuteReactionSkill((int)MonsterSkillTriggerType.OnMiss, body, op.damageType);
					return;
				}
			}

			int damage = op.damage;
			bool isCritical = false;
			if (opInfo.applyCritical)
			{
				int criticalChance = chanceOf(atk.getAbility(MonsterAbilityType.Perception), def.getAbility(MonsterAbilityType.Agility), MaxCriticalChance);
				if (random.Next(0, 100) < criticalChance)
				{
					isCritical = true;
					damage = damage * 3 / 2;
					frame.flag |= Frame.FlagCritical;
				}
			}

			// MonsterSpecialAttrType keeps Weak, Strong and Immune bits for each of the six weapon
			// bits of the damage type: a target weak against it takes half again, one strong
			// against it half, an immune one nothing.
			int specialAttr = def.getSpecialAttrType();
			bool immune = false;
			for (int w = 0; w < 6; w++)
			{
				if ((op.damageType & (1 << w)) == 0)
				{
					continue;
				}
				int bits = (specialAttr >> (3 * w)) & 7;
				if ((bits & 4) != 0)
				{
					immune = true;
				}
				else if ((bits & 1) != 0)
				{
					frame.flag |= Frame.FlagStrongDmg;
				}
				else if ((bits & 2) != 0)
				{
					frame.flag |= Frame.FlagWeakDmg;
				}
			}
			if (immune)
			{
				damage = 0;
				frame.flag |= Frame.FlagImmune;
				frame.flag &= ~(Frame.FlagStrongDmg | Frame.FlagWeakDmg);
			}
			else if (frame.isStrongDmg && !frame.isWeakDmg)
			{
				damage = damage * 3 / 2;
			}
			else if (frame.isWeakDmg && !frame.isStrongDmg)
			{
				damage = damage / 2;
			}
			int realDamage = damage;

			// Defence: physical hits are cut by Defense and the physical defence rate, others by the
			// magic resistance rate; the attacker's ignore rates take off part of those rates.
			int rate;
			if (isPhysical)
			{
				damage = damage * 100 / (100 + Math.Max(0, def.getAbility(MonsterAbilityType.Defense)));
				rate = def.getAbility(MonsterAbilityType.AllPhysicalDefRate) - atk.getAbility(MonsterAbilityType.AllPhysicalDefIgnoreRate);
			}
			else
			{
				rate = def.getAbility(MonsterAbilityType.AllMagicResRate) - atk.getAbility(MonsterAbilityType.AllMagicResIgnoreRate);
			}
			damage -= damage * Math.Min(90, Math.Max(0, rate)) / 100;
			if (!immune)
			{
				damage = Math.Max(1, damage);
			}

			// Absorption turns part of the hit into the defender's HP.
			int absorbRate = def.getAbility(isPhysical ? MonsterAbilityType.AllPhysicalDamAbsorbRate : MonsterAbilityType.AllMagicDamAbsorbRate);
			int absorbed = damage * Math.Min(100, Math.Max(0, absorbRate)) / 100;
			if (absorbed > 0)
			{
				damage -= absorbed;
				sendHeal(eventId, target, target, target.increaseHp(absorbed), Frame.FlagAbsorb);
			}

			MonsterShield shield = target.findShield(op.damageType);
			int toHp = damage;
			if (shield != null && damage > 0)
			{
				int taken = shield.absorb(damage);
				target.getWorld().onShieldDamaged(target, body, taken);
				frame.damageToShield = true;
				frame.shieldIdx = shield.getIndex();
				toHp = damage - taken;
			}
			frame.damage = damage;
			frame.realDamage = realDamage;

			body.getRecord().attackCount++;
			if (MonsterSkillMarkType.isDefaultPhysicalAtkSkillMarkType(_info.header.skillMarkType))
			{
				body.getRecord().defaultAttackCount++;
				body.getRecord().defaultDamage += damage;
			}
			if (target.decreaseHp(body, isCritical, op.damageType, toHp, realDamage, false))
			{
				frame.flag |= Frame.FlagLastHit;
			}
			target.getProtocol().onMonsterAddBattleFrame(frame);

			// Reflection sends part of the hit back to the attacker.
			int reflectRate = def.getAbility(isPhysical ? MonsterAbilityType.AllPhysicalDamReflectRate : MonsterAbilityType.AllMagicDamReflectRate);
			int reflected = damage * Math.Min(100, Math.Max(0, reflectRate)) / 100;
			if (reflected > 0 && !body.isDead() && body != target)
			{
				Frame back = Frame.create(eventId, target, body, _skillType);
				back.flag |= Frame.FlagReflection;
				back.damageType = op.damageType;
				back.damage = reflected;
				back.realDamage = reflected;
				if (body.decreaseHp(target, false, op.damageType, reflected, reflected, true))
				{
					back.flag |= Frame.FlagLastHit;
				}
				body.getProtocol().onMonsterAddBattleFrame(back);
			}

			// Bloodsucking turns part of the hit into the attacker's HP.
			int sucked = damage * Math.Min(100, Math.Max(0, opInfo.bloodsuckingRate)) / 100;
			if (sucked > 0 && !body.isDead())
			{
				sendHeal(eventId, body, body, body.increaseHp(sucked), Frame.FlagBloodsucking);
			}

			if (!target.isDead() && !body.isDead())
			{
				target.getSkillManager().selectAndExecuteReactionSkill((int)MonsterSkillTriggerType.OnDamaged, body, op.damageType);
			}
		}

		private void sendHeal(int eventId, Monster invoker, Monster target, int amount, int flag)
		{
			Frame frame = Frame.create(eventId, invoker, target, _skillType);
			frame.flag |= flag;
			frame.healAmount = amount;
			target.getProtocol().onMonsterAddBattleFrame(frame);
		}

		private void applyHeal(int eventId, Monster body, Monster target, List<SkillHealOpResult> ops)
		{
			foreach (SkillHealOpResult r in ops)
			{
				int healed = target.increaseHp(r.amount);
				body.getRecord().healAmount += healed;
				body.getRecord().healCount++;
				sendHeal(eventId, body, target, healed, Frame.FlagHeal);
			}
		}

		private void applyBuffDebuff(int eventId, Monster body, Monster target, List<SkillBuffOpResult> buffs, List<SkillDebuffOpResult> debuffs)
		{
			int flag = 0;
			foreach (SkillBuffOpResult r in buffs)
			{
				if (target.getInfo().addBuffDebuff(r.abilityType, r.amount, r.amountType, r.keepTime, r.keepType))
				{
					flag |= Frame.FlagBuff;
				}
			}
			foreach (SkillDebuffOpResult r in debuffs)
			{
				if (target.getInfo().addBuffDebuff(r.abilityType, debuffAmount(r.amount), r.amountType, r.keepTime, r.keepType))
				{
					flag |= Frame.FlagDebuff;
				}
			}
			if (flag == 0)
			{
				return;
			}
			if ((flag & Frame.FlagBuff) != 0)
			{
				body.getRecord().buffCount++;
			}
			if ((flag & Frame.FlagDebuff) != 0)
			{
				body.getRecord().debuffCount++;
				if (target.isEnemy(body))
				{
					target.getAggroList().add(body, 1);
				}
			}
			target.markBuffDebuffDirty();
			Frame frame = Frame.create(eventId, body, target, _skillType);
			frame.flag |= flag;
			target.getProtocol().onMonsterAddBattleFrame(frame);
		}

		private void applyCurse(int eventId, Monster body, Monster target, List<SkillCurseOpResult> ops)
		{
			foreach (SkillCurseOpResult r in ops)
			{
				if (r.abnormalStateType == 0 || body.getWorld().getRandom().Next(0, 100) >= r.successChance)
				{
					continue;
				}
				int keepTick = r.keepTime > 0 ? Math.Max(1, Global.timeToTick(r.keepTime)) : -1;
				if (!target.addState(eventId, r.abnormalStateType, body, keepTick))
				{
					continue;
				}
				body.getRecord().curseCount++;
				if (target.isEnemy(body))
				{
					target.getAggroList().add(body, 1);
				}
				Frame frame = Frame.create(eventId, body, target, _skillType);
				frame.flag |= Frame.FlagCurse;
				frame.stateType = r.abnormalStateType;
				target.getProtocol().onMonsterAddBattleFrame(frame);
			}
		}

		private void applyBless(int eventId, Monster body, Monster target, List<SkillBlessOpResult> ops)
		{
			foreach (SkillBlessOpResult r in ops)
			{
				int states = findStates(target, r.abnormalStateType);
				if (states == 0 || body.getWorld().getRandom().Next(0, 100) >= r.successChance)
				{
					continue;
				}
				for (int bit = 1; bit > 0 && bit <= states; bit <<= 1)
				{
					if ((states & bit) != 0)
					{
						target.removeState(bit);
					}
				}
				body.getRecord().blessCount++;
				Frame frame = Frame.create(eventId, body, target, _skillType);
				frame.flag |= Frame.FlagBless;
				frame.stateType = states;
				target.getProtocol().onMonsterAddBattleFrame(frame);
			}
		}

		/// <summary>
		/// Teleport puts the caster on the free cell nearest the target; Push moves the target dist
		/// further from the caster and Pull brings it up to the caster, each onto the nearest free
		/// cell. Other warp types move nobody.
		/// </summary>
		private void applyWarp(Monster body, Monster target, SkillWarpOpResult op, int movePenaltyDelay)
		{
			BattleWorld world = body.getWorld();
			Monster moved = target;
			Vec2 to;
			Vec2 dir = target.getPos() - body.getPos();
			if (op.warpType == MonsterWarpType.Teleport)
			{
				moved = body;
				to = target.getPos();
			}
			else if (op.warpType == MonsterWarpType.Push)
			{
				to = target.getTargetPosTo(dir, op.dist);
			}
			else if (op.warpType == MonsterWarpType.Pull)
			{
				float len = body.getPos().getDist(target.getPos());
				to = body.getTargetPosTo(dir, (int)Math.Min(len, world.getCellSize()));
			}
			else
			{
				return;
			}
			if (moved.isDead() || moved == body && target == body)
			{
				return;
			}
			Vec2 free = to;
			if (!world.getNearestNotCollideAlignPos(moved.getPos(), to, ref free, world.getCellSize(), moved.getId()))
			{
				return;
			}
			moved.warpTo(op.warpType, body, free);
			if (movePenaltyDelay > 0)
			{
				moved.addMovePenaltyDelayTick(Global.timeToTick(movePenaltyDelay));
			}
		}
	}
}
