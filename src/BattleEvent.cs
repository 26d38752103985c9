/*
 * Drives one skill use by a combatant through cast, execution and per-target hits. Start looks up
 * the skill, turns the caster and plays the cast or taunt animation with magic circle and cast
 * message. Execute, which runs at most once and only after Start, plays the attack animation and,
 * for bullet skills, fires a magic bolt carrying the collected frames. AddFrame receives each hit
 * event, applying heals at once and scheduling melee hits, thrown projectiles or reserved bullet
 * hits along with their effects. Coroutines run on the caster, the target or the battle scene,
 * waiting for the caster's hit-frame delays.
 */
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Event = Core.Event;

[Serializable]
public class BattleEvent
{
    /// <summary>
    /// Added to a target's reserveHits when a rock, coin or bullet hit is scheduled.
    /// </summary>
    public int Id;
    public Combatant Invoker;
    /// <summary>
    /// Bit flags tested with Global.isFlagSet; one event may carry several marks, and Execute picks
    /// the first matching branch in its fixed order.
    /// </summary>
    public int SkillMarkType;
    public int SkillType;
    /// <summary>
    /// A zero vector counts as no target in Start, which then leaves the caster's facing unchanged.
    /// </summary>
    public Vector3 TargetPos;
    /// <summary>
    /// Holds only frames accepted by AddFrame; a bullet skill's magic bolt is handed this list when
    /// it fires.
    /// </summary>
    public List<Event> Frames = new List<Event>();

    /// <summary>
    /// Stays zero until Execute sets it from the caster's centre to TargetPos; SpawnExplosion reads
    /// it after its wait.
    /// </summary>
    Vector3 _effectDir;
    bool _started;
    bool _executed;
    SkillInfo _skillInfo;
    /// <summary>
    /// First damage op's type, or MAX when the skill has none; it needs _skillInfo, which only
    /// Start sets.
    /// </summary>
    int damageType
    {
        get
        {
            if (_skillInfo.damageOp.Count > 0)
                return _skillInfo.damageOp[0].damageType;
            else
                return (int)MonsterSkillDmgAttrType.MAX;//default
        }
    }

    private bool isSkillMarkTypeSet(int checkVal)
    {
        return Global.isFlagSet(SkillMarkType, checkVal);
    }

    /// <summary>
    /// Must run before Execute, which refuses to run until _started is set. _started is set even
    /// when Invoker is missing; Execute then returns without a skill lookup.
    /// </summary>
    public void Start()
    {
        _started = true;

        if(!Invoker)
        {
            Debug.Log("invoker is null");
            return;
        }

        _skillInfo = BalanceManager.getSkillTable().getInfo(SkillType);

        if(SkillType == (int)MonsterSkillType.ShieldAttack)
        {
            Invoker.createShieldEffect();
        }

        // Non-normal triggers show only the reaction balloon for 1.5 and stop here; Execute later
        // sees the same trigger type and does nothing.
        if (_skillInfo.header.triggerType != (int)MonsterSkillTriggerType.Normal)
        {
            Invoker.combatantHud.SpeechBalloonForReaction.ShowCastMessage((MonsterSkillType)SkillType, 1.5f);
            return;
        }

        if (TargetPos.magnitude > 0f)
        {
			Invoker.lookPos( TargetPos );
		}

        // Taunt, healer-to-enemy and flowery-taunt marks cast with the Taunt animation; every
        // other skill uses Cast.
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Taunt) ||
			isSkillMarkTypeSet((int)MonsterSkillMarkType.HealerToEnemy) ||
			isSkillMarkTypeSet((int)MonsterSkillMarkType.FloweryTaunt))
        {
            Invoker.appearance.ChangeAnimationState(AnimationStateType.Taunt,true);
        }
        else
            Invoker.appearance.ChangeAnimationState(AnimationStateType.Cast,true);

        if (MonsterSkillMarkType.canShowMagicCircle(SkillMarkType))
        {
            Invoker.createMagicCircle();
        }

        if(MonsterSkillMarkType.canShowCastMessage(SkillMarkType))
        {
            Invoker.combatantHud.SpeechBalloon.ShowCastMessage((MonsterSkillType)SkillType, 1.5f);
        
            BattleSoundTable.Instance.PlaySkillVoice(Invoker);
            BattleSoundTable.Instance.PlaySkillCastSound(Invoker, SkillMarkType, damageType);
        }
 	}

    public void AddFrame(Event evt)
    {
        if (Invoker == null)
            return;

        // Reflection, absorb and bloodsucking frames are dropped before being stored, so neither
        // Frames nor any effect below sees them.
        if (evt.frame.isReflection || evt.frame.isAbsorb || evt.frame.isBloodsucking)
            return;

        Frames.Add(evt);   

        // The heal amount is added to HP as soon as the frame arrives, with no hit-frame delay,
        // unlike the melee hits below.
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Heal))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                target.combatantHp.Cur += evt.frame.healAmount;

                target.combatantHud.ShowHeal(evt.frame.healAmount);
                BattleEffectUtil.SpawnHealEffect(target);
                BattleSoundTable.Instance.PlayImpactHeal(target);
            }
        }
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Cure))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                BattleEffectUtil.SpawnCureEffect(target);
            }
        }
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Debuff))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                BattleEffectUtil.SpawnDebuffEffect(target);
            }
        }
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Buff))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                BattleEffectUtil.SpawnBuffEffect(target);
            }
        }

        // Buff, debuff, curse and bless frames end here, after the mark effects above, so they
        // never schedule a hit or projectile.
        if (evt.frame.isBuff || evt.frame.isDebuff || evt.frame.isCurse || evt.frame.isBless)  return;

        if (isSkillMarkTypeSet((int)(MonsterSkillMarkType.Melee) | (int)MonsterSkillMarkType.MultiMelee| 
                                  (int)MonsterSkillMarkType.BashMelee| (int)MonsterSkillMarkType.SwingMelee))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                if (evt.frame.lastHit)
                {
                    BattleCamera.Instance.StartLastHit(Invoker, true);
                }

                // Magic melee uses the Skill hit frame, as Execute plays the Skill animation for
                // it. Keep both in step when changing either.
                float delay = Global.isFlagSet(SkillMarkType, (int)MonsterSkillMarkType.Magic) ? Invoker.hitFrame.Skill : Invoker.hitFrame.Attack;

                // Started on the target, so the hit coroutine is tied to the target object rather
                // than the caster.
                target.StartCoroutine(target.hit(delay, Invoker, evt));
                // Skills outside the default physical marks also get an explosion, timed with the
                // same delay as the hit.
                if (!MonsterSkillMarkType.isDefaultPhysicalAtkSkillMarkType(_skillInfo.header.skillMarkType))
                {
                    // 충돌 폭발 연출을 보여줄 것인지 체크해서 필요한 전투원에게만 보이게 한다.
                    bool isSkillInvokerAlsoTarget = true;
                    
                    var skillInfo = _skillInfo;
                    // For a suicide skill the explosion is spawned only from the frame whose
                    // target is the caster itself; frames for other targets skip it.
                    if(MonsterSkillTypeUtil.isSuicideSkill(skillInfo.type) == true)
                    {
                        if(Invoker != target )
                        {
                            isSkillInvokerAlsoTarget = false;
                        }
                    }

                    if (isSkillInvokerAlsoTarget)
                    {
                        BattleScene.Instance.StartCoroutine(SpawnExplosion(delay));
                    }
                }
            }
        }
        else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Rock) || isSkillMarkTypeSet((int)MonsterSkillMarkType.Coin))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                Invoker.StartCoroutine(FireProjectile(Invoker.hitFrame.Attack, target, evt));
            }
        }
        else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Bullet))
        {
            var target = BattleScene.Instance.world.FindCombatant(evt.target);
            if (target != null)
            {
                // Bullet frames only reserve the hit and set the camera here; Execute's magic bolt
                // later receives Frames.
                target.reserveHits.Add(Id);

                if (evt.frame.lastHit)
                {
                    BattleCamera.Instance.StartLastHit(Invoker, false);
                }
            }
        }
    }

    IEnumerator SpawnExplosion(float delay)
    {
        // A zero or negative delay skips the wait, so the explosion shows immediately.
        if (delay > 0.0f)
            yield return BattleScene.Instance.StartCoroutine(BattleScene.Instance.Wait(delay));

        // Single target shows only the effect at TargetPos; zone types around the destination or
        // the caster add an explosion sound; any other apply type shows nothing.
        switch ((MonsterSkillApplyTargetType)_skillInfo.header.applyTargetType)
        {
            case MonsterSkillApplyTargetType.SingleTarget:
                BattleEffectUtil.ShowSingleExplosionEffect(_skillInfo, damageType, TargetPos);
                break;
            case MonsterSkillApplyTargetType.MultiTargetInCircleOfDest:
            case MonsterSkillApplyTargetType.MultiTargetInBoxOfDest:
                BattleEffectUtil.ShowZoneExplosionEffect(_skillInfo, damageType, TargetPos, _effectDir);
                BattleSoundTable.Instance.PlayExplosionSound(damageType, TargetPos);
                break;
            case MonsterSkillApplyTargetType.MultiTargetInCircleOfSelf:
            case MonsterSkillApplyTargetType.MultiTargetInBoxOfSelf:
                Vector3 invokerPos = Invoker.cachedTransform.position;
                BattleEffectUtil.ShowZoneExplosionEffect(_skillInfo, damageType, invokerPos, _effectDir);
                BattleSoundTable.Instance.PlayExplosionSound(damageType, TargetPos);
                break;
        }
    }

	public void Execute()
	{
        // Calling Execute before Start only logs; it does not set _executed, so a later call after
        // Start still runs.
        if (!_started)
        {
            Logger.Log("battle event isn't started");
            return;
        }

        // Repeat calls return here, so the animation and magic bolt happen once per event.
        if (_executed)
            return;
        _executed = true;

        // Non-normal trigger skills finish in Start, so here they neither animate nor reach
        // destroyMagicCircle.
        if (_skillInfo == null || _skillInfo.header.triggerType != (int)MonsterSkillTriggerType.Normal)
        {
            return;
        }

        _effectDir = TargetPos - Invoker.centerPos;

        // Branch order sets priority when several marks are set: Heal, then Buff or Debuff, then
        // Bullet, then melee, then Rock or Coin; the first match wins.
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Heal))
        {
            Invoker.appearance.ChangeAnimationState(AnimationStateType.Skill, true);
        }
        else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Buff) || 
            isSkillMarkTypeSet((int)MonsterSkillMarkType.Debuff))
        {
            Invoker.appearance.ChangeAnimationState(AnimationStateType.Taunt, true);
            BattleSoundTable.Instance.PlaySwishSound(Invoker);
		}
		else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Bullet))
		{
            Invoker.lookPos(TargetPos);
            Invoker.appearance.ChangeAnimationState(AnimationStateType.Skill, true);

            // The bolt waits for the caster's Skill hit frame, matching the Skill animation
            // started above.
            Invoker.StartCoroutine(FireMagicBolt(Invoker.hitFrame.Skill));
            BattleSoundTable.Instance.PlaySwishSound(Invoker);
            BattleSoundTable.Instance.PlayAttackVoice(Invoker.monsterInfo.raceType, Invoker.audio, false);
        }
        else if (isSkillMarkTypeSet((int)(MonsterSkillMarkType.Melee|MonsterSkillMarkType.MultiMelee|
            MonsterSkillMarkType.BashMelee|MonsterSkillMarkType.SwingMelee)))
        {
            Invoker.appearance.ChangeAnimationState(
                Global.isFlagSet(SkillMarkType, (int)MonsterSkillMarkType.Magic)? AnimationStateType.Skill : AnimationStateType.Attack, 
                true
            );
            BattleSoundTable.Instance.PlaySwishSound(Invoker);
            BattleSoundTable.Instance.PlayAttackVoice(Invoker.monsterInfo.raceType, Invoker.audio, false);
		}
		else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Rock) || isSkillMarkTypeSet((int)MonsterSkillMarkType.Coin))
		{
			Invoker.appearance.ChangeAnimationState(AnimationStateType.Attack, true);
			BattleSoundTable.Instance.PlaySwishSound(Invoker);
            BattleSoundTable.Instance.PlayAttackVoice(Invoker.monsterInfo.raceType, Invoker.audio, false);
		}

        // Runs for every normal-trigger skill, including mark combinations that match no branch
        // above.
        Invoker.destroyMagicCircle();
	}

	IEnumerator FireMagicBolt(float delay)
	{
		// Frames is read only after this wait, so frames that AddFrame stores during it are
		// included.
		yield return BattleScene.Instance.StartCoroutine(BattleScene.Instance.Wait(delay));

        if (_skillInfo.damageOp.Count <= 0)
            yield break;

		BattleResource.KeyType key = BattleResource.KeyType.None;
        
        // Only these six damage types have a bolt; any other type leaves key at None and fires
        // nothing.
        switch (_skillInfo.damageOp[0].damageType) 
        {
			case (int)MonsterSkillDmgAttrType.MAGICAL_STRIKE: key = BattleResource.KeyType.CategoryBoltEffectBegin; break;
			case (int)MonsterSkillDmgAttrType.COLD_BEAM: key = BattleResource.KeyType.IceBoltEffect;	break;
			case (int)MonsterSkillDmgAttrType.POISON_WAVE: key = BattleResource.KeyType.PoisonBoltEffect;	break;
			case (int)MonsterSkillDmgAttrType.THUNDER_BLIZZARD: key = BattleResource.KeyType.LightningBoltEffect;	break;
			case (int)MonsterSkillDmgAttrType.HOLY_BLAST: key = BattleResource.KeyType.HolyBoltEffect;	break;
			case (int)MonsterSkillDmgAttrType.DARKNESS_LANCE: key = BattleResource.KeyType.DarkBoltEffect;	break;
		}
		if (key == BattleResource.KeyType.None)
			yield break;

        GameObject projectile = BattleResourcePool.Instance.getAvailableInstance(key);
        // A null from the pool skips the bolt, its camera hook and its shot sound.
        if (projectile == null)
            yield break;

        ProjectileEffect script = projectile.GetComponent<ProjectileEffect>();
        script.Fire(BattleScene.Instance.world, Invoker, TargetPos, Frames, damageType, _skillInfo);

        BattleCamera.Instance.OnFireProjectile(projectile.gameObject);
        BattleSoundTable.Instance.PlayProjectileShotSound(Invoker, damageType);
	}

    IEnumerator FireProjectile(float delay, Combatant target, Event evt)
    {
        // The camera and reserveHits are updated before the wait, so they take effect as soon as
        // the frame is added.
        if (evt.frame.lastHit)
        {
            BattleCamera.Instance.StartLastHit(Invoker, false);
        }

        target.reserveHits.Add(Id);

        yield return BattleScene.Instance.StartCoroutine(BattleScene.Instance.Wait(delay));

        BattleResource.KeyType resourceKey;
        if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Rock))
        {
            // The four listed race types throw FlowerProjectile; every other rock thrower uses
            // CategoryProjectileBegin.
            switch(Invoker.monsterInfo.raceType)
            {
                case 100200: // 식물 몬스터 : 콩주머니
                case 100201: // 식물 몬스터 : 독구슬
                case 100202: // 식물 몬스터 : 댕구알
                case 100203: // 식물 몬스터 : 꽃가지
                    resourceKey = BattleResource.KeyType.FlowerProjectile; break;
                default:
                    resourceKey = BattleResource.KeyType.CategoryProjectileBegin; break;
            }
        }
        else if (isSkillMarkTypeSet((int)MonsterSkillMarkType.Coin))
        {
            resourceKey = BattleResource.KeyType.BulletProjectile;
        }
        else
        {
            resourceKey = BattleResource.KeyType.CategoryProjectileBegin;
        }

        GameObject projectile = BattleResourcePool.Instance.getAvailableInstance(resourceKey);
        if (projectile == null)
            yield break;

        ProjectileEffect script = projectile.GetComponent<ProjectileEffect>();
        // This overload takes the single event, unlike the magic bolt, which takes the whole
        // Frames list.
        script.Fire(BattleScene.Instance.world, Invoker, evt, damageType, _skillInfo);

        BattleCamera.Instance.OnFireProjectile(projectile.gameObject);
    }
}
