/*
 * Builds a monster's usable skills from its equipped list and drives them each tick. init puts
 * active skills into a fixed array sorted by use chance and keeps reaction skills in a separate
 * array. update ticks every skill and the shared reaction cooldown. Active skills go through three
 * steps that share the selection index, launch target and event id: selectSkill rolls a skill,
 * launchSkill announces it and adds a pre-action delay, then executeSkill or cancelLaunchedSkill
 * finishes it and resets that shared state. selectAndExecuteReactionSkill skips this cycle and
 * picks, targets and executes a reaction skill at once. Both paths collect targets through
 * getSkillTargetMobs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core {
	/// <summary>
	/// 몬스터의 스킬을 관리합니다.
	/// 
	/// 스킬 타입
	/// 1. 자동 발동 스킬
	/// 2. 반응 스킬 
	/// </summary>
	public class SkillManager {
		private const int LimitActiveSKillCount = 8;			// 최대 능동 스킬 개수
		private const int LimitReAcionSKillCount = 3;		// 최대 반응 스킬 개수

		private Monster _body = null;
		/// <summary>
		/// After init this is sorted by ascending useChance, and only the first _maxActiveSkills
		/// entries are filled.
		/// </summary>
		private Skill[] _activeSkills = new Skill[LimitActiveSKillCount];
		/// <summary>
		/// Holds the reaction-trigger skills in equip order; only the first _maxReactionSkills
		/// entries are valid.
		/// </summary>
		private Skill[] _reactionSkills = new Skill[LimitReAcionSKillCount]; 
		private int _maxActiveSkills = 0;
		private int _maxReactionSkills = 0;
		/// <summary>
		/// Cooldown in ticks shared by all reaction skills. It is set after any reaction skill
		/// fires and counted down in update.
		/// </summary>
		private int _reactionSkillDelay = 0;

		private bool _isSkillLaunched = false;					// 선발된 스킬이 스킬 애니메이션을 플레이중인가
		/// <summary>
		/// Index into _activeSkills chosen by selectSkill, or -1 when nothing is selected.
		/// </summary>
		private int _selectedSkillIdx = -1;
		/// <summary>
		/// Generated at launch and reused for the execute or cancel notification, so all events for
		/// one skill use carry the same id.
		/// </summary>
		private int _curEventId = -1;
		/// <summary>
		/// Saved by launchSkill and consumed by executeSkill.
		/// </summary>
		private Monster _launchSkillTarget = null;

		public SkillManager() {
			_body = null;
			_maxReactionSkills = 0;
			_maxActiveSkills = 0;
			_reactionSkillDelay = 0;
			_isSkillLaunched = false;
			_selectedSkillIdx = -1;
			_curEventId = -1;
			_launchSkillTarget = null;
		}

		public bool isSkillLaunched() {
			return _isSkillLaunched;
		}

		public int getSelectedSkillIdx() {
			return _selectedSkillIdx;
		}

		public int getCurEventId() {
			return _curEventId;
		}

		public Monster getLaunchSkillTarget() {
			return _launchSkillTarget;
		}

		/// <summary>
		/// Must run before update or any selection. It resets the counts and all selection state,
		/// so calling it again rebuilds both skill lists from the monster's equipped skills.
		/// </summary>
		public void init(Monster body) {
			_body = body;

			List<Tuple2> skills = _body.getInfo().getEquipSkills();
			List<Skill> activeSkills = new List<Skill>();
			_maxReactionSkills = 0;
			_maxActiveSkills = 0;
			_reactionSkillDelay = 0;
			_isSkillLaunched = false;
			_selectedSkillIdx = -1;
			_curEventId = -1;
			_launchSkillTarget = null;

			// Chooses which tactics limit excludes a skill. By default, skills limited to
			// Aggressive are dropped; at aggression step 4, those limited to Defensive are dropped
			// instead.
			SkillTacticsLimitType.Enum agro = SkillTacticsLimitType.Enum.Aggressive;
			if(_body.getInfo().getTacticsAggressionStep() == 4) {
				agro = SkillTacticsLimitType.Enum.Defensive;
			}

			// 스킬 분류
			for(int i=0; i<skills.Count; i++) {
				Skill newSkill = new Skill();
				newSkill.init(skills[i].x, skills[i].y);
				if(newSkill.getInfo() == null) {
					continue;
				}
				if(newSkill.getInfo().header.tacticsLimitType == (int)agro) {
					continue;
				}

				// Skills marked UnGroupSkill go into neither list. Reaction skills fill the fixed
				// array in equip order, and the rest are collected for sorting.
				if(Global.checkType(newSkill.getInfo().header.skillMarkType, (int)MonsterSkillMarkType.UnGroupSkill) == false) {
					if(isReactionSkill(newSkill.getInfo())) {
						_reactionSkills[_maxReactionSkills] = newSkill;
						_maxReactionSkills++;
					} else {
						activeSkills.Add(newSkill);
					}
				}
			}

			// 사용 확률 기준으로 정렬

			while(activeSkills.Count > 0) {
				// Each pass takes the skill with the lowest useChance and appends it. max starts
				// at 100 and only moves down, and on a tie the later skill wins. Example: chances
				// 50, 20 and 80 are stored as 20, 50, 80.
				int max = 100;
				Skill highSkill = null;
				foreach(Skill skill in activeSkills) {
					if(skill.getInfo() == null) {
						continue;
					}
					if(max >= skill.getInfo().header.useChance) {
						max = skill.getInfo().header.useChance;
						highSkill = skill;
					}
				}

				if(highSkill != null) {
					// Stores a fresh Skill built from the same type and level, not the instance
					// that was sorted.
					_activeSkills[_maxActiveSkills] = new Skill();
					_activeSkills[_maxActiveSkills].init(highSkill.getSkillType(),highSkill.getSkillLevel());
					_maxActiveSkills++;
					activeSkills.Remove(highSkill);
				}
			}

			_selectedSkillIdx = -1;
		}

		/// <summary>
		/// Called each tick. Each active and reaction skill advances its own timers, then the
		/// shared reaction cooldown counts down toward zero.
		/// </summary>
		public void update() {
			for(int i=0; i<_maxActiveSkills; i++) {
				_activeSkills[i].update();
			}

			for(int i=0; i<_maxReactionSkills; i++) {
				_reactionSkills[i].update();
			}

			if(_reactionSkillDelay > 0) {
				_reactionSkillDelay--;
			}
		}

		public bool hasSelectedSkill() {
			if(_selectedSkillIdx == -1) {
				return false;
			} else {
				return true;
			}
		}

		public Skill getSelectedSkill() {
			if(_selectedSkillIdx == -1) {
				return null;
			}

			return _activeSkills[_selectedSkillIdx];
		}

		/// <summary>
		/// Returns the first active skill, in ascending-chance order, whose mark type shares any
		/// bit with markType, or null if there is none.
		/// </summary>
		public Skill findSkill(int markType) {
			for(int i=0; i<_maxActiveSkills; i++) {
				if((_activeSkills[i].getInfo().header.skillMarkType & markType) != 0) {
					return _activeSkills[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false as soon as one matching skill is still under its use count. Returns true
		/// when all matching skills are over it, and also when none match.
		/// </summary>
		public bool isOverMaxUseCount(int markType) {
			for(int i=0; i<_maxActiveSkills; i++) {
				if((_activeSkills[i].getInfo().header.skillMarkType & markType) != 0) {
					if(_activeSkills[i].isOverMaxUseCount() == false) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Lets the caller veto a skill after its chance roll has passed.
		/// </summary>
		public interface SkillSelectChecker {
			bool canSelectSkill(Skill skill);
		}

		/// <summary>
		/// Walks active skills in ascending-chance order and selects the first one that meets all
		/// of these: it is usable, it passes the Hero filter for adventurers, it matches markType
		/// (through Global.checkType when checkAnd is set, otherwise Global.checkTypeOr), its
		/// trigger does not block it, it wins its roll and the checker accepts it. If none
		/// qualifies, it returns false and leaves the selection unchanged.
		/// </summary>
		public bool selectSkill(int markType, bool checkAnd, SkillSelectChecker checker) {
			for(int i=0; i<_maxActiveSkills; i++) {
				if(_activeSkills[i].canUse()) {
					if(_body.isAdventurer()) {
						if(!Global.checkType(_activeSkills[i].getInfo().header.skillMarkType, (int)MonsterSkillMarkType.Hero)) {
							continue;
						}
					}

					if(checkAnd) {
						if(Global.checkType(_activeSkills[i].getInfo().header.skillMarkType, markType) == false) {
							continue;
						}
					} else {
						if(Global.checkTypeOr(_activeSkills[i].getInfo().header.skillMarkType, markType) == false) {
							continue;
						}
					}

					// triggerRes true means the trigger blocks the skill. OnHpIsOver blocks while
					// the HP ratio is below triggerSubInfo, OnHpIsUnder blocks while it is above,
					// and OnNewType blocks while state 262144 is absent. Other trigger types never
					// block.
					int triggerType = _activeSkills[i].getInfo().header.triggerType;
					int triggerSubInfo = _activeSkills[i].getInfo().header.triggerSubInfo;
					bool triggerRes = false;

					switch((MonsterSkillTriggerType)triggerType) {
					case MonsterSkillTriggerType.OnHpIsOver:
						{		
							if(_body.getCurHpRatio() < triggerSubInfo) {
								triggerRes = true;
							}
						}
						break;
					case MonsterSkillTriggerType.OnHpIsUnder:
						{
							if(_body.getCurHpRatio() > triggerSubInfo) {
								triggerRes = true;
							}
						}
						break;
					case MonsterSkillTriggerType.OnNewType:
						{
							if(_body.checkState(262144) == false) {
								triggerRes = true;
							}
						}
						break;
					}

					if(triggerRes) {
						continue;
					}

					// useChance is scaled by 10 and compared with a roll from 1 to 999, because
					// Next excludes its upper bound. Example: useChance 30 gives chance 300, so
					// the skill passes on rolls of 300 or less; a useChance of 100 or more always
					// passes.
					int chance = (int)_activeSkills[i].getInfo().header.useChance*10;
					int rand = _body.getWorld().getRandom().Next(1, 1000);
					// The checker is consulted only after the roll has passed.
					if(rand <= chance && checker.canSelectSkill(_activeSkills[i])) {
						_selectedSkillIdx = i;
						return true;
					}
				}
			}
			return false;
		}

		public void unselectSkill() {
			_selectedSkillIdx = -1;
		}

		/// <summary>
		/// On success, remembers the target for executeSkill. On failure, drops the selection, so
		/// selectSkill must run again.
		/// </summary>
		public bool launchSkill(Monster target) {
			bool result = launchSkill_internal(target);

			if(result) {
				_isSkillLaunched = true;
				_launchSkillTarget = target;
			} else {
				// 선택된 스킬은 취소해주기
				_isSkillLaunched = false;
				_selectedSkillIdx = -1;
				_launchSkillTarget = null;
			}

			return result;
		}

		/// <summary>
		/// Reads the mark type before running, then clears the launch state whether execution
		/// succeeded or not. A failure is reported to the protocol as a cancel under the launch
		/// event id.
		/// </summary>
		public bool executeSkill() {
			int skillMarkType = 0;
			if(getSelectedSkill() != null) {
				skillMarkType = getSelectedSkill().getInfo().header.skillMarkType;
			}

			bool result = executeSkill_internal(_launchSkillTarget);
			if(result == false) {
				_body.getProtocol().onMonsterCancelSkill(_curEventId, _body);
			}

			// 버프스킬인 경우는 버프디버프 정보 업데이트
			if((skillMarkType & (int)MonsterSkillMarkType.BuffDebuff) != 0) {
				_body.updateBuffDebuff((int)UpdateBuffDebuff.K.OnlyDirty);
			}

			_isSkillLaunched = false;
			_selectedSkillIdx = -1;
			_curEventId = -1;
			_launchSkillTarget = null;
			return result;
		}

		/// <summary>
		/// Does nothing unless a launch succeeded. Otherwise it sends the cancel event and
		/// subtracts the same pre-action delay that launchSkill_internal added.
		/// </summary>
		public void cancelLaunchedSkill() {
			if(_isSkillLaunched == false) {
				return;
			}

			_body.getProtocol().onMonsterCancelSkill(_curEventId, _body);
			SkillInfo info = _body.getSelectedSkill().getInfo();
			if(info != null) {
				_body.addActionDelayTick(-Global.timeToTick(getSelectedSkill().getInfo().header.preActionDelay));	
			}

			_isSkillLaunched = false;
			_selectedSkillIdx = -1;
			_curEventId = -1;
			_launchSkillTarget = null;
		}

		/// <summary>
		/// Fails when there is no selected skill with info, or when the world reports the body as
		/// colliding. Otherwise it registers the body as a collider, adds the pre-action delay,
		/// generates the event id shared with the later execute or cancel, and announces the launch
		/// toward the target's position.
		/// </summary>
		private bool launchSkill_internal(Monster target) {
			if(getSelectedSkill() == null) {
				return false;
			}

			SkillInfo skillInfo = getSelectedSkill().getInfo();
			if(skillInfo == null) {
				return false;
			}

			if(_body.getWorld().isCollide(_body)) {
				return false;
			}
			_body.getWorld().addCollider(_body);
			_body.addActionDelayTick(Global.timeToTick(skillInfo.header.preActionDelay));
			_curEventId = Frame.EventIdGenerator.generate();
			_body.getProtocol().onMonsterLaunchSkill(_curEventId,
							getSelectedSkill().getSkillType(),
							skillInfo.header.skillMarkType,
							_body,
							target.getPos());

			return true;
		}

		/// <summary>
		/// Re-checks collision and resolves targets at execution time, and fails when the main
		/// target list is empty. On success it announces execution, adds postMovePenaltyTime as
		/// both move delay and action delay, and marks the skill used. It then applies the skill to
		/// the main targets and, if there are any, to the sub-header targets with the last argument
		/// set to true.
		/// </summary>
		private bool executeSkill_internal(Monster target) {
			if(getSelectedSkill() == null) {
				return false;
			}

			if(_body.getWorld().isCollide(_body)) {
				return false;
			}

			SkillInfo skillInfo = getSelectedSkill().getInfo();
			if(skillInfo == null) {
				return false;
			}

			List<Monster> mobs = new List<Monster>();
			List<Monster> subMobs = new List<Monster>();
			getSkillTargetMobs(skillInfo, target, ref mobs, ref subMobs);
			if(mobs.Count == 0) {
				return false;
			}

			_body.getProtocol().onMonsterExecuteSkill(_curEventId,
							_body,
							target.getPos(),
							_body.getPos(),
							skillInfo.header.applyTargetType,
							skillInfo.header.applyAreaWidth,
							skillInfo.header.applyAreaHeight);
			_body.addMovePenaltyDelayTick(Global.timeToTick(skillInfo.header.postMovePenaltyTime));
			_body.addActionDelayTick(Global.timeToTick(skillInfo.header.postMovePenaltyTime));

			getSelectedSkill().useCompleted();
			_isSkillLaunched = false;
			getSelectedSkill().execute(_curEventId, null, _body, mobs, false);
			if(subMobs.Count > 0) {
				getSelectedSkill().execute(_curEventId, null, _body, subMobs, true);
			}
			return true;
		}

		/// <summary>
		/// Searches may include the caster itself only when the mark type has CanTargetSelf.
		/// </summary>
		private int getSkillTargetSearchOption(int skillMarkType) {
			if(Global.checkType(skillMarkType, (int)MonsterSkillMarkType.CanTargetSelf)) {
				return (int)GET_TARGET_OPTION.CanSelfTarget;
			}



			return (int)GET_TARGET_OPTION.Normal;
		}

		/// <summary>
		/// Fills the main list from the skill header around firstTarget. Fills the sub list from
		/// the first sub-header with no first target; any later sub-headers are not used here.
		/// </summary>
		private void getSkillTargetMobs(SkillInfo skillInfo, Monster firstTarget, ref List<Monster> outTargetMobs, ref List<Monster> outSubTargetMobs) {
			getSkillTargetMobs(skillInfo.header.maxDist,
				skillInfo.header.maxNumTargets,
				skillInfo.header.skillMarkType,
				skillInfo.header.applyTargetType,
				skillInfo.header.applyAreaWidth,
				skillInfo.header.applyAreaHeight,
				skillInfo.header.applyLimitMagicAttrType,
				skillInfo.header.applyLimitRoleType,
				skillInfo.header.applyLimitRaceType,
				skillInfo.header.applyToFriend,
				skillInfo.header.applyToEnemy,
				firstTarget,
				ref outTargetMobs);

			if(skillInfo.subHeader.Count > 0) {
				getSkillTargetMobs(skillInfo.subHeader[0].maxDist,
					skillInfo.subHeader[0].maxNumTargets,
					skillInfo.subHeader[0].skillMarkType,
					skillInfo.subHeader[0].applyTargetType,
					skillInfo.subHeader[0].applyAreaWidth,
					skillInfo.subHeader[0].applyAreaHeight,
					skillInfo.subHeader[0].applyLimitMagicAttrType,
					skillInfo.subHeader[0].applyLimitRoleType,
					skillInfo.subHeader[0].applyLimitRaceType,
					skillInfo.subHeader[0].applyToFriend,
					skillInfo.subHeader[0].applyToEnemy,
					null,
					ref outSubTargetMobs);
			}
		}

		/// <summary>
		/// Clears targetMobs and refills it in four steps. It validates firstTarget, collects
		/// candidates by applyTargetType, drops candidates that fail the magic attribute, role and
		/// race limits, then trims the list to maxNumTargets by random choice while keeping
		/// firstTarget.
		/// </summary>
		private void getSkillTargetMobs(int maxDist,
								int maxNumTargets,
								int markType,
								int applyTargetType,
								int applyAreaWidth,
								int applyAreaHeight,
								int applyLimitMagicAttrType,
								int applyLimitRoleType,
								int applyLimitRaceType,
								bool applyToFriend,
								bool applyToEnemy,
								Monster firstTarget,
								ref List<Monster> targetMobs) {
			targetMobs.Clear();

			int numMobs = maxNumTargets;

			int searchOption = getSkillTargetSearchOption(markType);
			// Range slack added to maxDist: 5 by default, 2.5 cells for NearCell3 and half a cell
			// for NearCell1. NearCell3 wins if both are set. Example: a cell size of 40 gives 100
			// or 20.
			int allowSkillTargetableDistOffset = 5;

			// 사용 가능한 스킬의 dist를 맵의 CellSize를 반영해서 정함
			int cellSize = _body.getWorld().getCellSize();
			if(Global.checkType(markType, (int)MonsterSkillMarkType.NearCell3) == true) {
				allowSkillTargetableDistOffset = cellSize * 2 + cellSize / 2;	// 2.5칸
			} else if(Global.checkType(markType, (int)MonsterSkillMarkType.NearCell1) == true) {
				allowSkillTargetableDistOffset = cellSize / 2;						// 0.5칸
			}

			// A first target that is dead or invalid yields no targets. So does one beyond maxDist
			// plus slack, unless the skill can target all or all enemies.
			if(firstTarget != null) {
				if(firstTarget.isDead() || firstTarget.isInvalidTarget()) {
					return;
				}

				if(Global.checkType(markType, (int)MonsterSkillMarkType.CanTargetAll) == false && 
					Global.checkType(markType, (int)MonsterSkillMarkType.CanTargetEnemyAll) == false &&
					_body.isTargetPosInDist(_body.getPos(), firstTarget.getPos(), 0, maxDist + allowSkillTargetableDistOffset) == false) {
					return;
				}
			}

			// 스킬 대상 지정
			switch((MonsterSkillApplyTargetType)applyTargetType) {

			case MonsterSkillApplyTargetType.ToSelf:
				targetMobs.Add(_body);
				break;

			case MonsterSkillApplyTargetType.AllTarget:
				if(applyToFriend) {
					_body.getWorld().getAllFriendList(_body, ref targetMobs);
				}
				if(applyToEnemy) {
					_body.getWorld().getAllEnemyList(_body, ref targetMobs);
				}
				break;

			// Forces the cap to one. With a first target, that target is taken only if its side
			// matches applyToFriend or applyToEnemy. Without one, every friend and/or enemy in
			// range is gathered, and the final trim picks one at random.
			case MonsterSkillApplyTargetType.SingleTarget:
				{
					numMobs = 1;

					if (firstTarget != null) {
						if (applyToFriend && !firstTarget.isEnemy(_body)) {
							targetMobs.Add(firstTarget);
						} else if (applyToEnemy && firstTarget.isEnemy(_body)) {
							targetMobs.Add(firstTarget);
						}
					} else {
						if (applyToFriend) {
							_body.getWorld().getFriendListInRange(_body, _body.getPos(), maxDist + allowSkillTargetableDistOffset, ref targetMobs, null, searchOption, 9999, -1);
						}
						if (applyToEnemy) {
							_body.getWorld().getEnemyListInRange(_body, _body.getPos(), maxDist + allowSkillTargetableDistOffset, ref targetMobs, null, searchOption, 9999, -1);
						}
					}
				}
				break;

			case MonsterSkillApplyTargetType.MultiTargetInDist:
				{
					if(applyToFriend) {
						_body.getWorld().getFriendListInRange(_body, _body.getPos(), maxDist + allowSkillTargetableDistOffset, ref targetMobs, firstTarget, searchOption, 9999, -1);
					}
					if(applyToEnemy) {
						_body.getWorld().getEnemyListInRange(_body, _body.getPos(), maxDist + allowSkillTargetableDistOffset, ref targetMobs, firstTarget, searchOption, 9999, -1);
					}
				}
				break;

			// Searches a circle of radius applyAreaWidth around the first target. Only friends are
			// searched when applyToFriend is set, and enemies only otherwise. Nothing is gathered
			// without a first target.
			case MonsterSkillApplyTargetType.MultiTargetInCircleOfDest:
				{
					if(firstTarget != null) {
						if(applyToFriend) {
							_body.getWorld().getFriendListInRange(_body, firstTarget.getPos(), applyAreaWidth, ref targetMobs, firstTarget, searchOption, 9999, -1);
						} else if(applyToEnemy) {
							_body.getWorld().getEnemyListInRange(_body, firstTarget.getPos(), applyAreaWidth, ref targetMobs, firstTarget, searchOption, 9999, -1);
						}
					}
				}
				break;

			// Uses the same circle rule as above, but centred on the caster, so it needs no first
			// target.
			case MonsterSkillApplyTargetType.MultiTargetInCircleOfSelf:
				{
					if(applyToFriend) {
						_body.getWorld().getFriendListInRange(_body, _body.getPos(), applyAreaWidth, ref targetMobs, firstTarget, searchOption, 9999, -1);
					} else if(applyToEnemy) {
						_body.getWorld().getEnemyListInRange(_body, _body.getPos(), applyAreaWidth, ref targetMobs, firstTarget, searchOption, 9999, -1);
					}
				}
				break;

			// Searches a box that starts at the caster, points toward the first target and is
			// sized by applyAreaWidth and applyAreaHeight. Both friends and enemies can be added.
			case MonsterSkillApplyTargetType.MultiTargetInBoxOfSelf:
				{
					if(firstTarget != null) {
						Vec2 dir = firstTarget.getPos() - _body.getPos();
						if(applyToFriend) {
							_body.getWorld().getFriendListInBox(_body, _body.getPos(), dir, applyAreaWidth, applyAreaHeight, ref targetMobs, firstTarget, searchOption);
						}

						if(applyToEnemy) {
							_body.getWorld().getEnemyListInBox(_body, _body.getPos(), dir, applyAreaWidth, applyAreaHeight, ref targetMobs, firstTarget, searchOption);
						}
					}
				}
				break;

			// Uses the same box shape, but placed at the first target's position and still
			// pointing along the caster-to-target direction.
			case MonsterSkillApplyTargetType.MultiTargetInBoxOfDest:
				{
					if(firstTarget != null) {
						Vec2 dir = firstTarget.getPos() - _body.getPos();
						if(applyToFriend) {
							_body.getWorld().getFriendListInBox(_body, firstTarget.getPos(), dir, applyAreaWidth, applyAreaHeight, ref targetMobs, firstTarget, searchOption);
						}
						if(applyToEnemy) {
							_body.getWorld().getEnemyListInBox(_body, firstTarget.getPos(), dir, applyAreaWidth, applyAreaHeight, ref targetMobs, firstTarget, searchOption);
						}
					}
				}
				break;
			    
			// Considers all enemies, optionally filtered by role through the MainTankTarget,
			// AtttackerTarget or SupportTarget mark. These are checked in that order and only the
			// first match applies. Enemies already focused on this caster, by highest aggro or
			// current skill target, are held back, and the rest become targets first.
			case MonsterSkillApplyTargetType.AngerTarget:
				{
					List<Monster> table1 = new List<Monster>();
					_body.getWorld().getAllEnemyList(_body, ref table1);
					List<Monster> angerTable = new List<Monster>();

					for(int i=0; i<table1.Count; i++) {

						// 우선적으로 선출되는 클래스의 타입 체크
						if(Global.checkType(markType, (int)MonsterSkillMarkType.MainTankTarget)) {
							int roleTypeEnum = (int)table1[i].getInfo().roleType;
							if(roleTypeEnum == (int)MonsterRoleType.AggroAtk ||
								roleTypeEnum == (int)MonsterRoleType.AggroSpt ||
								roleTypeEnum == (int)MonsterRoleType.DebuffAtk ||
								roleTypeEnum == (int)MonsterRoleType.BuffSpt	) {
								continue;
							}
						}
						else if(Global.checkType(markType, (int)MonsterSkillMarkType.AtttackerTarget)) {
							int roleType = (int)table1[i].getInfo().roleType;
							if(roleType != (int)MonsterRoleType.AggroAtk && 
								roleType != (int)MonsterRoleType.DebuffAtk) {
								continue;
							}
						}
						else if(Global.checkType(markType, (int)MonsterSkillMarkType.SupportTarget)) {
							int roleType = (int)table1[i].getInfo().roleType;
							if(roleType != (int)MonsterRoleType.AggroSpt &&
								roleType != (int)MonsterRoleType.BuffSpt) {
								continue;
							}
						}

						// Enemies with state 256 are never chosen.
						if(table1[i].checkState(256)) {
							continue;
						}

						if(table1[i].getAggroList().getHighestAggroMob(null) == _body || 
							table1[i].getCurSkillTarget() == _body) {
							angerTable.Add(table1[i]);

						} else {
							targetMobs.Add(table1[i]);
						}
					}

					// 분노 스킬타겟 원했던 숫자보다 후보가 더 적을 때는 분노 스킬 타겟 추가
					int count = targetMobs.Count;
					// Held-back enemies only fill the shortfall. Example: with a cap of 3, one
					// other enemy and four held back, the first two held back are added. A cap of
					// -1 adds none here.
					if(count < numMobs) {
						int dif = numMobs - count;
						int angerCount = angerTable.Count;
						for(int i=0; i<dif; i++) {
							if(i >= angerCount) {
								continue;
							}
							targetMobs.Add(angerTable[i]);
						}
					}
				}
				break;
			}

			// Each filter iterates a copy, so entries can be removed from targetMobs inside the
			// loop. The filters apply to every target type, including ToSelf. A target survives
			// this first filter only if its magic attribute shares a bit with
			// applyLimitMagicAttrType.
			foreach(var targetMob in targetMobs.ToList()) {
				if((targetMob.getInfo().getMagicAttrType() & applyLimitMagicAttrType) == 0) {
					targetMobs.Remove(targetMob);
				}
			}

			foreach(var targetMob in targetMobs.ToList()) {
				if(!MonsterRoleTypeUtil.isCompatible((MonsterRoleType)targetMob.getInfo().roleType, (MonsterRoleType)applyLimitRoleType)) {
					targetMobs.Remove(targetMob);
				}
			}

			foreach(var targetMob in targetMobs.ToList()) {
				if(!MonsterRaceTypeUtil.isCompatible(targetMob.getInfo().raceType, applyLimitRaceType)) {
					targetMobs.Remove(targetMob);
				}
			}

			// 최대 숫자 조정
			if(numMobs == -1 ||
				targetMobs.Count <= numMobs) {
				return;
			}

			// shuffle
			Monster[] container = targetMobs.ToArray();
			int n = container.Length;
			for(int i=n-1; i > 0; i--) {
				int rand = _body.getWorld().getRandom().Next() % (i + 1);
				Monster changeMob = container[i];
				container[i] = container[rand];
				container[rand] = changeMob;
			}

			targetMobs.Clear();
			// The first target is always placed first, then shuffled candidates other than it fill
			// the list up to the cap. Example: a cap of 3, first target A and shuffled [C, A, D,
			// B] give A, C, D.
			if(firstTarget != null) {
				targetMobs.Add(firstTarget);
			}

			int counter = 0;
			while(targetMobs.Count != numMobs) {
				if(container[counter] != firstTarget) {
					targetMobs.Add(container[counter]);
				}
				counter++;
			}
		}

		/// <summary>
		/// Relies on the trigger types from OnDamaged to OnMiss being contiguous in
		/// MonsterSkillTriggerType; any value in that inclusive range counts as a reaction.
		/// </summary>
		private bool isReactionSkill(SkillInfo info) {
			if(info.header.triggerType >= (int)MonsterSkillTriggerType.OnDamaged &&
				info.header.triggerType <= (int)MonsterSkillTriggerType.OnMiss) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fires at most one reaction skill whose triggerType equals the given one, trying them in
		/// equip order. The first skill that passes every check runs immediately, without the
		/// launch/execute cycle, and invoker serves as the first target when targets are collected.
		/// </summary>
		public bool selectAndExecuteReactionSkill(int triggerType, Monster invoker, int damageType) {

			if(_reactionSkillDelay > 0) {
				return false;
			}

			// 반응 스킬에 대한 반응 스킬은 발동되지 않습니다. 그렇게 하지 않으면 무한 콤보가 가능합니다.
			if(invoker != null && invoker.getSelectedSkill() != null && isReactionSkill(invoker.getSelectedSkill().getInfo())) {
				return false;
			}

			for(int i=0; i<_maxReactionSkills; i++) {
				if(_reactionSkills[i].canUse()) {
					if(_body.isAdventurer()) {
						if(!Global.checkType(_reactionSkills[i].getInfo().header.skillMarkType, (int)MonsterSkillMarkType.Hero)) {
							continue;
						}
					}

					if(_reactionSkills[i].getInfo().header.triggerType == triggerType) {
						// 트리거 서브 타입 점검
						bool canTrigger = true;
						int triggerSubInfo = _reactionSkills[i].getInfo().header.triggerSubInfo;

						switch((MonsterSkillTriggerType)triggerType) {
						// For OnDamaged, the skill fires only if damageType shares a bit with
						// triggerSubInfo. Other trigger types need no sub check.
						case MonsterSkillTriggerType.OnDamaged:
							{
								if((damageType & triggerSubInfo) == 0) {
									canTrigger = false;
									break;
								}
							}
							break;
						}

						if(canTrigger == false) {
							continue;
						}
						
						// 확률 체크
						int chance = (int)_reactionSkills[i].getInfo().header.useChance*10;
						int rand = _body.getWorld().getRandom().Next(1, 1000);
						if(rand <= chance) {

							// 타겟 선정

							List<Monster> mobs = new List<Monster>();
							List<Monster> subMobs = new List<Monster>();
							getSkillTargetMobs(_reactionSkills[i].getInfo(), invoker, ref mobs, ref subMobs);
							if(mobs.Count == 0) {
								continue;
							}

							// 타겟 점검 (없을 수 있음)
							// 예 : 주기적인 스킬

							for(int j=0; j<mobs.Count; j++) {
								if(Global.checkType(_reactionSkills[i].getInfo().header.skillMarkType, (int)MonsterSkillMarkType.Effect_Curse)) {
									if(!_reactionSkills[i].canApplyCurse(_body, mobs[j])) {
										continue;
									}
								} 
								if((_reactionSkills[i].getInfo().header.skillMarkType &
									((int)MonsterSkillMarkType.Effect_Buff | (int)MonsterSkillMarkType.Effect_DeBuff)) != 0) {
									if(!_reactionSkills[i].canApplyBuffDebuff(_body, mobs[j])) {
										continue;
									}
								}
								if(Global.checkType(_reactionSkills[i].getInfo().header.skillMarkType, (int)MonsterSkillMarkType.Effect_Bless)) {
									if(!_reactionSkills[i].canApplyBless(_body, mobs[j])) {
										continue;
									}
								}
							}
					
							// The first collected target's position is used for both the launch
							// and the execute events, which are sent back to back under one event
							// id.
							Vec2 targetPos = mobs[0].getPos();
							int eventId = Frame.EventIdGenerator.generate();
							_body.getProtocol().onMonsterLaunchSkill(eventId,
								_reactionSkills[i].getSkillType(),
								_reactionSkills[i].getInfo().header.skillMarkType,
								_body,
								targetPos);

							_body.getProtocol().onMonsterExecuteSkill(eventId,
								_body,
								targetPos,
								_body.getPos(),
								_reactionSkills[i].getInfo().header.applyTargetType,
								_reactionSkills[i].getInfo().header.applyAreaWidth,
								_reactionSkills[i].getInfo().header.applyAreaHeight);

							_reactionSkills[i].execute(eventId, invoker, _body, mobs, false);
							if(subMobs.Count > 0) {
								_reactionSkills[i].execute(eventId, invoker, _body, subMobs, true);
							}

							if(_reactionSkills[i].getInfo().header.postMovePenaltyTime > 0) {
								_body.addMovePenaltyDelayTick(Global.timeToTick(_reactionSkills[i].getInfo().header.postMovePenaltyTime));
							}
							_reactionSkills[i].useCompleted();

							// 반응스킬은 1500밀리초 안에 한 번만 발동
							_reactionSkillDelay = Global.timeToTick(1500);

							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
