using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using static Core.Sandbox;
using Event = Core.Event;
using KeyType = BattleResource.KeyType;

/// <summary>
/// The visual unit of one battle monster: its model (Appearance), its HUD and its effects, driven
/// by the battle's events through BattleWorld. The object stays active for its whole life (its
/// coroutines run on it); a hidden combatant only hides its model and HUD.
/// </summary>
public class Combatant : MonoBehaviour
{
	/// <summary>
	/// Cur is the monster's HP as the battle reports it; Appear is the value shown, which follows
	/// Cur over about a second.
	/// </summary>
	public class HpInfo
	{
		public float Max;
		public float Cur;
		public float Appear;
	}

	public MonsterProxy proxy { get; private set; }
	public MonsterInfo monsterInfo { get { return proxy.getMonsterInfo(); } }
	public int teamFlag { get; private set; }
	public bool isHelper { get; private set; }
	public bool isRaidMonster { get; private set; }
	public Transform cachedTransform { get; private set; }
	public Appearance appearance { get; private set; }
	public CombatantHud combatantHud { get; private set; }
	public AnimationHitFrame hitFrame { get; private set; }
	public readonly HpInfo combatantHp = new HpInfo();
	public readonly List<int> reserveHits = new List<int>();
	public List<Tuple2> buffDebuffs { get; private set; }

	/// <summary>
	/// reserveDead is set when the battle reports the death, didDead once the death is shown (after
	/// the hits still on their way have landed).
	/// </summary>
	public bool didDead { get; private set; }
	public bool reserveDead { get; private set; }

	private bool _hidden;
	private bool _destroyed;
	private Vector3 _moveDest;
	private float _moveSpeed;
	private bool _moving;
	private GameObject _selectCircle;
	private GameObject _magicCircle;
	private readonly Dictionary<int, GameObject> _stateEffects = new Dictionary<int, GameObject>();

	/// <summary>
	/// Height of the model's head above its feet.
	/// </summary>
	public float headTopOffset
	{
		get { return appearance != null ? appearance.Height * 2f : 1f; }
	}

	public Vector3 centerPos
	{
		get { return cachedTransform.position + new Vector3(0f, headTopOffset * 0.5f, 0f); }
	}

	public static Combatant Create(int teamFlag, MonsterProxy monster, bool isHelper)
	{
		Combatant combatant = new GameObject(monster.uid).AddComponent<Combatant>();
		combatant.Init(teamFlag, monster, isHelper);
		BattleScene.Instance.world.combatants[monster.uid] = combatant;
		return combatant;
	}

	void Init(int flag, MonsterProxy monster, bool helper)
	{
		proxy = monster;
		teamFlag = flag;
		isHelper = helper;
		cachedTransform = transform;
		buffDebuffs = new List<Tuple2>();
		gameObject.AddComponent<AudioSource>();

		BattleSceneParam param = BattleScene.Instance.param;
		isRaidMonster = param.battleType == BattleType.Raid && monsterInfo.isBoss();

		// The position of the last wave when it is being restored, else where the battle put it.
		Vector3? prevPos = param.restoreCombatantPosition ? param.getPrevCombatantPosition(monster.uid) : null;
		cachedTransform.position = prevPos ?? BattleWorld.ToWorldPos(monster.getMonster().getPos());
		cachedTransform.rotation = Quaternion.LookRotation(teamFlag == 0 ? Vector3.right : Vector3.left);
		_moveDest = cachedTransform.position;

		appearance = Appearance.Create(monsterInfo);
		if (appearance != null)
		{
			appearance.transform.parent = cachedTransform;
			appearance.transform.localPosition = appearance.ModelInfo != null ? appearance.ModelInfo.Offset : Vector3.zero;
			appearance.transform.localRotation = Quaternion.identity;
			appearance.SetVisible(true);
		}
		Animator animator = appearance != null ? appearance.CachedAnimator : null;
		hitFrame = AnimationHitFrameDB.Instance.Find(animator != null ? animator.name : string.Empty);

		combatantHp.Max = proxy.getMaxHp();
		combatantHp.Cur = proxy.getCurHp();
		combatantHp.Appear = combatantHp.Cur;

		combatantHud = CombatantHudPool.Instance.Get();
		if (combatantHud != null)
		{
			combatantHud.Init(this);
			combatantHud.SetHpRatio(HpRatio(combatantHp.Appear));
		}

		if (monster.isDead())
		{
			didDead = true;
			SetHidden(true);
		}
	}

	float HpRatio(float hp)
	{
		return combatantHp.Max > 0f ? Mathf.Clamp01(hp / combatantHp.Max) : 0f;
	}

	void Update()
	{
		float scale = BattleScene.Instance != null ? BattleScene.Instance.timeScale : 1f;

		if (_moving)
		{
			Vector3 pos = Vector3.MoveTowards(cachedTransform.position, _moveDest, _moveSpeed * Time.deltaTime * scale);
			cachedTransform.position = pos;
			if ((pos - _moveDest).sqrMagnitude < 0.0001f)
			{
				_moving = false;
				if (appearance != null && appearance.CurAnimationState == AnimationStateType.Move)
					appearance.ChangeAnimationState(AnimationStateType.Idle, false);
			}
		}

		if (combatantHp.Appear != combatantHp.Cur)
		{
			combatantHp.Appear = Mathf.MoveTowards(combatantHp.Appear, combatantHp.Cur, Mathf.Max(1f, combatantHp.Max) * Time.deltaTime * scale);
			if (combatantHud != null)
				combatantHud.SetHpRatio(HpRatio(combatantHp.Appear));
		}
	}

	void SetHidden(bool hidden)
	{
		_hidden = hidden;
		if (appearance != null)
			appearance.SetVisible(!hidden);
		if (combatantHud != null)
		{
			if (hidden)
				combatantHud.Deactivate();
			else
				combatantHud.Activate();
		}
	}

	public bool isHidden
	{
		get { return _hidden; }
	}

	// ---- selection ------------------------------------------------------------------------------

	public void Select()
	{
		if (_selectCircle == null)
			_selectCircle = BattleEffectUtil.Attach(KeyType.SelectCircle, this, BattleEffectUtil.AttachPosition.Foot, Vector3.zero);
	}

	public void unselect()
	{
		PoolingEffect.Release(_selectCircle);
		_selectCircle = null;
	}

	// ---- what the battle reports ------------------------------------------------------------------

	public void lookPos(Vector3 pos)
	{
		if (appearance != null && !_hidden)
			appearance.Look(pos);
	}

	/// <summary>
	/// Walks to pos at speed (world units a second of battle time); at once while the world jumps.
	/// </summary>
	public void moveTo(Vector3 pos, float speed)
	{
		_moveDest = pos;
		_moveSpeed = speed;
		if (BattleScene.Instance.world.instant)
		{
			snap(pos);
			return;
		}
		_moving = true;
		lookPos(pos);
		if (appearance != null && !_hidden && !didDead)
			appearance.ChangeAnimationState(AnimationStateType.Move, false);
	}

	public void snap(Vector3 pos)
	{
		_moving = false;
		_moveDest = pos;
		cachedTransform.position = pos;
	}

	/// <summary>
	/// Puts the combatant where the battle has its monster and shows the HP it has.
	/// </summary>
	public void syncToWorld()
	{
		snap(BattleWorld.ToWorldPos(proxy.getMonster().getPos()));
		combatantHp.Cur = proxy.getCurHp();
		combatantHp.Appear = combatantHp.Cur;
		if (combatantHud != null)
			combatantHud.SetHpRatio(HpRatio(combatantHp.Appear));
	}

	public void warp(Vector3 pos, BattleEventType type)
	{
		snap(pos);
		if (BattleScene.Instance.world.instant)
			return;
		switch (type)
		{
		case BattleEventType.WarpPush:
			BattleEffectUtil.Spawn(KeyType.PushEffect, pos);
			break;
		case BattleEventType.WarpPull:
			BattleEffectUtil.Spawn(KeyType.PullEffect, pos);
			break;
		default:
			BattleEffectUtil.Spawn(KeyType.PlayerTeleportEffect, pos);
			break;
		}
	}

	public void setBuffDebuffs(List<Tuple2> list)
	{
		buffDebuffs = new List<Tuple2>(list);
		if (combatantHud == null)
			return;
		combatantHud.SetHasBuff(buffDebuffs.Exists(t => t.y > 0));
		combatantHud.SetHasDebuff(buffDebuffs.Exists(t => t.y < 0));
	}

	/// <summary>
	/// Shows a landed hit after delay seconds of battle time: the damage or miss text, the hit
	/// effect and the end of a last-hit slow motion.
	/// </summary>
	public IEnumerator hit(float delay, Combatant attacker, Event evt)
	{
		if (delay > 0f)
			yield return BattleScene.Instance.StartCoroutine(BattleScene.Instance.Wait(delay));

		reserveHits.Remove(evt.id);
		BattleCamera.Instance.OnHit(this);

		if (_hidden || evt.frame == null)
			yield break;

		if (combatantHud != null)
			combatantHud.ShowHitInfo(attacker != null ? attacker : this, evt);

		Frame frame = evt.frame;
		if (!frame.isEvade && frame.damage > 0)
		{
			KeyType key = frame.isStrongDmg ? KeyType.StrongHitEffet : (frame.isWeakDmg ? KeyType.WeakHitEffect : KeyType.HitEffect);
			BattleEffectUtil.Spawn(key, centerPos);
			if (frame.damageToShield)
				createShieldEffect();
		}
	}

	public void createMagicCircle()
	{
		if (_magicCircle == null)
			_magicCircle = BattleEffectUtil.Attach(KeyType.MagicCircle, this, BattleEffectUtil.AttachPosition.Foot, Vector3.zero);
	}

	public void destroyMagicCircle()
	{
		if (_magicCircle == null)
			return;
		PoolingEffect.Release(_magicCircle);
		_magicCircle = null;
		BattleEffectUtil.Spawn(KeyType.MagicCircleBurst, cachedTransform.position);
	}

	public void createShieldEffect()
	{
		GameObject effect = BattleEffectUtil.Spawn(KeyType.ShieldEffect, centerPos);
		if (effect != null)
			effect.transform.parent = cachedTransform;
	}

	public void addState(int stateType)
	{
		if (combatantHud != null)
			combatantHud.OnAddState(stateType);
		if (BattleScene.Instance.world.instant || _stateEffects.ContainsKey(stateType))
			return;

		KeyType key = StateEffectKey(stateType);
		if (key == KeyType.None)
			return;
		BattleEffectConfig.StateEffect config = stateType == (int)MonsterSkillStateType.ANGER ? BattleEffectConfig.GetAngerEffectConfig() : BattleEffectConfig.GetStateEffectConfig(stateType);
		BattleEffectUtil.AttachPosition attach = config != null ? config.attachPosition : BattleEffectUtil.AttachPosition.BodyCenter;
		Vector3 offset = config != null ? config.offset : Vector3.zero;
		GameObject effect = BattleEffectUtil.Attach(key, this, attach, offset);
		if (effect != null)
			_stateEffects[stateType] = effect;
	}

	public void removeState(int stateType)
	{
		if (combatantHud != null)
			combatantHud.OnRemoveState(stateType);
		GameObject effect;
		if (_stateEffects.TryGetValue(stateType, out effect))
		{
			PoolingEffect.Release(effect);
			_stateEffects.Remove(stateType);
		}
	}

	public void removeAllStateEffects()
	{
		foreach (GameObject effect in _stateEffects.Values)
			PoolingEffect.Release(effect);
		_stateEffects.Clear();
		if (combatantHud != null)
			combatantHud.HideState();
	}

	static KeyType StateEffectKey(int stateType)
	{
		switch ((MonsterSkillStateType)stateType)
		{
		case MonsterSkillStateType.BLIND: return KeyType.BlindAbnormalEffect;
		case MonsterSkillStateType.STUN: return KeyType.StunAbnormalEffect;
		case MonsterSkillStateType.FEAR: return KeyType.FearAbnormalEffect;
		case MonsterSkillStateType.SILENCE: return KeyType.SilenceAbnormalEffect;
		case MonsterSkillStateType.FROZEN: return KeyType.FrozenAbnormalEffect;
		case MonsterSkillStateType.POISONING: return KeyType.PoisonAbnormalEffect;
		case MonsterSkillStateType.ANGER: return KeyType.AngerEffect;
		case MonsterSkillStateType.TACTICIAN: return KeyType.TacticianAbnormalEffect;
		case MonsterSkillStateType.NEWTYPE: return KeyType.NewTypeAbnormalEffect;
		default: return KeyType.None;
		}
	}

	/// <summary>
	/// The battle reports the death; it is shown once the hits still on their way have landed (or
	/// after two seconds), at once while the world jumps.
	/// </summary>
	public void die(Combatant killer)
	{
		if (didDead || reserveDead)
			return;
		reserveDead = true;
		if (BattleScene.Instance.world.instant)
		{
			ShowDeath(false);
			return;
		}
		StartCoroutine(Die_Internal());
	}

	IEnumerator Die_Internal()
	{
		float waited = 0f;
		while (reserveHits.Count > 0 && waited < 2f)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		ShowDeath(true);
		yield return StartCoroutine(BattleScene.Instance.Wait(BattleConstant.DeadDelay));
		if (didDead)
		{
			BattleEffectUtil.Spawn(teamFlag == 0 ? KeyType.RedTeamTombStone : KeyType.WildMonsterDieEffect, cachedTransform.position);
			SetHidden(true);
		}
	}

	void ShowDeath(bool animate)
	{
		reserveDead = false;
		didDead = true;
		_moving = false;
		reserveHits.Clear();
		removeAllStateEffects();
		destroyMagicCircle();
		combatantHp.Cur = 0f;
		if (combatantHud != null)
		{
			combatantHud.HideHpBar();
			combatantHud.HideBuffDebuff();
		}
		if (animate && appearance != null && !_hidden)
		{
			appearance.ChangeAnimationState(AnimationStateType.Die, true);
			BattleSoundTable.Instance.PlayRandomVoice(monsterInfo.raceType, audio);
		}
		else
		{
			SetHidden(true);
		}
	}

	// ---- entering and leaving the field --------------------------------------------------------------

	/// <summary>
	/// Appears on the field where the battle has the monster, after delay seconds of battle time.
	/// </summary>
	public void spawn(float delay)
	{
		if (didDead)
			return;
		if (delay <= 0f || BattleScene.Instance.world.instant)
		{
			Appear(!BattleScene.Instance.world.instant);
			return;
		}
		SetHidden(true);
		StartCoroutine(Spawn_Internal(delay));
	}

	IEnumerator Spawn_Internal(float delay)
	{
		yield return StartCoroutine(BattleScene.Instance.Wait(delay));
		if (!didDead)
			Appear(true);
	}

	void Appear(bool withEffect)
	{
		syncToWorld();
		SetHidden(false);
		if (!withEffect)
			return;
		BattleEffectUtil.Spawn(teamFlag == 0 ? KeyType.PlayerSpawnEffect : KeyType.SpawnEffect, cachedTransform.position);
		if (appearance != null)
			appearance.ChangeAnimationState(AnimationStateType.Appear, true);
	}

	/// <summary>
	/// Leaves the field (shifted out, or between waves); spawn brings it back.
	/// </summary>
	public void despawn()
	{
		_moving = false;
		removeAllStateEffects();
		destroyMagicCircle();
		if (!_hidden && !BattleScene.Instance.world.instant && teamFlag == 0)
			BattleEffectUtil.Spawn(KeyType.PlayerDisapperEffecct, cachedTransform.position);
		SetHidden(true);
	}

	public void disappear(bool withEffect)
	{
		if (withEffect && !_hidden && !BattleScene.Instance.world.instant)
			BattleEffectUtil.Spawn(KeyType.RaidBossDisappearEffect, cachedTransform.position);
		SetHidden(true);
	}

	/// <summary>
	/// Enters from a barrel: the model shows after the barrel has stood for duration seconds.
	/// </summary>
	public IEnumerator startFromBarrel(float duration)
	{
		SetHidden(true);
		GameObject barrel = BattleEffectUtil.Attach(KeyType.NormalMonsterBarrel, this, BattleEffectUtil.AttachPosition.Foot, Vector3.zero);
		yield return new WaitForSeconds(duration);
		PoolingEffect.Release(barrel);
		BattleEffectUtil.Spawn(KeyType.BarrelAttachEffect, cachedTransform.position);
		if (!didDead && this != null)
		{
			SetHidden(false);
			if (appearance != null)
				appearance.ChangeAnimationState(AnimationStateType.Win, true);
		}
	}

	/// <summary>
	/// Removes the combatant: its HUD goes back to the pool, its model to the model pool.
	/// </summary>
	public void destroy()
	{
		if (_destroyed)
			return;
		_destroyed = true;
		removeAllStateEffects();
		unselect();
		if (_magicCircle != null)
		{
			PoolingEffect.Release(_magicCircle);
			_magicCircle = null;
		}
		if (combatantHud != null)
		{
			combatantHud.Destroy();
			combatantHud = null;
		}
		if (appearance != null)
		{
			appearance.Destroy();
			ModelPool.Instance.Pool(appearance.gameObject);
			appearance = null;
		}
		Object.Destroy(gameObject);
	}
}
