using System;
using System.Collections.Generic;
using Core.BattleHistory;

namespace Core
{
	/// <summary>
	/// A monster in battle, made from a MonsterInfo. It has HP, a position on the world's grid, a
	/// brain for its role, skills, states, an aggro list, action and move delays and its record.
	/// The world calls update once a tick; the brain then decides what the monster does.
	/// </summary>
	public class Monster
	{
		// Distances are allowed this much slack, as SkillManager allows when it executes.
		public const int TargetDistSlack = 5;

		private readonly BattleWorld _world;
		private readonly MonsterTeam _team;
		private readonly MonsterInfo _info;
		private readonly int _id;
		private readonly Brain _brain;
		private readonly SkillManager _skillManager = new SkillManager();
		private readonly StateManager _stateManager = new StateManager();
		private readonly AggroList _aggroList = new AggroList();
		private readonly PersonalRecord _record = new PersonalRecord();

		private Vec2 _pos;
		private bool _isMoving;
		private Vec2 _moveTarget;			// where it is walking to, while _isMoving
		private int _curHp;
		private bool _isDead;
		private bool _isSpawned;
		private int _actionDelayTick;
		private int _movePenaltyDelayTick;
		private int _newTypeIncRate;
		private bool _buffDebuffDirty;

		public Monster(BattleWorld world, MonsterTeam team, MonsterInfo info, int id)
		{
			_world = world;
			_team = team;
			_info = info;
			_id = id;
			_pos = Vec2.Zero;
			_moveTarget = Vec2.Zero;
			_brain = RoleBrain.create(info.roleType);
			_brain.setBody(this);
			_stateManager.init(this);
			_skillManager.init(this);

			int maxHp = info.getMaxHp();
			_curHp = info.getFixedCurHp() > 0 ? Math.Min(info.getFixedCurHp(), maxHp) : maxHp;
		}

		public int getId() { return _id; }
		public string getUid() { return _info._id; }
		public MonsterInfo getInfo() { return _info; }
		public BattleWorld getWorld() { return _world; }
		public MonsterTeam getTeam() { return _team; }
		public int getTeamFlag() { return _team.getTeamFlag(); }
		public Brain getBrain() { return _brain; }
		public Protocol getProtocol() { return _world.getProtocol(); }
		public SkillManager getSkillManager() { return _skillManager; }
		public AggroList getAggroList() { return _aggroList; }
		public PersonalRecord getRecord() { return _record; }
		public Vec2 getPos() { return _pos; }
		public bool isMoving() { return _isMoving; }
		public Vec2 getMoveTarget() { return _moveTarget; }

		public int getCurHp() { return _curHp; }
		public int getMaxHp() { return _info.getMaxHp(); }

		/// <summary>
		/// HP in percent of max HP, 0 to 100.
		/// </summary>
		public int getCurHpRatio()
		{
			int maxHp = getMaxHp();
			if (maxHp <= 0)
			{
				return 0;
			}
			return (int)((long)_curHp * 100 / maxHp);
		}

		public bool isDead() { return _isDead; }
		public bool isSpawned() { return _isSpawned; }
		/// <summary>
		/// Alive but off the field (not yet spawned, or taken out by a member shift).
		/// </summary>
		public bool isDisappeared() { return !_isDead && !_isSpawned; }

		/// <summary>
		/// A monster that is not on the field cannot be targeted or searched.
		/// </summary>
		public bool isInvalidTarget()
		{
			return !_isSpawned;
		}

		public bool isEnemy(Monster other)
		{
			return other.getTeamFlag() != getTeamFlag();
		}

		/// <summary>
		/// Adventurer teams may use only skills marked Hero.
		/// </summary>
		public bool isAdventurer()
		{
			return _team.isAdventurer;
		}

		public void saveNewTypeIncRate(int incRate)
		{
			_newTypeIncRate = incRate;
		}

		// ---- states -------------------------------------------------------------------------
		public bool checkState(int type) { return _stateManager.checkState(type); }
		public bool canAddState(int type) { return _stateManager.canAddState(type); }
		public bool addState(int eventId, int type, Monster invoker, int keepTick) { return _stateManager.addState(eventId, type, invoker, keepTick); }
		public void removeState(int type) { _stateManager.removeState(type); }

		// ---- skills --------------------------------------------------------------------------
		public Skill getSelectedSkill() { return _skillManager.getSelectedSkill(); }
		public bool selectSkill(int markType, bool checkAnd, SkillManager.SkillSelectChecker checker) { return _skillManager.selectSkill(markType, checkAnd, checker); }
		public void unselectSkill() { _skillManager.unselectSkill(); }
		public bool isSkillLaunched() { return _skillManager.isSkillLaunched(); }
		public bool launchSkill(Monster target) { return _skillManager.launchSkill(target); }
		public bool executeSkill() { return _skillManager.executeSkill(); }
		public void cancelLaunchedSkill() { _skillManager.cancelLaunchedSkill(); }
		public Monster getLaunchSkillTarget() { return _skillManager.getLaunchSkillTarget(); }
		public int getCurEventId() { return _skillManager.getCurEventId(); }
		public Monster getCurSkillTarget() { return _brain.getCurSkillTarget(); }

		// ---- delays --------------------------------------------------------------------------
		public int getActionDelayTick() { return _actionDelayTick; }

		public void addActionDelayTick(int tick)
		{
			_actionDelayTick = Math.Max(0, _actionDelayTick + tick);
		}

		public void addMovePenaltyDelayTick(int tick)
		{
			_movePenaltyDelayTick = Math.Max(0, _movePenaltyDelayTick + tick);
		}

		// ---- the field -----------------------------------------------------------------------
		public void spawn(Vec2 pos)
		{
			_pos = pos;
			_isMoving = false;
			_isSpawned = true;
			_world.addCollider(this);
			getProtocol().onMonsterSpawn(this);
		}

		/// <summary>
		/// Takes the monster off the field (it may come back with spawn).
		/// </summary>
		public void despawn()
		{
			if (!_isSpawned)
			{
				return;
			}
			stopActing();
			_isSpawned = false;
			getProtocol().onMonsterDespawn(this);
		}

		public void warpTo(int warpType, Monster invoker, Vec2 pos)
		{
			Vec2 from = _pos;
			_pos = pos;
			_isMoving = false;
			_world.addCollider(this);
			getProtocol().onMonsterWarp(warpType, invoker, this, from, pos);
		}

		private float getMoveSpeedPerTick()
		{
			float speed = _info.getDefaultMoveSpeed();
			if (speed <= 0)
			{
				speed = _world.getCellSize();
			}
			speed = speed * Math.Max(10, 100 + _info.getAbility(MonsterAbilityType.MoveSpdRate)) / 100f;
			return Math.Max(0.5f, speed / Math.Max(1, Global.timeToTick(1000)));
		}

		/// <summary>
		/// Walks one tick toward pos at the monster's speed. True once it stands there; a walking
		/// monster is not a collider, and it becomes one again when it arrives. A move penalty keeps
		/// it where it is.
		/// </summary>
		public bool moveTo(Vec2 pos)
		{
			float dist = _pos.getDist(pos);
			if (dist < 0.01f)
			{
				_isMoving = false;
				_world.addCollider(this);
				return true;
			}
			if (_movePenaltyDelayTick > 0)
			{
				return false;
			}
			float step = getMoveSpeedPerTick();
			if (!_isMoving || _moveTarget.getDist(pos) >= 0.01f)
			{
				_world.removeCollider(this);
				_isMoving = true;
				_moveTarget = pos;
				getProtocol().onMonsterMove(this, _pos, pos, step);
			}
			if (dist <= step)
			{
				_pos = pos;
				_isMoving = false;
				_world.addCollider(this);
				return true;
			}
			_pos = new Vec2(_pos.x + (pos.x - _pos.x) * step / dist, _pos.y + (pos.y - _pos.y) * step / dist);
			return false;
		}

		/// <summary>
		/// The point dist away from here along dir, kept inside the field.
		/// </summary>
		public Vec2 getTargetPosTo(Vec2 dir, int dist)
		{
			float len = Vec2.Zero.getDist(dir);
			if (len < 0.001f)
			{
				return _pos;
			}
			return _world.clampToField(new Vec2(_pos.x + dir.x * dist / len, _pos.y + dir.y * dist / len));
		}

		public bool isTargetPosInDist(Vec2 from, Vec2 to, int minDist, int maxDist)
		{
			float dist = from.getDist(to);
			return dist >= minDist && dist <= maxDist;
		}

		public bool isTargetInDist(Vec2 from, Monster target, int minDist, int maxDist)
		{
			return isTargetPosInDist(from, target.getPos(), minDist, maxDist);
		}

		public bool canLaunchSkillToTargetInCurPos(Skill skill, Monster target)
		{
			SkillHeaderInfo header = skill.getInfo().header;
			if (header.maxDist == 999 || target == this)
			{
				return true;
			}
			return isTargetInDist(_pos, target, header.minDist, header.maxDist + TargetDistSlack);
		}

		/// <summary>
		/// Where to stand to use a skill on oneself: here, unless here overlaps someone.
		/// </summary>
		public bool canMoveForSelf(ref Vec2 outPos)
		{
			if (!_world.isCollide(_pos, _id))
			{
				outPos = _pos;
				return true;
			}
			return _world.getNearestNotCollideAlignPos(_pos, _pos, ref outPos, _world.getCellSize(), _id);
		}

		public bool canMoveForShortDistSkill(Monster target, int maxDist, ref Vec2 outPos)
		{
			return canMoveForLongDistSkill(target.getPos(), 0, maxDist, ref outPos);
		}

		/// <summary>
		/// Where to stand to reach targetPos within minDist..maxDist: here if here will do, else the
		/// nearest free cell that will. False when there is none.
		/// </summary>
		public bool canMoveForLongDistSkill(Vec2 targetPos, int minDist, int maxDist, ref Vec2 outPos)
		{
			if (isTargetPosInDist(_pos, targetPos, minDist, maxDist + TargetDistSlack) && !_world.isCollide(_pos, _id))
			{
				outPos = _pos;
				return true;
			}
			return _world.findStandPos(this, targetPos, minDist, maxDist + TargetDistSlack, ref outPos);
		}

		private Monster findNearestFriend(bool healerOnly, bool withSelf)
		{
			List<Monster> friends = new List<Monster>();
			_world.getAllFriendList(this, ref friends);
			Monster nearest = null;
			float nearestDist = float.MaxValue;
			foreach (Monster mob in friends)
			{
				if (mob == this && !withSelf)
				{
					continue;
				}
				if (healerOnly && !MonsterRoleTypeUtil.isCompatible((MonsterRoleType)mob.getInfo().roleType, MonsterRoleType.Healer))
				{
					continue;
				}
				float dist = _pos.getDist(mob.getPos());
				if (dist < nearestDist)
				{
					nearest = mob;
					nearestDist = dist;
				}
			}
			return nearest;
		}

		public Monster findNearestAlly()
		{
			return findNearestFriend(false, false);
		}

		/// <summary>
		/// The nearest living healer of the team, which may be this monster itself.
		/// </summary>
		public Monster findNearestHealer()
		{
			return findNearestFriend(true, true);
		}

		public MonsterShield findShield(int damageType)
		{
			List<MonsterShield> shields = _info.getShields();
			if (shields == null)
			{
				return null;
			}
			foreach (MonsterShield shield in shields)
			{
				if (shield.canBlock(damageType))
				{
					return shield;
				}
			}
			return null;
		}

		// ---- HP --------------------------------------------------------------------------------
		/// <summary>
		/// Takes damage from attacker (who may be null or the monster itself). realDamage is the
		/// damage before defence. isDot marks damage over time and side effects (poison, reflection,
		/// sacrifice), which do not count as being hit. True when this damage killed the monster.
		/// </summary>
		public bool decreaseHp(Monster attacker, bool isCritical, int damageType, int damage, int realDamage, bool isDot)
		{
			if (_isDead)
			{
				return false;
			}
			damage = Math.Max(0, Math.Min(damage, _curHp));
			_curHp -= damage;
			_record.harm += damage;
			_record.harmNoDef += realDamage;
			if (!isDot)
			{
				_record.hitedCount++;
			}
			if (attacker != null && attacker != this)
			{
				if (isCritical)
				{
					attacker.getRecord().criticalCount++;
				}
				if (isEnemy(attacker))
				{
					attacker.getRecord().damage += damage;
					_aggroList.add(attacker, Math.Max(1, damage));
				}
			}
			_world.onMonsterDamaged(this, attacker, damage);
			_brain.onDamaged(attacker);
			if (_curHp <= 0)
			{
				die(attacker);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Heals up to max HP and returns how much was healed.
		/// </summary>
		public int increaseHp(int amount)
		{
			if (_isDead || amount <= 0)
			{
				return 0;
			}
			int healed = Math.Min(amount, Math.Max(0, getMaxHp() - _curHp));
			_curHp += healed;
			return healed;
		}

		/// <summary>
		/// Drops the skill in hand and leaves the field's colliders (death, despawn).
		/// </summary>
		private void stopActing()
		{
			if (_skillManager.isSkillLaunched())
			{
				_skillManager.cancelLaunchedSkill();
			}
			_skillManager.unselectSkill();
			_isMoving = false;
			_world.removeCollider(this);
		}

		private void die(Monster killer)
		{
			_curHp = 0;
			_isDead = true;
			stopActing();
			_world.onMonsterDie(this, killer);
			_stateManager.clearAll();
		}

		// ---- buffs and debuffs ----------------------------------------------------------------
		public void markBuffDebuffDirty()
		{
			_buffDebuffDirty = true;
		}

		/// <summary>
		/// Tells the protocol the monster's timed buffs and debuffs when they changed.
		/// </summary>
		public void updateBuffDebuff(int k)
		{
			if (k == (int)UpdateBuffDebuff.K.OnlyDirty && !_buffDebuffDirty)
			{
				return;
			}
			_buffDebuffDirty = false;
			Frame frame = Frame.create(-1, this, this, 0);
			frame.updateBuffDebuff = true;
			frame.buffDebuffs = new List<Tuple2>();
			_info.getMutableBuffDebuffList(ref frame.buffDebuffs);
			getProtocol().onMonsterAddBattleFrame(frame);
		}

		// ---- the tick --------------------------------------------------------------------------
		public void onBattleBegin()
		{
			_brain.onBattleBegin();
		}

		/// <summary>
		/// One tick: states and cooldowns run down, timed buffs expire, delays count down, and the
		/// brain thinks.
		/// </summary>
		public void update()
		{
			if (_isDead || !_isSpawned)
			{
				return;
			}
			_stateManager.update();
			_skillManager.update();
			if (_info.updateBuffDebuffByTime())
			{
				_buffDebuffDirty = true;
			}
			updateBuffDebuff((int)UpdateBuffDebuff.K.OnlyDirty);
			if (_actionDelayTick > 0)
			{
				_actionDelayTick--;
				if (_actionDelayTick == 0)
				{
					_brain.onActionDelayReset();
				}
			}
			if (_movePenaltyDelayTick > 0)
			{
				_movePenaltyDelayTick--;
			}
			_brain.think();
		}
	}
}
