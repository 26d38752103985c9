using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using static Core.Sandbox;
using Event = Core.Event;

/// <summary>
/// The battle on screen. It runs the simulation (a Core.Sandbox.WorldProxy, kept in the scene param
/// so that it outlives a reload of the scene between waves) one tick every AdvanceDelay seconds of
/// battle time, and plays what the simulation reports on the combatants. The handler of the battle
/// mode builds the teams and talks to the server; the world tells the battle screen when a wave
/// starts, is cleared, and when the battle is won or lost.
/// A replay (param.replayMode) builds the battle afresh from the same seed and teams and plays the
/// recorded wave up to its length.
/// </summary>
public class BattleWorld : MonoBehaviour
{
	public delegate void DelegateStart();
	public delegate void DelegateCompleteWave();
	public delegate void DelegateClear();
	public delegate void DelegateDefeat();
	public delegate void DelegateCombatantDie(Combatant combatant);

	public DelegateStart OnStart;
	public DelegateCompleteWave OnClearWave;
	public DelegateClear OnClear;
	public DelegateDefeat OnDefeat;
	public DelegateCombatantDie OnCombatantDie;

	public readonly Dictionary<string, Combatant> combatants = new Dictionary<string, Combatant>();
	public readonly List<BattleTeam> battleTeams = new List<BattleTeam>();

	public WorldProxy proxy { get; private set; }
	public BattleWorldHandler handler { get; private set; }

	/// <summary>
	/// Ticks run since the wave started; -1 before it runs.
	/// </summary>
	public int advanceId { get; private set; }

	/// <summary>
	/// True while the world jumps ticks at once: the combatants take the outcome without effects.
	/// </summary>
	public bool instant { get; private set; }

	private BattleSceneParam _param;
	private readonly Dictionary<int, BattleEvent> _battleEvents = new Dictionary<int, BattleEvent>();
	private int _seed;
	private bool _running;
	private bool _startRequested;
	private float _accumTime;
	private float _timeScale = 1f;
	private BattleSceneParam.ReplayData _replay;
	private BattleProtocol _protocol;

	public BattleWorld()
	{
		advanceId = -1;
	}

	public List<TeamProxy> teamProxies
	{
		get { return proxy != null ? proxy.getTeams() : new List<TeamProxy>(); }
	}

	public int accumTick
	{
		get { return proxy != null ? proxy.accumTick : 0; }
	}

	public int limitTick
	{
		get { return proxy != null ? proxy.limitTick : 0; }
	}

	/// <summary>
	/// True from the start request until the wave is over.
	/// </summary>
	public bool isStarted
	{
		get { return _startRequested || _running; }
	}

	/// <summary>
	/// A position of the simulation (one cell is CellSize units) on the field: one cell is one unit,
	/// the field's y is the ground's z.
	/// </summary>
	public static Vector3 ToWorldPos(Vec2 pos)
	{
		return new Vector3(pos.x / BattleConstant.CellSize, 0f, pos.y / BattleConstant.CellSize);
	}

	// ---- building ---------------------------------------------------------------------------------

	/// <summary>
	/// Sets the battle up for the scene: the simulation of the scene param when there is one (the
	/// next wave, or back from shifting members), else a new one that the handler fills.
	/// </summary>
	public void initialize()
	{
		_param = BattleScene.Instance.param;
		Subscribe();

		handler = _param.CreateHandler();
		if (handler != null)
		{
			handler.transform.parent = transform;
		}

		GameObject stage = BattleStage.Load(_param.stageType, 1, BattleConstant.GridWidth, BattleConstant.GridHeight);
		if (stage != null)
		{
			stage.transform.parent = transform;
		}

		if (_param.replayMode)
		{
			_replay = _param.replayIdx >= 0 && _param.replayIdx < _param.replayDatas.Count ? _param.replayDatas[_param.replayIdx] : null;
		}

		if (_param.worldProxy == null || _param.replayMode)
		{
			BuildWorld();
		}
		else
		{
			proxy = _param.worldProxy;
			_seed = _param.seed;
			_protocol.setup(proxy);
		}
		EnterAllTeams();
		_param.restoreCombatantPosition = false;
	}

	/// <summary>
	/// Builds the battle again with the scene param as it is now (helpers chosen); only before the
	/// battle has started.
	/// </summary>
	public void reloadWorld()
	{
		BuildWorld();
		EnterAllTeams();
	}

	void BuildWorld()
	{
		ClearVisuals();
		_seed = _param.seed;
		proxy = new WorldProxy((int)_param.battleType, _seed, BattleConstant.CellSize, BattleConstant.GridWidth, BattleConstant.GridHeight);
		_param.worldProxy = proxy;
		Subscribe();
		_protocol.setup(proxy);
		_running = false;
		_startRequested = false;
		advanceId = -1;

		if (handler != null)
		{
			handler.CreateTeam();
		}
		// Modes whose handler builds no team (world boss, game event) fight the player's team
		// against the mode's own enemy.
		if (proxy.getTeams().Count == 0)
		{
			AddPlayerTeam(_param.redScheme != null ? _param.redScheme : Session.Instance.teamInfo.makeMainTeam(true));
			if (_param.battleType == BattleType.WorldBoss)
			{
				WorldBossBattleSceneParam worldBoss = _param as WorldBossBattleSceneParam;
				if (worldBoss != null)
				{
					proxy.addWorldBossMob(worldBoss.WorldBossType);
				}
			}
			else if (_param.battleType == BattleType.GameEvent)
			{
				GameEventBattleSceneParam gameEvent = _param as GameEventBattleSceneParam;
				if (gameEvent != null)
				{
					MonsterTeamInfo preset = new MonsterTeamInfo();
					BalanceManager.getStageTable().createPresetTeamInfo(gameEvent.PresetName, ref preset);
					AddTeam(1, preset, false);
				}
			}
		}
	}

	/// <summary>
	/// The player's side: the team with the chosen monster helpers among its members, and the team
	/// helper as a helper team of its own.
	/// </summary>
	internal TeamProxy AddPlayerTeam(MonsterTeamInfo team)
	{
		MonsterTeamInfo teamInfo = CopyTeam(team, false);
		foreach (MonsterHelperInfo helper in _param.monsterHelperList)
		{
			if (helper.MonsterInfo == null || helper.Tactics == null)
				continue;
			teamInfo.monsters.Add(helper.MonsterInfo);
			teamInfo.tactics.personal.Add(helper.Tactics);
		}
		TeamProxy ret = proxy.addTeam(0, teamInfo, false);

		MonsterTeamScheme teamHelper = _param.getTeamHelper(0);
		if (teamHelper != null)
		{
			proxy.addTeam(0, teamHelper, true);
		}
		return ret;
	}

	/// <summary>
	/// Adds a side to the battle. copy gives the battle copies of the monsters, so that the battle
	/// leaves the team as it was (a test team fights again in its replay).
	/// </summary>
	public TeamProxy AddTeam(int teamFlag, MonsterTeamInfo team, bool copy)
	{
		return proxy.addTeam(teamFlag, copy ? CopyTeam(team, true) : team, false);
	}

	/// <summary>
	/// A new team of the same members and a copy of the tactics; with cloneMonsters the members are
	/// copies too.
	/// </summary>
	static MonsterTeamInfo CopyTeam(MonsterTeamInfo team, bool cloneMonsters)
	{
		MonsterTeamInfo teamInfo = new MonsterTeamInfo();
		teamInfo._id = team._id;
		teamInfo.level = team.level;
		teamInfo.exp = team.exp;
		teamInfo.tactics = team.tactics != null ? (TeamTacticsInfo)team.tactics.Clone() : new TeamTacticsInfo();
		foreach (MonsterInfo monster in team.monsters)
		{
			teamInfo.monsters.Add(cloneMonsters ? (MonsterInfo)monster.Clone() : monster);
		}
		teamInfo.achievement.AddRange(team.achievement);
		return teamInfo;
	}

	public TeamProxy addStageMob(int teamFlag, int stageId, int levelIdx, int waveIdx)
	{
		return proxy.addStageMob(teamFlag, stageId, levelIdx, waveIdx);
	}

	public TeamProxy addSurvivalMob(int magicAttr, int waveIdx)
	{
		return proxy.addSurvivalMob(magicAttr, waveIdx);
	}

	/// <summary>
	/// Takes the teams of the flag out of the battle, with their combatants.
	/// </summary>
	public void destroyAllTeamByTeamFlag(int teamFlag)
	{
		for (int i = battleTeams.Count - 1; i >= 0; --i)
		{
			BattleTeam team = battleTeams[i];
			if (team.teamFlag != teamFlag)
				continue;
			foreach (Combatant combatant in team.combatants)
			{
				if (combatant == null)
					continue;
				combatants.Remove(combatant.proxy.uid);
				combatant.destroy();
			}
			battleTeams.RemoveAt(i);
			Object.Destroy(team.gameObject);
		}
		proxy.destroyAllTeamByTeamFlag(teamFlag);
		DispatchPending();
	}

	void EnterAllTeams()
	{
		foreach (TeamProxy team in proxy.getTeams())
		{
			EnterTeam(team);
		}
	}

	/// <summary>
	/// Puts the team's living members on the field (the team's BattleTeam is made the first time).
	/// </summary>
	public void EnterTeam(TeamProxy team)
	{
		if (team == null)
			return;
		BattleTeam battleTeam = battleTeams.Find(t => t.proxy == team);
		if (battleTeam == null)
		{
			battleTeam = new GameObject("BattleTeam_" + team.teamName).AddComponent<BattleTeam>();
			battleTeam.transform.parent = transform;
			battleTeam.proxy = team;
			battleTeams.Add(battleTeam);
		}
		battleTeam.enter(false);
		DispatchPending();
	}

	/// <summary>
	/// A member that joined during the battle (survival refills) enters its team's field.
	/// </summary>
	void EnterJoined(string uid)
	{
		foreach (BattleTeam team in battleTeams)
		{
			MonsterProxy monster = team.proxy.findMonster(uid);
			if (monster != null)
			{
				team.enterMonster(monster, true);
				return;
			}
		}
	}

	void ClearVisuals()
	{
		foreach (Combatant combatant in new List<Combatant>(combatants.Values))
		{
			if (combatant != null)
				combatant.destroy();
		}
		combatants.Clear();
		foreach (BattleTeam team in battleTeams)
		{
			if (team != null)
				Object.Destroy(team.gameObject);
		}
		battleTeams.Clear();
		_battleEvents.Clear();
	}

	public void Destroy()
	{
		Unsubscribe();
		ClearVisuals();
		if (handler != null)
		{
			Object.Destroy(handler.gameObject);
		}
		Object.Destroy(gameObject);
	}

	void OnDestroy()
	{
		Unsubscribe();
	}

	/// <summary>
	/// The world takes the simulation's events from the scene's BattleProtocol.
	/// </summary>
	void Subscribe()
	{
		if (_protocol != null)
			return;
		_protocol = BattleProtocol.Instance;
		_protocol.dispatchEvent += OnEvent;
	}

	void Unsubscribe()
	{
		if (!ReferenceEquals(_protocol, null))
			_protocol.dispatchEvent -= OnEvent;
		_protocol = null;
	}

	// ---- running ------------------------------------------------------------------------------------

	/// <summary>
	/// The player asks to start: the handler sees to the cost and the server and then runs the
	/// world, or calls OnFailedStartingBattle.
	/// </summary>
	public void StartBattle()
	{
		if (isStarted)
			return;
		_startRequested = true;
		if (handler != null)
			handler.StartBattle();
		else
			Run(true);
	}

	public void OnFailedStartingBattle()
	{
		_startRequested = false;
	}

	/// <summary>
	/// Makes the world ready for the next wave of the same battle; Run starts it.
	/// </summary>
	public void startWorld()
	{
		_running = false;
		_startRequested = false;
		advanceId = -1;
		_battleEvents.Clear();
		DispatchPending();
	}

	/// <summary>
	/// Runs the world. startWave starts a wave of the live battle: it is recorded for the replay and
	/// OnStart is told; a replay or a jump goes on without it.
	/// </summary>
	public void Run(bool startWave)
	{
		// The server may hand out another seed at the start (world boss): the battle is built
		// again with it.
		if (!_param.replayMode && !_param.isStarted && _seed != _param.seed)
		{
			reloadWorld();
		}
		if (!proxy.isStarted() || (startWave && proxy.isFinished()))
		{
			proxy.start();
		}
		_running = true;
		_startRequested = false;
		if (advanceId < 0)
			advanceId = 0;

		if (startWave && !_param.replayMode)
		{
			_replay = new BattleSceneParam.ReplayData(_param.curWave - 1, proxy.accumTick);
			_param.replayDatas.Add(_replay);
			try
			{
				if (OnStart != null)
					OnStart();
			}
			finally
			{
				_param.isStarted = true;
			}
		}
		DispatchPending();
	}

	public void SetTimeScale(float scale)
	{
		_timeScale = scale;
	}

	void Update()
	{
		if (!_running || proxy == null)
			return;

		_accumTime += Time.deltaTime * _timeScale;
		while (_running && _accumTime >= BattleConstant.AdvanceDelay)
		{
			_accumTime -= BattleConstant.AdvanceDelay;
			Advance();
		}
		UpdateRaidState();
	}

	void Advance()
	{
		bool alive = proxy.update();
		advanceId++;
		if (!_param.replayMode && !instant)
			_param.stopWatch.addTick(1);
		DispatchPending();

		bool replayOver = _param.replayMode && _replay != null && _replay.maxTick >= 0 && accumTick >= _replay.maxTick;
		if (!alive || replayOver)
		{
			_running = false;
			if (!instant)
				StartCoroutine(GameOver(proxy.getWinTeamFlag()));
		}
	}

	/// <summary>
	/// A won wave goes on to the next or, the last one, ends the battle; a lost or drawn one ends it
	/// (an adventure may still continue from there). A replay just stops at its end.
	/// </summary>
	IEnumerator GameOver(int winTeamFlag)
	{
		if (_param.replayMode)
		{
			BattleScene.Instance.Pause();
			yield break;
		}
		if (_replay != null)
		{
			_replay.maxTick = proxy.accumTick - _replay.accumTick;
		}

		yield return new WaitForSeconds(BattleConstant.GameOverDelay);

		if (winTeamFlag == 0)
		{
			if (_param.isLastWave)
			{
				if (OnClear != null)
					OnClear();
				End(winTeamFlag);
			}
			else
			{
				if (OnClearWave != null)
					OnClearWave();
				if (handler != null)
					handler.StartCoroutine(handler.MoveNextWave());
			}
		}
		else
		{
			if (OnDefeat != null)
				OnDefeat();
			End(winTeamFlag);
		}
	}

	void End(int winTeamFlag)
	{
		if (handler != null)
			handler.StartCoroutine(handler.End(winTeamFlag));
		else
			SceneLoader.Instance.Load(_param.nextScene);
	}

	/// <summary>
	/// Runs the world at once up to tick; false when tick has already passed (the world must then
	/// be built again).
	/// </summary>
	public bool jump(int tick)
	{
		if (proxy == null || tick < accumTick)
			return false;

		instant = true;
		bool wasRunning = _running;
		if (!proxy.isStarted())
			proxy.start();
		_running = true;
		while (_running && accumTick < tick)
		{
			Advance();
		}
		_running = wasRunning && _running;
		instant = false;

		foreach (Combatant combatant in combatants.Values)
		{
			if (combatant != null && !combatant.didDead)
				combatant.syncToWorld();
		}
		return true;
	}

	void UpdateRaidState()
	{
		if (_param.battleType != BattleType.Raid || BattlePlayer.Instance == null)
			return;
		RaidStateWidget widget = BattlePlayer.Instance.RaidStateWidget;
		RaidBattleSceneParam raid = _param as RaidBattleSceneParam;
		if (widget == null || !widget.gameObject.activeInHierarchy || raid == null || raid.RaidInfo == null || findRaidBoss() == null)
			return;
		if (raid.RaidInfo.bossRepulseDamage > 0)
			widget.SetRepulseState(proxy.getRaidDamage());
		widget.UpdateShields();
	}

	// ---- finding --------------------------------------------------------------------------------------

	public Combatant FindCombatant(string uid)
	{
		Combatant combatant;
		if (uid != null && combatants.TryGetValue(uid, out combatant) && combatant != null)
			return combatant;
		return null;
	}

	public Combatant FindCombatantByUid(string uid) { return FindCombatant(uid); }

	public Combatant findRaidBoss()
	{
		return FindBoss();
	}

	public Combatant findWorldBoss()
	{
		return FindBoss();
	}

	Combatant FindBoss()
	{
		TeamProxy enemy = teamProxies.FindLast(t => t.teamFlag == 1);
		MonsterProxy boss = enemy != null ? enemy.getBoss() : null;
		return boss != null ? FindCombatant(boss.uid) : null;
	}

	/// <summary>
	/// The battle power of the living members of a side, with or without its helpers.
	/// </summary>
	public int getBattlePower(int teamFlag, bool includeHelper)
	{
		int power = 0;
		foreach (BattleTeam team in battleTeams)
		{
			if (team.teamFlag != teamFlag)
				continue;
			foreach (Combatant combatant in team.combatants)
			{
				if (combatant == null || combatant.proxy.isDead())
					continue;
				if (!includeHelper && combatant.isHelper)
					continue;
				power += combatant.proxy.getBattlePower();
			}
		}
		return power;
	}

	// ---- what the simulation reports --------------------------------------------------------------------

	void DispatchPending()
	{
		Subscribe();
		bool exceptionOccured = false;
		_protocol.dispatch(ref exceptionOccured);
	}

	void OnEvent(Event e)
	{
		switch (e.type)
		{
		case BattleEventType.Move:
			{
				Combatant combatant = FindCombatant(e.invoker);
				if (combatant != null)
				{
					// The simulation moves speed units a tick.
					float speed = e.speed / BattleConstant.CellSize * Global.timeToTick(1000);
					combatant.moveTo(ToWorldPos(e.pos), speed);
				}
			}
			break;
		case BattleEventType.LaunchSkill:
			if (!instant)
			{
				BattleEvent battleEvent = new BattleEvent();
				battleEvent.Id = e.id;
				battleEvent.Invoker = FindCombatant(e.invoker);
				battleEvent.SkillType = e.skillType;
				battleEvent.SkillMarkType = e.skillMarkType;
				battleEvent.TargetPos = ToWorldPos(e.pos);
				_battleEvents[e.id] = battleEvent;
				battleEvent.Start();
			}
			break;
		case BattleEventType.ExecuteSkill:
			{
				BattleEvent battleEvent;
				if (!instant && _battleEvents.TryGetValue(e.id, out battleEvent) && battleEvent.Invoker != null)
					battleEvent.Execute();
			}
			break;
		case BattleEventType.CancelSkill:
			{
				Combatant combatant = FindCombatant(e.invoker);
				if (combatant != null)
					combatant.destroyMagicCircle();
				_battleEvents.Remove(e.id);
			}
			break;
		case BattleEventType.AddBattleFrame:
			ApplyFrame(e);
			break;
		case BattleEventType.StateAdd:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
					combatant.addState(e.stateType);
			}
			break;
		case BattleEventType.StateRemove:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
					combatant.removeState(e.stateType);
			}
			break;
		case BattleEventType.Die:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
				{
					combatant.die(FindCombatant(e.invoker));
					if (OnCombatantDie != null && !instant)
						OnCombatantDie(combatant);
				}
			}
			break;
		case BattleEventType.Spawn:
		case BattleEventType.Appear:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant == null)
					EnterJoined(e.target);
				else if (combatant.isHidden)
					combatant.spawn(0f);
				else
					combatant.snap(ToWorldPos(e.pos));
			}
			break;
		case BattleEventType.Despawn:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
					combatant.despawn();
			}
			break;
		case BattleEventType.Disappear:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
					combatant.disappear(true);
			}
			break;
		case BattleEventType.WarpTeleport:
		case BattleEventType.WarpPush:
		case BattleEventType.WarpPull:
			{
				Combatant combatant = FindCombatant(e.target);
				if (combatant != null)
					combatant.warp(ToWorldPos(e.pos), e.type);
			}
			break;
		}
	}

	/// <summary>
	/// A frame of a launched skill plays with the skill (hits, missiles, heals); the others (damage
	/// over time, reactions, reflected damage) show at once. The HP and the timed effects of the
	/// monster the frame changed are taken as the battle reports them.
	/// </summary>
	void ApplyFrame(Event e)
	{
		Frame frame = e.frame;
		if (frame == null)
			return;

		if (!instant)
		{
			BattleEvent battleEvent;
			bool side = frame.isReflection || frame.isAbsorb || frame.isBloodsucking;
			if (!side && _battleEvents.TryGetValue(e.id, out battleEvent) && battleEvent.Invoker != null)
				battleEvent.AddFrame(e);
			else
				ShowFrame(e);
		}

		Combatant defender = FindCombatant(frame.defender != null ? frame.defender.getUid() : e.target);
		if (defender != null)
		{
			if (frame.maxHp > 0)
				defender.combatantHp.Max = frame.maxHp;
			defender.combatantHp.Cur = frame.hp;
			if (frame.updateBuffDebuff && frame.buffDebuffs != null)
				defender.setBuffDebuffs(frame.buffDebuffs);
		}
	}

	void ShowFrame(Event e)
	{
		Combatant target = FindCombatant(e.target);
		if (target == null)
			return;
		Frame frame = e.frame;
		if (frame.damage > 0 || frame.isEvade)
		{
			target.StartCoroutine(target.hit(0f, FindCombatant(e.invoker), e));
		}
		else if (frame.isHeal && frame.healAmount > 0)
		{
			if (target.combatantHud != null)
				target.combatantHud.ShowHeal(frame.healAmount);
			BattleEffectUtil.SpawnHealEffect(target);
		}
	}
}
