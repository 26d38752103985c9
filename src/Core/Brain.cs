/*
 * Decides each tick what one monster does. The owning monster calls think every tick. think
 * applies poison damage and anger upkeep. It then stops early for frozen, stun, a pending launched
 * skill, fear flight, a retreat or a new-type roll. Otherwise the subclass's doThink selects a
 * skill, and this class picks a target, checks that the skill is worth using, moves and launches.
 * State hooks (onStateAdded, onStateRemoved, onDamaged) feed the per-battle fields these steps
 * read, and onBattleBegin clears them. Nested filter classes plug into one shared target search,
 * each supplying a validity test and a running-best comparison carried through two ref integers.
 */
using System.Collections.Generic;

namespace Core
{
    //몬스터 뇌.
    //몬스터가 생성될때 자기 역할타입에 맞는 뇌를 붙여준다.
    //몬스터는 틱마다 뇌의 업데이트 함수를 호출해준다.
    //뇌는 그 몬스터가 이동하고 스킬을 사용할지 여부를 판단한다.
    public abstract class Brain
    {
        /// <summary>
        /// HealTargetFilter rejects any candidate whose current HP ratio is at or above this value.
        /// With 80, a monster at 79 can be chosen for healing and one at 80 cannot.
        /// </summary>
        public const int HealHpRatio = 80;
        public const int HealTargetWeightByHp = 15000;
        public const int BuffTargetWeightByRole = 6400;

        //생성시 최초 셋팅 시점부터 자기가 진단하는 몬스터가 없어지는 시점까지 
        //데이터를 최대한 유지해야한다.
        protected Monster _body; //자기가 진단하는 몬스터.

        //아래 데이터는 회복이나 광폭화가 발동하면 초기화 시켜줘야한다.
        private int _fearAccumCnt; //진단중인 몬스터의 공포축적 횟수.
        private Vec2 _lastFearRunawayDir; //마지막 공포 도주방향.
        private Vec2 _lastFearRunawayTarPos; //마지막 공포 도주이동위치.
        private Monster _poisoningInvoker; //마지막 중독을 일으킨 사람.
        private int _poisoningDamage; //마지막 중독시 계산된 단위 데미지.
        private int _poisoningDamageDelayTick; //중독이 발동중이면 지연틱숫자.
        private bool _isFallback; //후퇴중인지 여부.
        private int _fallbackCheckDelayTick; //체크후 후퇴 실패했으면 다음결정까지 지연틱.
        private int _newTypeCheckDelayTick; //발현 발동확률을 체크후 실패했으면 다음결정까지 지연틱.
        private int _newTypeTryCount; //시도한 횟수.
        private int _checkAndCancelLaunchedSkillDelayTick; //스킬 사용조건과 상태를 체크해서 취소하는 틱.
        private int _changeSkillTargetDelayTick; //타겟을 바꾸는 지연틱.
        private int _damagedCount; //맞은 횟수.
        /// <summary>
        /// Set only when the Anger state is added. It is cleared when Anger is removed, or by
        /// updateAnger once this monster dies or becomes an invalid target. While set and Anger is
        /// active, findSkillTarget returns it directly for any filter whose isPriorAggro is true.
        /// </summary>
        private Monster _angerInvoker;

        //아래 데이터는 매틱마다 정해지는 데이터이다.
        private Monster _curSkillTarget; //현재 스킬을 사용할 타겟.

        /// <summary>
        /// Called by think only after every earlier gate has passed and the action delay is zero.
        /// think reads _body.getSelectedSkill() right afterwards. If doThink leaves no skill
        /// selected, updateSkillTarget returns null and the monster cancels and waits for that
        /// tick.
        /// </summary>
        protected abstract void doThink(); //생각을 하는 함수.

        /// <summary>
        /// Every per-battle field gets the same value that onBattleBegin assigns. _body stays null
        /// until setBody runs, and almost every other method dereferences it.
        /// </summary>
        protected Brain()
        {
            _body = null;
            _fearAccumCnt = 0;
            _lastFearRunawayDir = new Vec2(-1f, -1f);
            _lastFearRunawayTarPos = new Vec2(-1f, -1f);
            _poisoningInvoker = null;
            _poisoningDamage = 0;
            _poisoningDamageDelayTick = 0;
            _angerInvoker = null;
            _isFallback = false;
            _fallbackCheckDelayTick = 0;
            _newTypeCheckDelayTick = 0;
            _curSkillTarget = null;
            // The launched-skill cancel check starts with a full delay rather than zero, so the
            // first check after creation waits one whole period.
            _checkAndCancelLaunchedSkillDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().checkAndCancelLaunchedSkillDelay);
            _changeSkillTargetDelayTick = 0;
            _newTypeTryCount = 0;
            _damagedCount = 0;
        }

        //몬스터가 붙여지면 호출된다.
        public void setBody(Monster body)
        {
            // Must be called before think or any state hook, because they all go through _body
            // without a null check.
            _body = body;
        }

        public int getFearAccumCnt()
        {
            return _fearAccumCnt;
        }

        public Monster getCurSkillTarget() { return _curSkillTarget; }

        //MGameRule.process()가 수행되기 전에 호출됩니다.
        public void onBattleBegin()
        {
            // Repeats the constructor's reset for every field except _body, so the same Brain can
            // be reused across battles while keeping its monster.
            _fearAccumCnt = 0;
            _lastFearRunawayDir = new Vec2(-1f, -1f);
            _lastFearRunawayTarPos = new Vec2(-1f, -1f);
            _poisoningInvoker = null;
            _poisoningDamage = 0;
            _poisoningDamageDelayTick = 0;
            _angerInvoker = null;
            _isFallback = false;
            _fallbackCheckDelayTick = 0;
            _newTypeCheckDelayTick = 0;
            _curSkillTarget = null;
            _checkAndCancelLaunchedSkillDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().checkAndCancelLaunchedSkillDelay);
            _changeSkillTargetDelayTick = 0;
            _newTypeTryCount = 0;
            _damagedCount = 0;
        }




        //MGameRule.process()가 수행된 후 호출됩니다.
        public void onMarchEnd()
        {
        }

        //몬스터가 데미지를 받으면 호출된다.
        public void onDamaged(Monster attacker)
        {
            // Only the count is kept; the attacker is ignored. fallback refuses to start a retreat
            // until this has been incremented at least once.
            _damagedCount++;
        }


        
        //몬스터가 행동자연시간이 0이되면 자기가 다음 행동을 결정하기 위해서 호출된다.
        public void onActionDelayReset()
        {
        }

        /// <summary>
        /// Reacts to a newly applied state. Most of the blocking states cancel the selected or
        /// launched skill first, so a half-prepared action is not fired after the state ends.
        /// </summary>
        public void onStateAdded(int type, Monster invoker)
        {
            switch (type)
            {
                case BuffDebuffMask.Faint:
                    if (_body.getSelectedSkill() != null)
                    {
                        // A fainted monster keeps its selected skill only when that skill carries
                        // mark bit 131072; every other selected skill is cancelled.
                        if (!_body.getSelectedSkill().checkSkillMarkType(131072))
                        {
                            cancelSkill();
                        }
                    }
                    break;
                case BuffDebuffMask.Frozen:
                    cancelSkill();
                    // Re-registering the body as a collider keeps a frozen monster occupying its
                    // cell while it cannot act. Stun below does the same.
                    _body.getWorld().addCollider(_body);
                    break;
                case BuffDebuffMask.Stun:
                    cancelSkill();
                    _body.getWorld().addCollider(_body);
                    break;
                case BuffDebuffMask.Taunt:
                    cancelSkill();
                    // Taunt and Anger both wipe the aggro list, so the next target search starts
                    // without any earlier threat ordering.
                    _body.getAggroList().removeAll();
                    break;
                case BuffDebuffMask.Anger:
                    cancelSkill();
                    _body.getAggroList().removeAll();
                    _angerInvoker = invoker;
                    break;
                case BuffDebuffMask.Fear:
                    cancelSkill();
                    // The flight direction points from the invoker to this monster, i.e. away from
                    // the source of fear. This case dereferences invoker, so Fear must always be
                    // added with a non-null invoker.
                    Vec2 dir = _body.getPos() - invoker.getPos();
                    resetFearRunawayTarPos(dir);
                    _fearAccumCnt++;
                    break;
                case BuffDebuffMask.Poisoning:
                    _poisoningInvoker = invoker;
                    _poisoningDamage = BalanceManager.getBattleParameter().calcPoisoningDamage(_body.getInfo());
                    // Zeroing the delay means the very next updatePoisoning decrements it to -1
                    // and deals the first hit immediately, instead of waiting a full poisoning
                    // period.
                    _poisoningDamageDelayTick = 0;
                    break;
            }
        }

        /// <summary>
        /// Undoes the bookkeeping of onStateAdded. States without a case here, such as Fear, Frozen
        /// or Stun, leave the related fields untouched; _fearAccumCnt, for example, keeps counting.
        /// </summary>
        public void onStateRemoved(int type)
        {
            switch(type)
            {
                case BuffDebuffMask.Taunt:
                    break;
                case BuffDebuffMask.Anger:
                    // Removing Anger clears aggro again, so the forced target does not stay at the
                    // top of the threat list afterwards.
                    _body.getAggroList().removeAll();
                    _angerInvoker = null;
                    break;
                case BuffDebuffMask.Poisoning:
                    _poisoningInvoker = null;
                    _poisoningDamage = 0;
                    _poisoningDamageDelayTick = 0;
                    break;
            }
        }

        /*아래는 두뇌의 기초결정을 하는 함수들이다.-------------------------------------------------------------------*/
        //발현.
        private bool newtype()
        {
            //이미 발현중인지 체크.
            if (_body.checkState(BuffDebuffMask.NewType))
            {
                return false;
            }
            //발현 시도 횟수를 초과했는지 체크.
            if (_newTypeTryCount > BalanceManager.getBattleParameter().newTypeMaxTryCount)
            {
                // The try counter is compared with >, so the roll can happen while it is 0 through
                // max. With newTypeMaxTryCount 3, up to four rolls are made before this gate
                // closes for good.
                return false;
            }
            //체크 딜레이중인지 체크.
            if (_newTypeCheckDelayTick > 0)
            {
                // After a failed roll the delay counts down one per think call. No HP check or
                // roll happens until it reaches zero.
                _newTypeCheckDelayTick--;
                return false;
            }
            //피가 일정비율 이하인지 체크.
            float rate = _body.getCurHpRatio();
            // Nothing is counted or delayed while HP is at or above the configured rate; an
            // attempt is consumed only below it. Example: rate threshold 30 and current ratio 25
            // spends one try and rolls once.
            if (rate < BalanceManager.getBattleParameter().newTypeConditionHpRate)
            {
                _newTypeTryCount++;
                int ok_rate = BalanceManager.getBattleParameter().calcNewTypeSuccesChance(_body.getInfo());
                // Next(0, 100) yields 0 to 99, so an ok_rate of 30 succeeds on 30 of the 100
                // values. It uses the world's shared random source, so the call order affects
                // every later roll in the battle.
                int val = _body.getWorld().getRandom().Next(0, 100);
                if (val < ok_rate)
                {
                    int inc_rate = BalanceManager.getBattleParameter().calcNewTypeAbilityIncRate(_body.getInfo());
                    _body.saveNewTypeIncRate(inc_rate);
                    // Runs for indexes 0 through 8, nine calls in all. Each applies the same
                    // inc_rate with the same fixed arguments.
                    for (int a = 0; a <= 8; a++)
                    {
                        _body.getInfo().addBuffDebuff(a, inc_rate, 2, -1, 0, true);
                    }
                    _body.getRecord().isNewtype = true; //기록용.
                    // Adding the NewType state makes the first gate return false from now on, so a
                    // successful activation happens at most once.
                    _body.addState(-1, BuffDebuffMask.NewType, _body, -1);

                    //프로토콜.
                    Frame frame = Frame.create(-1, _body, _body, 0);
                    // The activation is reported through the body's protocol as a battle frame
                    // whose defender is the body itself, with the buff update flag and inc_rate
                    // set.
                    frame.defender = _body;
                    frame.updateBuffDebuff = true;
                    frame.newTypeIncRate = inc_rate;
                    _body.getProtocol().onMonsterAddBattleFrame(frame);
                    return true;
                }
                else
                {
                    // A failed roll only sets the delay. The next attempt happens after the delay
                    // runs out, provided HP is still below the threshold and tries remain.
                    _newTypeCheckDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().newTypeCheckDelay);
                }
            }
            return false;
        }
        /// <summary>
        /// Ends Anger once its invoker is gone (null, dead or invalid). Clearing _angerInvoker
        /// first means the onStateRemoved call, if removeState triggers it, finds nothing left to
        /// clear.
        /// </summary>
        private void updateAnger()
        {
            if (_body.checkState(BuffDebuffMask.Anger))
            {
                if (_angerInvoker == null || _angerInvoker.isDead() || _angerInvoker.isInvalidTarget())
                {
                    _angerInvoker = null;
                    _body.removeState(BuffDebuffMask.Anger);
                }
            }
        }

        //아래는 스킬을 포함한 모든 행동을 중지해야 할 상황인지 검사하는 함수.
        private bool updatePoisoning()
        {
            // Applies poison damage at a fixed tick interval and reports whether the monster is
            // poisoned. think ignores the return value, so poison never stops the monster from
            // acting.
            if (_body.checkState(BuffDebuffMask.Poisoning))
            {
                _poisoningDamageDelayTick--;
                if (_poisoningDamageDelayTick <= 0)
                {
                    int realDamage = _poisoningDamage;
                    int damage = realDamage;
                    // Damage is applied only when current HP exceeds damage + 1, so poison can
                    // never kill. Example: damage 30 hurts at HP 32 (32 > 31) but not at HP 31 (31
                    // > 31 is false).
                    if (_body.getCurHp() > damage + 1)
                    {
                        // The recorded attacker is _poisoningInvoker, which is null whenever
                        // Poisoning was added without an invoker.
                        _body.decreaseHp(_poisoningInvoker, false, 512, damage, realDamage, true);

                        //프로토콜.
                        Frame frame = Frame.create(-1, _body, _body, 0);
                        frame.damageToShield = false;
                        frame.damageType = 512;
                        frame.damage = damage;
                        frame.realDamage = damage;
                        frame.flag |= 8192;
                        _body.getProtocol().onMonsterAddBattleFrame(frame);
                    }
                    // The interval restarts even when the hit was skipped for low HP, so the next
                    // check is always a full poisoning period later.
                    _poisoningDamageDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().poisoningDamageDelay);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Frozen and stun are pure gates: think returns before any skill, movement or retreat
        /// logic while either state is present.
        /// </summary>
        private bool updateFrozen()
        {
            if (_body.checkState(BuffDebuffMask.Frozen))
            {
                return true;
            }
            return false;
        }
        private bool updateStun()
        {
            if (_body.checkState(BuffDebuffMask.Stun))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Picks a flee destination fearRunawayMaxDist along dir. If that point collides, the
        /// nearest free grid-aligned point toward it is used. If none exists, the current position
        /// is used so the monster holds still. A free point is snapped to the grid. dir is saved in
        /// every case so the next reset can keep the same heading.
        /// </summary>
        private void resetFearRunawayTarPos(Vec2 dir)
        {
            Vec2 tarPos = _body.getTargetPosTo(dir, BalanceManager.getBattleParameter().fearRunawayMaxDist);
            if (_body.getWorld().isCollide(tarPos, _body.getId()))
            {
                if (!_body.getWorld().getNearestNotCollideAlignPos(_body.getPos(), tarPos, ref tarPos, _body.getWorld().getCellSize(), _body.getId()))
                {
                    _lastFearRunawayDir = dir;
                    _lastFearRunawayTarPos = _body.getPos();
                }
                else
                {
                    _lastFearRunawayDir = dir;
                    _lastFearRunawayTarPos = tarPos;
                }
            }
            else
            {
                // Only the collision-free path aligns explicitly; the fallback search path already
                // asks for an aligned position.
                tarPos = _body.getWorld().alignToGridPos(tarPos);
                _lastFearRunawayDir = dir;
                _lastFearRunawayTarPos = tarPos;
            }
        }
        /// <summary>
        /// While Fear lasts, the monster only moves toward the stored flee point, and think returns
        /// before any skill or retreat logic.
        /// </summary>
        private bool updateFear()
        {
            if (_body.checkState(BuffDebuffMask.Fear))
            {
                // When moveTo returns true, a new flee point is computed along the saved
                // direction, so repeated returns keep pushing the monster the same way for as long
                // as Fear lasts.
                if (_body.moveTo(_lastFearRunawayTarPos))
                {
                    //이동 변경발동 처리중.
                    resetFearRunawayTarPos(_lastFearRunawayDir);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decides whether to start a retreat toward a healer. It requires at least one hit taken,
        /// no retreat in progress, no pending check delay, a tactics step other than 4, and HP at
        /// or below the table value for that step.
        /// </summary>
        private bool fallback()
        {
            //최소 한대라도 맞았는지 체크.
            if(_damagedCount <= 0)
            {
                return false;
            }

            //이미 후퇴중이면 검사하지않는다.
            if (_isFallback)
            {
                return false;
            }

            //가능확인을 체크한 지연틱이 있는지 검사
            if (_fallbackCheckDelayTick > 0)
            {
                _fallbackCheckDelayTick--;
                return false;
            }

            //후퇴 적용이 안되면 검사하지 않는다.
            int aggro_step = _body.getInfo().getTacticsAggressionStep();
            // Step 4 never retreats. Every other step indexes aggressionFallbackHpRatioPerStep, so
            // the table must have an entry for each step the monster can have.
            if (aggro_step == 4)
            {
                //정면돌파면 절대 후퇴하지 않음.
                return false;
            }

            //오른쪽 테이블 기준을 체력이 이하면 후퇴검사 발동.
            int aggro_hp = BalanceManager.getBattleParameter().aggressionFallbackHpRatioPerStep[aggro_step];
            if (_body.getCurHpRatio() <= aggro_hp)
            {
                // Falls back to the nearest ally when no healer exists or the monster itself is
                // the nearest healer, so a healer does not retreat toward itself.
                Monster nearHealer = _body.findNearestHealer();
                if (nearHealer == null || nearHealer == _body)
                {
                    nearHealer = _body.findNearestAlly();
                }
                bool invoke = false;
                if (nearHealer != null)
                {
                    //치료자와의 셀간격이 +-1칸으로 유지되는지 체크한다.
                    //치료자가 자기자신이면 회피한다.
                    int cellSize = _body.getWorld().getCellSize();
                    Vec2 healerPos = nearHealer.getPos();
                    Vec2 bodyPos = _body.getPos();
                    Vec2 nowBodyAlignPos = _body.getWorld().alignToGridPos(bodyPos);
                    // The tolerance is one and a half cells with integer division. Example:
                    // cellSize 40 gives 40 + 20 = 60. A monster whose aligned position is already
                    // within 60 of the healer does not start a retreat.
                    int dist = cellSize + cellSize / 2;
                    if (!_body.isTargetPosInDist(nowBodyAlignPos, healerPos, 0, dist))
                    {
                        invoke = true;
                    }
                }
                // The delay is set once the HP check passes, whether or not a retreat is started,
                // so a low-HP monster already next to its healer rechecks only after
                // fallbackCheckDelay.
                _fallbackCheckDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().fallbackCheckDelay);
                if (!invoke)
                {
                    return false;
                }
                // The retreat state set here is carried out by updateFallback from the next think
                // call on; this call returns true and does nothing else this tick.
                _isFallback = true;
                //프로토콜.
                Frame frame = Frame.create(-1, _body, _body, 0);
                frame.flag |= 65536;
                _body.getProtocol().onMonsterAddBattleFrame(frame);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves a retreating monster next to the nearest healer or ally and then ends the retreat.
        /// Returns true to stop think for this tick, otherwise false so think continues.
        /// </summary>
        private bool updateFallback()
        {
            if (!_isFallback)
            {
                return false;
            }
            // Unlike fallback, this search does not exclude the monster itself, so a healer can
            // pick itself and end the retreat where it stands.
            Monster nearHealer = _body.findNearestHealer();
            if(nearHealer == null)
            {
                nearHealer = _body.findNearestAlly();
            }
            bool moved = false;
            if (nearHealer != null)
            {
                int cellSize = _body.getWorld().getCellSize();
                Vec2 healerPos = nearHealer.getPos();
                Vec2 bodyPos = _body.getPos();
                Vec2 nowBodyAlignPos = _body.getWorld().alignToGridPos(bodyPos);
                int dist = cellSize + cellSize / 2;
                bool toMove = true;
                Vec2 toPos = Vec2.Zero;
                //충돌중이 아니고 거리안에 안정적으로 존재중이면 정렬된 좌표를 유지한다.
                if (!_body.getWorld().isCollide(_body) && _body.isTargetPosInDist(nowBodyAlignPos, healerPos, 0, dist))
                {
                    // If the body is free of collisions and its aligned spot is within one and a
                    // half cells of the healer, it just settles onto that aligned spot.
                    toPos = nowBodyAlignPos;
                }
                else if (!_body.getWorld().getNearestNotCollideAlignPos(bodyPos, healerPos, ref toPos, cellSize, _body.getId()))
                {
                    // Without any free aligned position near the healer there is no move, and the
                    // retreat still ends below.
                    toMove = false;
                }
                if(toMove)
                {
                    // A false moveTo keeps _isFallback set and stops think, so the same move is
                    // retried next tick.
                    if (!_body.moveTo(toPos))
                    {
                        return true;
                    }
                    moved = true;
                }
            }
            // Reached when there was no healer or ally, no free spot, or moveTo returned true. In
            // each case the retreat ends and an end frame is sent.
            _isFallback = false;
            //프로토콜.
            Frame frame = Frame.create(-1, _body, _body, 0);
            frame.flag |= 131072;
            _body.getProtocol().onMonsterAddBattleFrame(frame);
            // Clearing aggro after a retreat makes the next target search start without the threat
            // gathered before retreating.
            _body.getAggroList().removeAll(); //후퇴 처리를 발동할때 어그로 초기화;
            if (moved)
            {
                //피격범위와 겹쳐서 어긋나 있으면 무한 대기 모션이 되므로 체크한다.
                if (_body.getWorld().isCollide(_body))
                {
                    // If the arrival spot still overlaps another body, think stops here without
                    // the penalty or collider registration.
                    return true;
                }
                // The penalty delays later movement, and registering the collider claims the new
                // cell. think then continues into fallback in the same tick.
                _body.addMovePenaltyDelayTick(Global.timeToTick(BalanceManager.getBattleParameter().fallbackAfterMovePenaltyDelay)); //후퇴이후 페널티 처리.
                _body.getWorld().addCollider(_body);
            }
            return false;
        }

        /// <summary>
        /// Used whenever the monster idles this tick. It re-registers the body as a collider so an
        /// idle monster still blocks its cell.
        /// </summary>
        private void updateWaiting()
        {
            _body.getWorld().addCollider(_body); //혹시 빠져 있을수 있으므로 다시 넣어준다.
        }

        //대기중인 발사스킬에 대한 취소 조건과 상황을 체크하는 함수.
        private void checkAndCancelLaunchedSkill()
        {
            // Runs only while a launched skill is pending and a skill is still selected. The early
            // returns before the delay check do not restart the delay.
            if(!_body.isSkillLaunched())
            {
                return;
            }
            if (_body.getSelectedSkill() == null)
            {
                return;
            }
            //체크 지연인지
            if(_checkAndCancelLaunchedSkillDelayTick > 0)
            {
                // The delay is counted down only on calls that get this far, i.e. while a launched
                // skill is pending.
                _checkAndCancelLaunchedSkillDelayTick--;
                return;
            }
            Monster target = _body.getLaunchSkillTarget();
            if (target == null)
            {
                // A missing target or missing skill info returns without resetting the delay, so
                // the check is retried on the next call.
                return;
            }
            int longDistFactor = 0;
            int cellSize = _body.getWorld().getCellSize();
            SkillInfo skillInfo = _body.getSelectedSkill().getInfo();
            if (skillInfo == null)
            {
                return;
            }
            if ((skillInfo.header.skillMarkType & Global.SkillMarkTypeMask.LongDist) != 0)
            {
                // Extra range tolerance before cancelling. Example: cellSize 40 gives 80 + 20 =
                // 100 for a long-distance skill and 20 for a short-distance one. A skill with
                // neither mark gets no extra range.
                longDistFactor = cellSize * 2 + cellSize / 2;
            }
            else if ((skillInfo.header.skillMarkType & Global.SkillMarkTypeMask.ShortDist) != 0)
            {
                longDistFactor = cellSize / 2;
            }

            //상황 체크.
            //타겟이 소멸했는지.
            bool shouldCancel = false;
            if (target.isDead() || target.isInvalidTarget())
            {
                shouldCancel = true;
            }
            else if ((skillInfo.header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) == 0
                 && (skillInfo.header.skillMarkType & Global.SkillMarkTypeMask.SelfCenter) == 0)
            {
                // Cover-move and self-centered skills skip the range test; only target death or
                // invalidity, or the heal rule, can cancel them.
                if (!_body.isTargetInDist(_body.getPos(), target, 0, skillInfo.header.maxDist + longDistFactor))
                {
                    shouldCancel = true;
                }
            }
            if (!shouldCancel && _body.getSelectedSkill().checkSkillMarkType(Global.SkillMarkTypeMask.Heal))
            {
                // A pending heal is dropped once its target reaches an HP ratio of 85 or more,
                // even though target search rejects candidates from HealHpRatio (80) up.
                if (target.getCurHpRatio() >= 85)
                {
                    shouldCancel = true;
                }
            }
            if (shouldCancel)
            {
                cancelSkill();
            }
            // The delay restarts after every full check, whether or not the skill was cancelled.
            _checkAndCancelLaunchedSkillDelayTick = Global.timeToTick(BalanceManager.getBattleParameter().checkAndCancelLaunchedSkillDelay);
        }



        //대기중인 스킬을 기다리는 함수, 현재 발동시킬 스킬이 없으면 true.
        private bool waitForLaunchedSkill()
        {
            //대기중인 스킬에 대한 취소 조건 체크를 수행.
            checkAndCancelLaunchedSkill();

            //취소후 다시 체크.
            if (_body.isSkillLaunched()) //발사할 스킬이 대기중이면.
            {
                //이 처리는 행동딜레이가 없는 몬스터 처리에 따른 안정성처리.  
                if (_body.getActionDelayTick() > 0)
                {
                    // While the action delay runs, the pending skill is kept but not executed.
                    // Returning true still stops think, so nothing else happens that tick.
                    return true;
                }
                // Executes as soon as the action delay is zero. think stops here even after
                // execution, so a new skill is chosen on a later tick.
                _body.executeSkill();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Main per-tick entry. The order matters: poison and anger upkeep always run; the hard
        /// blocks (frozen, stun) come first; then a pending launched skill, fear, an ongoing
        /// retreat, a new retreat and the new-type roll. Each can end the tick before the regular
        /// skill planning below.
        /// </summary>
        public void think()
        {
            //포이즌 숙성 처리.
            updatePoisoning();
            // updatePoisoning above runs even when frozen or stunned, so poison keeps ticking
            // during those states.
            updateAnger();
            if (updateFrozen())
            {
                return;
            }
            if (updateStun())
            {
                return;
            }
            // Waiting for a launched skill comes before fear, so a skill that survives the cancel
            // check can still fire while the monster is afraid.
            if (waitForLaunchedSkill())
            {
                return;
            }
            if (updateFear())
            {
                return;
            }

            // An ongoing retreat is handled before a new one is considered; fallback itself
            // returns false while _isFallback is set.
            if (updateFallback())
            {
                return;
            }
            //공격성을 검사해서 tacticsAggressionStepToldInDanger와 일치하고 
            if (fallback())
            {
                return;
            }

            // A successful new-type activation uses up the whole tick.
            if (newtype())
            {
                return;
            }

            // With an action delay pending, the monster only re-registers its collider and skips
            // planning.
            if (_body.getActionDelayTick() > 0) //행동 지연중이면.
            {
                updateWaiting();
                return;
            }

            //계획에 따른 결정을 진행하는 함수를 호출한다.
            doThink(); 

            //스킬을 선택하고 계획에 따른 타겟을 고른다.
            Monster target = updateSkillTarget(_body.getSelectedSkill());
            // Target search runs before checkSelectSkill, so _curSkillTarget is refreshed even for
            // a skill that is then rejected and cancelled. If both pass, moveForSkill moves toward
            // a launch position, and the skill is launched only when that returns true.
            if (target == null || !checkSelectSkill(_body.getSelectedSkill()))
            {
                //체크 실패 하였으므로.
                cancelSkill();
                updateWaiting();
                return;
            }

            //이동한다.
            if (moveForSkill(_body.getSelectedSkill(), target))
            {
                //발사한다.
                _body.launchSkill(target);
            }
        }

        //계획에 필요한 함수들을 모아놓는다.
        //뇌 자체에서 스킬의 어떤 계획을 정했으면 몬스터의 제어를 하기위해 반드시 스킬을 설정해줘야한다.
        //설정하지 않으면 아무스킬도 사용하지 않는다. 
        //-----------------------------------------------------------------------------------
        protected bool selectSkill(int skillMarkType, bool checkAnd = false)
        {
            //스킬 마크타입에 해당하는 스킬을 고른다.
            BrainSkillChecker checker = new BrainSkillChecker() { brain = this };
            // Clears the remembered target whenever a skill is selected, so
            // internalUpdateSkillTarget performs a fresh search for the new skill. The checker
            // gives the body's selection access to this brain.
            _curSkillTarget = null; //초기화.
            if (!_body.selectSkill(skillMarkType, checkAnd, checker))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Both branches clear _curSkillTarget, so after any cancellation the next target search
        /// starts from scratch.
        /// </summary>
        protected void cancelSkill()
        {
            if (_body.isSkillLaunched())
            {
                _body.cancelLaunchedSkill();
                _curSkillTarget = null; //초기화.
            }
            _body.unselectSkill();
            _curSkillTarget = null; //초기화.
        }

        //스킬 타겟 찾기.(뇌에서만 사용한다.)
        private Monster findSkillTarget(Skill skill, bool fromEnemy, SkillTargetFilter filter)
        {
            // Self-centered skills never search: the caster is the only candidate, and it is
            // returned unless the filter rejects it.
            if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.SelfCenter) != 0)
            {
                if (filter.isInvalidTarget(skill, _body))
                {
                    return null; //이 조건이면 자기자신에겐 시전 할수 없다.
                }
                return _body;
            }
            // The anger invoker is returned without the dead or invalid check or the filter's
            // isInvalidTarget. updateAnger, which runs earlier in each think call, is what drops a
            // dead or invalid invoker.
            if (filter.isPriorAggro())
            {
                //어그로 최우선 대상이 있다면.
                if (_angerInvoker != null && _body.checkState(BuffDebuffMask.Anger))
                {
                    return _angerInvoker;
                }
            }

            Monster target = null; //대상
            // The two running-best values start at the filter's initial values and are updated
            // through ref by selectTarget. A candidate replaces the current pick only when
            // selectTarget returns true, so the final pick is the last candidate that improved the
            // running best.
            int paramlist = filter.getCompareParamIntialVal();
            int param2list = filter.getCompareParamSubIntialVal();

            // A new list is filled on every search, so these lists hold no state between ticks.
            List<Monster> mobs = new List<Monster>();
            //적 필터링.
            if (fromEnemy)
            {
                _body.getWorld().getAllEnemyList(_body, ref mobs);
            }
            //아군 필터링.
            else
            {
                _body.getWorld().getAllFriendList(_body, ref mobs);
            }
            foreach (Monster pMonster in mobs)
            {
                // Dead and invalid monsters are skipped before the filter runs, so the filters
                // never see them.
                if (pMonster.isDead() || pMonster.isInvalidTarget())
                {
                    continue;
                }

                //몬스터 고유 타겟 제한 검증.
                if (filter.isInvalidTarget(skill, pMonster))
                {
                    continue;
                }

                // Role and race limits from the skill header are applied to every candidate, after
                // the filter's own validity check.
                if (!MonsterRoleTypeUtil.isCompatible(
                    (MonsterRoleType)pMonster.getInfo().roleType, 
                    (MonsterRoleType)skill.getInfo().header.applyLimitRoleType))
                {
                    continue;
                }

                if (!MonsterRaceTypeUtil.isCompatible(
                    pMonster.getInfo().raceType,
                    skill.getInfo().header.applyLimitRaceType))
                {
                    continue;
                }

                //타겟과 몹간의 거리.
                float dist = pMonster.getPos().getDist(_body.getPos());
                //해당 필터의 정책에 따른 타겟 선택.
                if (filter.selectTarget(skill, pMonster, ref paramlist, ref param2list))
                {
                    target = pMonster;
                }
            }

            //타겟이 선택되었다면.
            if (target != null)
            {
                return target;
            }
            return null;
        }
        /// <summary>
        /// 스킬 타겟을 구하는 내부 함수.
        /// </summary>
        /// <param name="skill">검사할 스킬.</param>
        /// <param name="fromEnemy">대상몹을 적에서 찾을지 아군에서 찾을지.</param>
        /// <param name="filter">각 스킬에 대한 조건에 따른 타겟선정 알고리즘.</param>
        /// <returns></returns>
        private bool internalUpdateSkillTarget(Skill skill, bool fromEnemy, SkillTargetFilter filter)
        {
            //이전 타겟이 아직 타겟으로써 유효한지 검사.
            if (_curSkillTarget != null)
            {
                // Drops the remembered target once it is dead, invalid or rejected by this skill's
                // filter, which forces a fresh search below.
                if (_curSkillTarget.isDead() || _curSkillTarget.isInvalidTarget())
                {
                    _curSkillTarget = null;
                }
                else if (filter.isInvalidTarget(skill, _curSkillTarget))
                {
                    _curSkillTarget = null;
                }
            }

            if (_curSkillTarget == null)
            {
                Monster target = findSkillTarget(skill, fromEnemy, filter);
                _curSkillTarget = target;
                // A fresh pick starts the re-evaluation countdown from 1500 converted to ticks.
                // The countdown is restarted even when the search found nothing.
                _changeSkillTargetDelayTick = Global.timeToTick(1500);
            }
            else
            {
                //타겟 교체 흔들림 방지를 위한 지연 검증.
                if (_changeSkillTargetDelayTick > 0)
                {
                    // The countdown only moves while a target is held. When it reaches zero, one
                    // new search decides whether to switch, and the countdown restarts.
                    _changeSkillTargetDelayTick--;
                    if (_changeSkillTargetDelayTick <= 0)
                    {
                        //타겟 갱신.
                        Monster newTarget = findSkillTarget(skill, fromEnemy, filter);
                        if (newTarget != null)
                        {
                            if (newTarget != _curSkillTarget)
                            {
                                //현재 스킬의 타겟과 셀간격은 + 1 타겟보다는 가깝다는 조건이 만족하면 바꾸지 않는다. 
                                float dist1 = _body.getPos().getDist(_curSkillTarget.getPos());
                                float dist2 = _body.getPos().getDist(newTarget.getPos());
                                int cellSize = _body.getWorld().getCellSize();
                                // Switching needs the new target to be more than one cell closer.
                                // Example: cellSize 40, current target at 200, candidate at 150:
                                // 200 > 190, so it switches. A candidate at 170 gives 200 > 210,
                                // false, so the current target is kept.
                                if (dist1 > dist2 + cellSize)
                                {
                                    _curSkillTarget = newTarget;
                                }
                            }
                        }
                        _changeSkillTargetDelayTick = Global.timeToTick(1500);
                    }
                }
            }
            // Callers also read _curSkillTarget directly; this return only reports whether one is
            // held.
            return _curSkillTarget != null;
        }

        /// <summary>
        /// Rejects buff and debuff skills when every one of their operations is judged useless in
        /// the current battle. A skill with neither mark always passes; a null skill always fails.
        /// </summary>
        public bool checkSelectSkill(Skill skill)
        {
            if (skill == null)
            {
                return false;
            }
            int cellSize = _body.getWorld().getCellSize();

            //버프에 사용할 스킬에 대한 체크, 3셀-1셀(3칸 안에 존재하면 이동 방향으로), 불체크,상성체크. 합 3개 검증, 몬의 목록에 조건이 검증된 것이 전혀 없으면 사용하지 않는다.
            if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Buff))
            {
                // Counts operations judged useless. Operations of any other ability type never add
                // to the count, so one such operation is enough to keep the skill usable.
                int valid_count = 0;
                SkillInfo skillInfo = skill.getInfo();
                for (int i = 0; i < skillInfo.buffOp.Count; i++)
                {
                    MonsterAbilityType abType = (MonsterAbilityType)skillInfo.buffOp[i].abilityType;
                    if (abType == MonsterAbilityType.MoveSpdRate)
                    {
                        // A move-speed operation is counted as useless when any enemy is within
                        // one and a half cells (cellSize 40 gives 60).
                        if (findMobInNear(true, true, cellSize + cellSize / 2))
                        {
                            valid_count++;
                        }
                    }
                    if (abType == MonsterAbilityType.AllMagicDamReflectRate
                     || abType == MonsterAbilityType.AllMagicDamAbsorbRate
                         || abType == MonsterAbilityType.AllMagicResRate)
                    {
                        // The resistance-style operations are counted as useless when no living
                        // enemy other than the caster has the given damage type mask, either as
                        // its default damage type or in a skill.
                        if (!findMobAsDamageType(true, true, 4032))
                        {
                            valid_count++; 
                        }
                    }
                    if (abType == MonsterAbilityType.AllPhysicalDamReflectRate
                     || abType == MonsterAbilityType.AllPhysicalDamAbsorbRate
                     || abType == MonsterAbilityType.AllPhysicalDefRate)
                    {
                        if (!findMobAsDamageType(true, true, 63))
                        {
                            valid_count++;
                        }
                    }
                }
                // An empty buffOp list also satisfies 0 == 0, so a buff-marked skill with no buff
                // operations is always rejected.
                if (valid_count == skillInfo.buffOp.Count)
                {
                    return false; //전부 필터링에서 걸렸으면 스킬을 사용하지 않는다.
                }
            }

            //버프에 사용할 스킬에 대한 체크, 3셀-1셀(3칸 안에 존재하면 이동 방향으로), 불체크,상성체크. 합 3개 검증, 몬의 목록에 조건이 검증된 것이 전혀 없으면 사용하지 않는다.
            if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Debuff))
            {
                // Debuff operations follow the same counting, with the same empty-list rule at the
                // end.
                int valid_count = 0;
                SkillInfo skillInfo = skill.getInfo();
                for (int i = 0; i < skillInfo.debuffOp.Count; i++)
                {
                    MonsterAbilityType abType = (MonsterAbilityType)skillInfo.debuffOp[i].abilityType;
                    if (abType == MonsterAbilityType.MoveSpdRate)
                    {
                        if (findMobInNear(true, true, cellSize + cellSize / 2))
                        {
                            valid_count++;
                        }
                    }
                    if (abType == MonsterAbilityType.AllMagicDamReflectRate
                     || abType == MonsterAbilityType.AllMagicDamAbsorbRate
                     || abType == MonsterAbilityType.AllMagicResRate)
                    {
                        // The debuff test searches the caster's own side with skipSelf false, so
                        // the caster's own damage types count as a match.
                        if (!findMobAsDamageType(false, false, 4032))
                        {
                            valid_count++;
                        }
                    }
                    if (abType == MonsterAbilityType.AllPhysicalDamReflectRate
                     || abType == MonsterAbilityType.AllPhysicalDamAbsorbRate
                     || abType == MonsterAbilityType.AllPhysicalDefRate)
                    {
                        if (!findMobAsDamageType(false, false, 63))
                        {
                            valid_count++;
                        }
                    }
                }
                if (valid_count == skillInfo.debuffOp.Count)
                {
                    return false; //전부 필터링에서 걸렸으면 스킬을 사용하지 않는다.
                }
            }

            return true;
        }
        //damageType으로 검사한다. 적,아군해당타입이 .
        private bool findMobAsDamageType(bool enemy, bool skipSelf, int damageType)
        {
            // Returns true at the first living, valid monster on the chosen side whose default
            // damage type shares any bit with damageType, or which has a skill with that damage
            // type.
            List<Monster> mobs = new List<Monster>();
            //상대방진영에서 찾기.
            if (enemy)
            {
                _body.getWorld().getAllEnemyList(_body, ref mobs);
            }
            //아군 진영에서 찾기.
            else
            {
                _body.getWorld().getAllFriendList(_body, ref mobs);
            }
            foreach (Monster pMonster in mobs)
            {
                if (skipSelf && pMonster == _body)
                {
                    continue;
                }
                if (pMonster.isDead() || pMonster.isInvalidTarget())
                {
                    continue;
                }
                //기본 공격의 타입을 먼저 검사.
                if ((pMonster.getInfo().getDefaultDamageType() & damageType) != 0)
                {
                    // The mask test is a bitwise AND, so one overlapping bit is enough for a
                    // match.
                    return true;
                }
                //기본 속성과 일치하는 스킬속성이 있는지 검사.
                if(pMonster.getInfo().hasSkillAsDamageType(damageType))
                {
                    return true;
                }
            }
            return false;
        }
        //주변에 존재여부 체크.
        private bool findMobInNear(bool enemy, bool skipSelf, int dist)
        {
            // Returns true at the first living, valid monster on the chosen side within dist of
            // the body's current position.
            List<Monster> mobs = new List<Monster>();
            //상대방진영에서 찾기.
            if (enemy)
            {
                _body.getWorld().getAllEnemyList(_body, ref mobs);
            }
            //아군 진영에서 찾기.
            else
            {
                _body.getWorld().getAllFriendList(_body, ref mobs);
            }
            foreach(Monster pMonster in mobs)
            {
                if (skipSelf && pMonster == _body)
                {
                    continue;
                }
                if (pMonster.isDead() || pMonster.isInvalidTarget())
                {
                    continue;
                }
                if (_body.isTargetInDist(_body.getPos(), pMonster, 0, dist))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Chooses the filter by the first matching mark in a fixed order: heal, buff, debuff,
        /// bless, curse, attack, then the three forced-move marks. A skill carrying several marks
        /// is searched only under the first one.
        /// </summary>
        public Monster updateSkillTarget(Skill skill)
        {
            if (skill == null)
            {
                return null;
            }

            // Heal, buff and bless search the caster's own side; debuff, curse, attack and
            // forced-move search enemies.
            if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Heal))
            {
                HealTargetFilter filter = new HealTargetFilter(_body);
                internalUpdateSkillTarget(skill, false, filter);
            }
            else if(skill.checkSkillMarkType(Global.SkillMarkTypeMask.Buff))
            {
                BuffTargetFilter filter = new BuffTargetFilter(_body);
                internalUpdateSkillTarget(skill, false, filter);
            }
            else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Debuff))
            {
                DebuffTargetFilter filter = new DebuffTargetFilter(_body);
                internalUpdateSkillTarget(skill, true, filter);
            }
            else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Bless))
            {
                BlessTargetFilter filter = new BlessTargetFilter(_body);
                internalUpdateSkillTarget(skill, false, filter);
            }
            else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Curse))
            {
                CurseTargetFilter filter = new CurseTargetFilter(_body);
                internalUpdateSkillTarget(skill, true, filter);
            }
            else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.Attack))
            {
                DamageTargetFilter filter = new DamageTargetFilter(_body);
                internalUpdateSkillTarget(skill, true, filter);
            }
            else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForcedMove)
                  || skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForcedMoveToHome)
                  || skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForecedMoveAttack))
            {
                AngerTargetFilter filter = new AngerTargetFilter(_body);
                internalUpdateSkillTarget(skill, true, filter);
            }
            // A skill with none of these marks leaves _curSkillTarget unchanged, so whatever it
            // held before is returned.
            return _curSkillTarget;
        }

        //스킬을 적용할 수 있는 상태인지 파악한다.
        private bool canMoveForSkill(Skill skill, Monster target, ref Vec2 outTarNearPos)
        {
            // Reports, through outTarNearPos, a position from which the skill can reach the
            // target. The filters also call it to reject candidates that cannot be reached.
            if (skill == null)
            {
                return false;
            }
            //자기를 대상으로 시전해야하는 상황.
            if (_body == target)
            {
                // When the body is its own target, the move is decided by canMoveForSelf alone,
                // without skill range.
                return _body.canMoveForSelf(ref outTarNearPos);
            }

            int minDist = skill.getInfo().header.minDist;
            int maxDist = skill.getInfo().header.maxDist;
            int markType = skill.getInfo().header.skillMarkType;
            //커버 이동인경우는 체크하지 않는다.
            if (maxDist == 999
             || (skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
            {
                // A maxDist of 999 is handled like a cover-move skill and skips the range-based
                // placement.
                return _body.canMoveForSelf(ref outTarNearPos);
            }
            if ((markType & Global.SkillMarkTypeMask.ShortDist) != 0)
            {
                return _body.canMoveForShortDistSkill(target, maxDist, ref outTarNearPos);
            }
            if ((markType & Global.SkillMarkTypeMask.LongDist) != 0)
            {
                return _body.canMoveForLongDistSkill(target.getPos(), minDist, maxDist, ref outTarNearPos);
            }
            // A skill marked neither short- nor long-distance, and not covered above, can never be
            // moved for, so think never launches it.
            return false;
        }

        //몬스터를 이동시킨다.
        private bool moveForSkill(Skill skill, Monster target)
        {
            //이동해야할 대상이 있으면.
            Vec2 outTarNearPos = Vec2.Zero;
            // Gives the launch position to moveTo; think launches only when this returns true.
            if (!canMoveForSkill(skill, target, ref outTarNearPos))
            {
                return false; //이동할 수 없는 상태.
            }
            if (_body.moveTo(outTarNearPos))
            {
                return true; //이동중.
            }
            return false;
        }

        //--------------------------
        //아래는 목적별 타겟찾기에 필요한 컨텐츠들을 처리하면 되는 필터객체들이다.
        //--------------------------
        private class HealTargetFilter : SkillTargetFilter
        {
            /// <summary>
            /// Heal search keeps the lowest HP ratio found so far and rejects targets that are
            /// healthy enough, cannot be reached from the current position, or cannot be moved to.
            /// </summary>
            public HealTargetFilter(Monster body)
            {
                _body = body;
            }

            /// <summary>
            /// A candidate wins only when strictly lower than the running minimum, so on equal
            /// ratios the earlier candidate is kept.
            /// </summary>
            public override bool selectTarget(Skill skill, Monster target, ref int minHpRatio, ref int reserve)
            {
                int curHpRatio = target.getCurHpRatio();
                if (curHpRatio < minHpRatio)
                {
                    minHpRatio = curHpRatio;
                    return true;
                }
                return false;
            }

            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                //초기화 상태인 몹은 치유 대상이 될수 없다.
                if(target.getCurHp() == 99999999)
                {
                    // A candidate whose current HP equals exactly 99999999 is rejected before any
                    // ratio check.
                    return true;
                }

                //몬의 피가 HealHpRatio 이상이면 선택 대상이 될 수 없다.
                if (target.getCurHpRatio() >= Brain.HealHpRatio)
                {
                    return true;
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //발사 가능 위치 체크 - 특이건 : 자기 이동 스킬이면 체크하지 않는다.
                if (skill.getInfo().healOp.Count > 0)
                {
                    // Heal skills whose first heal operation has refAbility1 equal to 7 skip the
                    // current-position launch check. All others must be launchable from where the
                    // caster stands.
                    if (skill.getInfo().healOp[0].calcAmount.refAbility1 != 7)
                    {
                        if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                        {
                            return true;
                        }
                    }
                }

                //이동 가능한 대상 체크.
                Vec2 outMovePos = Vec2.Zero;
                // A final reachability check goes through this monster's brain, using the same
                // logic moveForSkill will use for the launch.
                if (!_body.getBrain().canMoveForSkill(skill, target, ref outMovePos))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Buff search ranks allies by a priority point from their battle type, then by battle
        /// power.
        /// </summary>
        private class BuffTargetFilter : SkillTargetFilter
        {
            public BuffTargetFilter(Monster body)
            {
                _body = body;
            }

            /// <summary>
            /// Both running values start at -1, so the first valid ally with priority and power of
            /// zero or more is always chosen.
            /// </summary>
            public override int getCompareParamIntialVal()
            {
                return -1;
            }
            public override int getCompareParamSubIntialVal()
            {
                return -1;
            }

            public override bool selectTarget(Skill skill, Monster target, ref int maxBuffPriority, ref int maxBattlePower)
            {
                int battlePower = BalanceManager.getBattleParameter().calcMonsterBattlePower(target.getInfo());
                int priorty = BalanceManager.getBattleParameter().calcBuffPriortyPoint(target.getInfo().getBattleType());

                if(skill.hasMagicBuffDebuff())
                {
                    if(target.getInfo().roleType == (int)MonsterRoleType.Magic)
                    {
                        // For a skill that carries a magic buff or debuff, a magic-role ally gets
                        // a fixed priority of 200 in place of the computed point.
                        priorty = 200;
                    }
                }

                bool isSel = false;

                if (priorty > maxBuffPriority)
                {
                    isSel = true;
                }
                // Battle power only breaks ties. Example: A with priority 50 and power 900, then B
                // with 50 and 1200, replaces A; C with 60 and power 100 then replaces B.
                if (priorty == maxBuffPriority && battlePower > maxBattlePower)
                {
                    isSel = true;
                }

                if (isSel)
                {
                    maxBuffPriority = priorty;
                    maxBattlePower = battlePower;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The caster is excluded unless applyTargetType is 6 or 8.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                //버프는 자기자신을 대상으로 만들수 있다.
                if (skill.getInfo().header.applyTargetType != 6
                 && skill.getInfo().header.applyTargetType != 8)
                {
                    //일반 버프는 일단 버프를 적용할수 있는 몹은 전부 검색한다.
                    if(target == _body)
                    {
                        return true;
                    }
                }

                //버프를 적용 할 수 없는 경우.
                if(!skill.canApplyBuffDebuff(_body, target))
                {
                    // Targets the skill reports it cannot apply its buff to are rejected before
                    // the position checks.
                    return true;
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //발사 가능 위치 체크.
                if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Debuff search ranks enemies the same way as buff search, without the magic-role
        /// override.
        /// </summary>
        private class DebuffTargetFilter : SkillTargetFilter
        {
            public DebuffTargetFilter(Monster body)
            {
                _body = body;
            }

            public override int getCompareParamIntialVal()
            {
                return -1;
            }
            public override int getCompareParamSubIntialVal()
            {
                return -1;
            }

            /// <summary>
            /// Ties on priority are broken by higher battle power; full ties keep the earlier
            /// candidate.
            /// </summary>
            public override bool selectTarget(Skill skill, Monster target, ref int maxDebuffPriority, ref int maxBattlePower)
            {
                int battlePower = BalanceManager.getBattleParameter().calcMonsterBattlePower(target.getInfo());
                int priorty = BalanceManager.getBattleParameter().calcDebuffPriortyPoint(target.getInfo().getBattleType());

                bool isSel = false;

                if (priorty > maxDebuffPriority)
                {
                    isSel = true;
                }
                if (priorty == maxDebuffPriority && battlePower > maxBattlePower)
                {
                    isSel = true;
                }

                if (isSel)
                {
                    maxDebuffPriority = priorty;
                    maxBattlePower = battlePower;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Enemies under Fear are never debuff targets, even if they are the only ones left.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                if (target.checkState(BuffDebuffMask.Fear))
                {
                    //서치가 불가능한 몹은 타겟이 될수 없다.
                    return true;
                }

                //버프를 적용 할 수 없는 경우.
                if (!skill.canApplyBuffDebuff(_body, target))
                {
                    return true;
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //발사 가능 위치 체크.
                if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Bless search picks the ally with the highest battle power that the skill can bless and
        /// reach from the current position.
        /// </summary>
        private class BlessTargetFilter : SkillTargetFilter
        {
            public BlessTargetFilter(Monster body)
            {
                _body = body;
            }

            public override int getCompareParamIntialVal()
            {
                return -1;
            }

            /// <summary>
            /// Only the first ref value is used. Its -1 start lets any candidate with non-negative
            /// power win first.
            /// </summary>
            public override bool selectTarget(Skill skill, Monster target, ref int maxBattlePower, ref int reserve)
            {
                int battlePower = BalanceManager.getBattleParameter().calcMonsterBattlePower(target.getInfo());
                if (battlePower > maxBattlePower)
                {
                    maxBattlePower = battlePower;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Validity depends on canApplyBless rather than the buff check, then on launch
            /// position, unless the skill is cover-move.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                //버프를 적용 할 수 없는 경우.
                if (!skill.canApplyBless(_body, target))
                {
                    return true;
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //발사 가능 위치 체크.
                if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Curse search mirrors bless on the enemy side, and additionally skips enemies under Fear.
        /// </summary>
        private class CurseTargetFilter : SkillTargetFilter
        {
            public CurseTargetFilter(Monster body)
            {
                _body = body;
            }

            public override int getCompareParamIntialVal()
            {
                return -1;
            }

            public override bool selectTarget(Skill skill, Monster target, ref int maxBattlePower, ref int reserve)
            {
                int battlePower = BalanceManager.getBattleParameter().calcMonsterBattlePower(target.getInfo());
                if (battlePower > maxBattlePower)
                {
                    maxBattlePower = battlePower;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Feared enemies are rejected before the curse applicability check.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                if (target.checkState(BuffDebuffMask.Fear))
                {
                    //서치가 불가능한 몹은 타겟이 될수 없다.
                    return true;
                }

                //버프를 적용 할 수 없는 경우.
                if (!skill.canApplyCurse(_body, target))
                {
                    return true;
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //발사 가능 위치 체크.
                if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Damage search lets the battle parameters decide, candidate by candidate, whether a
        /// target replaces the current pick. It passes the distance, the candidate's battle type,
        /// the current pick's battle type and distance, and this monster's attack-priority step.
        /// </summary>
        private class DamageTargetFilter : SkillTargetFilter
        {
            public DamageTargetFilter(Monster body)
            {
                _body = body;
            }

            /// <summary>
            /// The distance starts very large and the battle type starts at -1, so the first
            /// candidate is compared against no previous pick.
            /// </summary>
            public override int getCompareParamIntialVal()
            {
                return 999999999;
            }

            public override int getCompareParamSubIntialVal()
            {
                return -1;
            }

            public override bool selectTarget(Skill skill, Monster target, ref int minDist, ref int reserve)
            {
                //몹과 타겟간의 거리.
                float dist = _body.getPos().getDist(target.getPos());

                //우선 공격유형이 같은지 검사한다.
                int battleType = target.getInfo().getBattleType();
                bool change = BalanceManager.getBattleParameter().shouldChangeTargetByAttackPriority(
                    battleType, dist, reserve, minDist,
                    _body.getInfo().getTacticsAttackPriorityStep());
                if(change)
                {
                    // The stored distance is truncated to an integer, so later comparisons use
                    // whole units. A distance of 120.9 is stored as 120.
                    minDist = (int)dist; //캐스팅
                    reserve = battleType;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A feared enemy that cannot be hit from the current position is rejected unless every
            /// enemy is feared. Then it stays eligible, so the monster still has something to
            /// chase.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                //상대방이 후퇴도망간 상태라면 현재 진형에서 공격할 수 없으면 취소한다.
                if(target.checkState(BuffDebuffMask.Fear))
                {
                    if (!_body.canLaunchSkillToTargetInCurPos(skill, target))
                    {
                        bool valid = true;
                        //적 리스트 검색.
                        List<Monster> list = new List<Monster>();
                        _body.getWorld().getAllEnemyList(_body, ref list);
                        // The scan stops at the first enemy not under Fear. It looks at the whole
                        // enemy list, including dead or invalid monsters.
                        for(int i = 0; i < list.Count; i++)
                        {
                            Monster mob = list[i];
                            if(!mob.checkState(BuffDebuffMask.Fear))
                            {
                                valid = false;
                                break;
                            }
                        }
                        if (!valid)
                        {
                            return true;
                        }
                    }
                }

                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //이동 가능한 대상 체크.
                Vec2 outMovePos = Vec2.Zero;
                if (!_body.getBrain().canMoveForSkill(skill, target, ref outMovePos))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Attack skills are the only skills whose filter returns true here, so only they are
            /// redirected to the anger invoker.
            /// </summary>
            public override bool isPriorAggro()
            {
                return true;
            }
        }

        //------------------------------
        //아래는 브레인이 충돌에 의해서 타겟의 어그로를 얻을때 발동하는 유틸리티함수들이다.
        //------------------------------
        private class AngerTargetFilter : SkillTargetFilter
        {
            /// <summary>
            /// Forced-move search ranks enemies like damage search but adds rejection rules by role
            /// and by the target's current attention.
            /// </summary>
            public AngerTargetFilter(Monster body)
            {
                _body = body;
            }
            public override int getCompareParamIntialVal()
            {
                return 999999999;
            }

            public override int getCompareParamSubIntialVal()
            {
                return -1;
            }

            /// <summary>
            /// Same ranking rule as DamageTargetFilter: the battle parameters compare battle type
            /// and truncated distance against the current pick.
            /// </summary>
            public override bool selectTarget(Skill skill, Monster target, ref int minDist, ref int reserve)
            {
                //몹과 타겟간의 거리.
                float dist = _body.getPos().getDist(target.getPos());

                //우선 공격유형이 같은지 검사한다.
                int battleType = target.getInfo().getBattleType();
                bool change = BalanceManager.getBattleParameter().shouldChangeTargetByAttackPriority(
                    battleType, dist, reserve, minDist,
                    _body.getInfo().getTacticsAttackPriorityStep());
                if(change)
                {
                    minDist = (int)dist; //캐스팅
                    reserve = battleType;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Rejects feared enemies, enemies already most aggroed on this monster, enemies the
            /// skill cannot curse, and enemies already targeting this monster.
            /// </summary>
            public override bool isInvalidTarget(Skill skill, Monster target)
            {
                //서치 불가인 경우.
                if (target.checkState(BuffDebuffMask.Fear))
                {
                    return true;
                }

                //현재 타겟의 마지막 어그로를 가지고 있는 몹이 자신이면 충돌이 일어나지 않는다.
                if (target.getAggroList().getHighestAggroMob() == _body)
                {
                    // Forcing a monster whose highest aggro is already this one would change
                    // nothing, so it is skipped.
                    return true;
                }

                //버프를 적용 할 수 없는 경우.
                if (!skill.canApplyCurse(_body, target))
                {
                    return true;
                }
                // Reads the other monster's brain target, so the result depends on where that
                // monster is in its own think cycle.
                if (target.getCurSkillTarget() == _body)
                {
                    //타겟이 자기 자신을 타겟으로 삼고있으면 강제 타겟팅 대상이 아니다.
                    return true;
                }

                // Plain forced move skips healers, rear attackers and magic roles. Forced move to
                // home accepts only healers and rear attackers. Forced move attack accepts only
                // magic and sniper roles.
                if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForcedMove))
                {
                    int mark_type = target.getInfo().roleType;
                    //방해 가능하지 않는 대상 검사.
                    if (mark_type == (int)MonsterRoleType.Healer
                     || mark_type == (int)MonsterRoleType.Attacker_Rear
                     || mark_type == (int)MonsterRoleType.Magic)
                    {
                        return true;
                    }
                }
                else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForcedMoveToHome))
                {
                    int mark_type = target.getInfo().roleType;
                    //후방이 아닌 대상 방해 불기.
                    if (mark_type != (int)MonsterRoleType.Healer
                    && mark_type != (int)MonsterRoleType.Attacker_Rear)
                    {
                        return true;
                    }
                }
                else if (skill.checkSkillMarkType(Global.SkillMarkTypeMask.ForecedMoveAttack))
                {
                    int mark_type = target.getInfo().roleType;
                    if (mark_type != (int)MonsterRoleType.Magic
                    && mark_type != (int)MonsterRoleType.Sniper)
                    {
                        return true;
                    }
                }

                // Only non-cover-move skills go on to the reachability check through this
                // monster's brain.
                if ((skill.getInfo().header.skillMarkType & Global.SkillMarkTypeMask.CoverMove) != 0)
                {
                    //커버 이동이면 이동 검사를 하지않는다.
                    return false;
                }

                //이동 가능한 대상 체크.
                Vec2 outMovePos = Vec2.Zero;
                if (!_body.getBrain().canMoveForSkill(skill, target, ref outMovePos))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
