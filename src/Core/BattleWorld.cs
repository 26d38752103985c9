using System;
using System.Collections.Generic;
using com.mansion.util;
using Core.BattleHistory;

namespace Core
{
	/// <summary>
	/// The battle simulation. Teams stand on a grid of gridWidth x gridHeight square cells of
	/// cellSize (distances are in the same units); team flag 0 (Red) is placed on the left half by
	/// its tactics, team flag 1 (Blue) mirrored on the right half, with one spare column at each
	/// edge. After start, each update is one tick: every monster in joining order runs its states,
	/// cooldowns, buffs, delays and brain, survival respawns come due, and the game is checked for
	/// its end (a side with no one left, or limitTick reached, which is a draw). All randomness comes
	/// from one MersenneTwister made from the seed, so the same teams and seed give the same battle.
	/// </summary>
	public class BattleWorld
	{
		public const int DefaultLimitTime = 180000;		// ms a battle may last unless the mode sets it

		/// <summary>
		/// Survival mode: the mob side (flag 1) is refilled after each kill until maxSpawnCount mobs
		/// have come; the run scores one point a kill, killBonusScore every killBonusScoreInterval
		/// kills and waveClearBonus for a cleared wave.
		/// </summary>
		public class SurvivalState
		{
			public int score;
			public int killCount;
			public int randSeed;
			public int magicAttr;
			public int waveIdx;
			public int spawnCount;
			public readonly List<int> respawnTicks = new List<int>();
		}

		public int accumTick;
		public int limitTick;
		public readonly SurvivalState survival = new SurvivalState();

		private readonly BattleType _battleType;
		private readonly int _cellSize;
		private readonly int _gridWidth;
		private readonly int _gridHeight;
		private readonly MersenneTwister _random;
		private readonly Protocol _protocol;
		private readonly MatchRecord _matchRecord = new MatchRecord();
		private readonly List<MonsterTeam> _teams = new List<MonsterTeam>();
		private readonly List<Monster> _monsters = new List<Monster>();
		private readonly List<Monster> _colliders = new List<Monster>();
		private int _lastMonsterId;
		private bool _isStarted;
		private bool _isFinished;
		private int _winTeamFlag = -1;
		private int _raidDamage;
		private int _raidPoint;

		public BattleWorld(BattleType battleType, WorldInfo info)
		{
			_battleType = battleType;
			_cellSize = Math.Max(1, info.cellSize);
			_gridWidth = Math.Max(2, info.gridWidth);
			_gridHeight = Math.Max(1, info.gridHeight);
			_random = new MersenneTwister(info.seed);
			_protocol = new Protocol(this);
			int limitTime = DefaultLimitTime;
			if (battleType == BattleType.Survival && survivalInfo() != null && survivalInfo().battleLimitTime > 0)
			{
				limitTime = survivalInfo().battleLimitTime;
			}
			limitTick = Global.timeToTick(limitTime);
		}

		private static SurvivalInfo survivalInfo()
		{
			return BalanceManager.getStageTable().survivalInfo;
		}

		public MersenneTwister getRandom() { return _random; }
		public Protocol getProtocol() { return _protocol; }
		public MatchRecord getMatchRecord() { return _matchRecord; }
		public int getCellSize() { return _cellSize; }
		public List<MonsterTeam> getTeams() { return _teams; }
		public List<Monster> getMonsters() { return _monsters; }
		public bool isStarted() { return _isStarted; }
		public bool isFinished() { return _isFinished; }
		public int getWinTeamFlag() { return _winTeamFlag; }
		public int getRaidDamage() { return _raidDamage; }
		public int getRaidPoint() { return _raidPoint; }

		public int generateMonsterId()
		{
			_lastMonsterId++;
			return _lastMonsterId;
		}

		/// <summary>
		/// The last team added with the Blue flag: the other side of the current wave.
		/// </summary>
		public MonsterTeam getBlueTeam()
		{
			return _teams.FindLast(t => t.getTeamFlag() == MonsterTeamFlagType.Blue);
		}

		public Monster findRaidBoss()
		{
			MonsterTeam team = getBlueTeam();
			return team != null ? team.getBoss() : null;
		}

		public Monster findMonster(string uid)
		{
			return _monsters.Find(m => m.getUid() == uid);
		}

		// ---- the grid ------------------------------------------------------------------------
		private Vec2 cellPos(int cx, int cy)
		{
			return new Vec2((cx + 0.5f) * _cellSize, (cy + 0.5f) * _cellSize);
		}

		public Vec2 alignToGridPos(Vec2 pos)
		{
			int cx = Math.Min(_gridWidth - 1, Math.Max(0, (int)Math.Floor(pos.x / _cellSize)));
			int cy = Math.Min(_gridHeight - 1, Math.Max(0, (int)Math.Floor(pos.y / _cellSize)));
			return cellPos(cx, cy);
		}

		public Vec2 clampToField(Vec2 pos)
		{
			float half = _cellSize * 0.5f;
			float x = Math.Min(_gridWidth * _cellSize - half, Math.Max(half, pos.x));
			float y = Math.Min(_gridHeight * _cellSize - half, Math.Max(half, pos.y));
			return new Vec2(x, y);
		}

		/// <summary>
		/// The cell of a tactics position (posx counts from the back line toward the enemy).
		/// </summary>
		public Vec2 getTacticsCellPos(int teamFlag, int posx, int posy)
		{
			int cx = teamFlag == MonsterTeamFlagType.Red ? posx + 1 : _gridWidth - 2 - posx;
			cx = Math.Min(_gridWidth - 1, Math.Max(0, cx));
			int cy = Math.Min(_gridHeight - 1, Math.Max(0, posy));
			return cellPos(cx, cy);
		}

		// ---- colliders -------------------------------------------------------------------------
		public void addCollider(Monster mob)
		{
			if (!mob.isDead() && mob.isSpawned() && !_colliders.Contains(mob))
			{
				_colliders.Add(mob);
			}
		}

		public void removeCollider(Monster mob)
		{
			_colliders.Remove(mob);
		}

		/// <summary>
		/// True when pos is within a cell of a standing monster or of where a walking monster is
		/// going, other than the monster with this id.
		/// </summary>
		public bool isCollide(Vec2 pos, int id)
		{
			float limit = _cellSize - 1;
			foreach (Monster mob in _colliders)
			{
				if (mob.getId() != id && mob.getPos().getDist(pos) < limit)
				{
					return true;
				}
			}
			foreach (Monster mob in _monsters)
			{
				if (mob.getId() != id && mob.isMoving() && !mob.isDead() && mob.getMoveTarget().getDist(pos) < limit)
				{
					return true;
				}
			}
			return false;
		}

		public bool isCollide(Monster mob)
		{
			return isCollide(mob.getPos(), mob.getId());
		}

		/// <summary>
		/// The free cell nearest to, then nearest from; the whole grid is searched. False when every
		/// cell is taken.
		/// </summary>
		public bool getNearestNotCollideAlignPos(Vec2 from, Vec2 to, ref Vec2 outPos, int dist, int id)
		{
			bool found = false;
			float bestTo = float.MaxValue;
			float bestFrom = float.MaxValue;
			for (int cy = 0; cy < _gridHeight; cy++)
			{
				for (int cx = 0; cx < _gridWidth; cx++)
				{
					Vec2 cell = cellPos(cx, cy);
					float dTo = cell.getDist(to);
					float dFrom = cell.getDist(from);
					if (dTo > bestTo || (dTo == bestTo && dFrom >= bestFrom) || isCollide(cell, id))
					{
						continue;
					}
					found = true;
					bestTo = dTo;
					bestFrom = dFrom;
					outPos = cell;
				}
			}
			return found;
		}

		/// <summary>
		/// The free cell nearest the monster from which targetPos lies within minDist..maxDist.
		/// </summary>
		public bool findStandPos(Monster body, Vec2 targetPos, int minDist, int maxDist, ref Vec2 outPos)
		{
			bool found = false;
			float best = float.MaxValue;
			// Only the cells around targetPos can be within maxDist of it.
			int x0 = Math.Max(0, (int)Math.Floor((targetPos.x - maxDist) / _cellSize));
			int x1 = Math.Min(_gridWidth - 1, (int)Math.Floor((targetPos.x + maxDist) / _cellSize));
			int y0 = Math.Max(0, (int)Math.Floor((targetPos.y - maxDist) / _cellSize));
			int y1 = Math.Min(_gridHeight - 1, (int)Math.Floor((targetPos.y + maxDist) / _cellSize));
			for (int cy = y0; cy <= y1; cy++)
			{
				for (int cx = x0; cx <= x1; cx++)
				{
					Vec2 cell = cellPos(cx, cy);
					float dTarget = cell.getDist(targetPos);
					if (dTarget < minDist || dTarget > maxDist)
					{
						continue;
					}
					float dBody = cell.getDist(body.getPos());
					if (dBody >= best || isCollide(cell, body.getId()))
					{
						continue;
					}
					found = true;
					best = dBody;
					outPos = cell;
				}
			}
			return found;
		}

		// ---- searches ----------------------------------------------------------------------------
		private static bool isActive(Monster mob)
		{
			return !mob.isDead() && !mob.isInvalidTarget();
		}

		private void getAll(Monster body, bool friend, ref List<Monster> list)
		{
			foreach (Monster mob in _monsters)
			{
				if (isActive(mob) && (mob.getTeamFlag() == body.getTeamFlag()) == friend)
				{
					list.Add(mob);
				}
			}
		}

		/// <summary>
		/// Adds every living friend on the field, the monster itself included.
		/// </summary>
		public void getAllFriendList(Monster body, ref List<Monster> list)
		{
			getAll(body, true, ref list);
		}

		public void getAllEnemyList(Monster body, ref List<Monster> list)
		{
			getAll(body, false, ref list);
		}

		/// <summary>
		/// Adds the monsters of one side that lie in an area, firstTarget first, up to maxCount. The
		/// caster is left out unless searchOption is CanSelfTarget.
		/// </summary>
		private void getInArea(Monster body, bool friend, Predicate<Monster> inArea, ref List<Monster> list, Monster firstTarget, int searchOption, int maxCount)
		{
			List<Monster> found = new List<Monster>();
			if (firstTarget != null)
			{
				found.Add(firstTarget);
			}
			foreach (Monster mob in _monsters)
			{
				if (mob != firstTarget)
				{
					found.Add(mob);
				}
			}
			int added = 0;
			foreach (Monster mob in found)
			{
				if (added >= maxCount)
				{
					break;
				}
				if (!isActive(mob) || (mob.getTeamFlag() == body.getTeamFlag()) != friend || list.Contains(mob))
				{
					continue;
				}
				if (mob == body && searchOption != (int)GET_TARGET_OPTION.CanSelfTarget)
				{
					continue;
				}
				if (inArea(mob))
				{
					list.Add(mob);
					added++;
				}
			}
		}

		public void getFriendListInRange(Monster body, Vec2 center, int range, ref List<Monster> list, Monster firstTarget, int searchOption, int maxCount, int reserved)
		{
			getInArea(body, true, m => m.getPos().getDist(center) <= range, ref list, firstTarget, searchOption, maxCount);
		}

		public void getEnemyListInRange(Monster body, Vec2 center, int range, ref List<Monster> list, Monster firstTarget, int searchOption, int maxCount, int reserved)
		{
			getInArea(body, false, m => m.getPos().getDist(center) <= range, ref list, firstTarget, searchOption, maxCount);
		}

		/// <summary>
		/// A box that starts half a cell behind origin and reaches width ahead along dir, height wide
		/// across it.
		/// </summary>
		private Predicate<Monster> inBox(Monster body, Vec2 origin, Vec2 dir, int width, int height)
		{
			float len = Vec2.Zero.getDist(dir);
			float dx = len > 0.001f ? dir.x / len : (body.getTeamFlag() == MonsterTeamFlagType.Red ? 1f : -1f);
			float dy = len > 0.001f ? dir.y / len : 0f;
			float back = _cellSize * 0.5f;
			return m =>
			{
				float px = m.getPos().x - origin.x;
				float py = m.getPos().y - origin.y;
				float along = px * dx + py * dy;
				float across = Math.Abs(px * dy - py * dx);
				return along >= -back && along <= width && across <= height * 0.5f;
			};
		}

		public void getFriendListInBox(Monster body, Vec2 origin, Vec2 dir, int width, int height, ref List<Monster> list, Monster firstTarget, int searchOption)
		{
			getInArea(body, true, inBox(body, origin, dir, width, height), ref list, firstTarget, searchOption, int.MaxValue);
		}

		public void getEnemyListInBox(Monster body, Vec2 origin, Vec2 dir, int width, int height, ref List<Monster> list, Monster firstTarget, int searchOption)
		{
			getInArea(body, false, inBox(body, origin, dir, width, height), ref list, firstTarget, searchOption, int.MaxValue);
		}

		// ---- teams -------------------------------------------------------------------------------
		/// <summary>
		/// Adds a team and places the monsters of its tactics on the field, in tactics order. Each
		/// joining monster is recalculated with the team (set buffs, leader skills, tactics steps).
		/// </summary>
		public MonsterTeam addTeam(int teamFlag, MonsterTeamInfo teamInfo, bool isHelper)
		{
			MonsterTeam team = new MonsterTeam(this, teamFlag, teamInfo, isHelper);
			_teams.Add(team);
			_matchRecord.addTeam(team.getTeamName(), teamFlag);
			if (teamInfo.tactics != null)
			{
				foreach (MonsterTacticsInfo tactics in teamInfo.tactics.personal)
				{
					joinFromTactics(team, tactics);
				}
			}
			return team;
		}

		private Monster joinFromTactics(MonsterTeam team, MonsterTacticsInfo tactics)
		{
			MonsterInfo info = team.getTeamInfo().findMonster(tactics.monsterUid);
			if (info == null || team.findMember(info._id) != null)
			{
				return null;
			}
			info.applyAndCalcAll(team.getTeamInfo(), true, true, true, true, true);
			if (info.getEquipSkills() == null)
			{
				return null;	// a race the balance data does not know cannot fight
			}
			return joinMonster(team, info, getTacticsCellPos(team.getTeamFlag(), tactics.posx, tactics.posy));
		}

		/// <summary>
		/// Makes a member of the team from info and spawns it on the free cell nearest pos.
		/// </summary>
		public Monster joinMonster(MonsterTeam team, MonsterInfo info, Vec2 pos)
		{
			Monster mob = team.addMember(info);
			_monsters.Add(mob);
			spawnNear(mob, pos);
			return mob;
		}

		private void spawnNear(Monster mob, Vec2 pos)
		{
			Vec2 free = pos;
			getNearestNotCollideAlignPos(pos, pos, ref free, _cellSize, mob.getId());
			mob.spawn(free);
			if (_isStarted)
			{
				mob.onBattleBegin();
			}
		}

		/// <summary>
		/// Takes every team with this flag out of the battle (survival does this between waves).
		/// </summary>
		public void destroyAllTeamByTeamFlag(int teamFlag)
		{
			for (int i = _teams.Count - 1; i >= 0; i--)
			{
				if (_teams[i].getTeamFlag() != teamFlag)
				{
					continue;
				}
				foreach (Monster mob in _teams[i].getAllMembers())
				{
					mob.despawn();
					_monsters.Remove(mob);
					_colliders.Remove(mob);
				}
				_teams.RemoveAt(i);
			}
			if (teamFlag == MonsterTeamFlagType.Blue)
			{
				survival.respawnTicks.Clear();
			}
		}

		/// <summary>
		/// Changes the members of the team named teamInfoId to those of tactics: living members left
		/// out leave the field, members put in (new, or back from the bench) come onto their tactics
		/// cells. False when there is no such team.
		/// </summary>
		public bool shiftMembers(string teamInfoId, TeamTacticsInfo tactics)
		{
			MonsterTeam team = _teams.FindLast(t => t.getTeamName() == teamInfoId);
			if (team == null)
			{
				return false;
			}
			team.getTeamInfo().tactics = tactics;
			foreach (Monster mob in team.getAllMembers())
			{
				if (!mob.isDead() && tactics.find(mob.getUid()) == null)
				{
					mob.despawn();
				}
			}
			foreach (MonsterTacticsInfo personal in tactics.personal)
			{
				Monster mob = team.findMember(personal.monsterUid);
				if (mob == null)
				{
					joinFromTactics(team, personal);
				}
				else if (!mob.isDead() && !mob.isSpawned())
				{
					spawnNear(mob, getTacticsCellPos(team.getTeamFlag(), personal.posx, personal.posy));
				}
			}
			return true;
		}

		// ---- the tick ------------------------------------------------------------------------------
		/// <summary>
		/// Starts the battle, or resumes it after a finished wave.
		/// </summary>
		public void start()
		{
			_isStarted = true;
			_isFinished = false;
			_winTeamFlag = -1;
			_matchRecord.winTeamFlag = -1;
			foreach (Monster mob in _monsters)
			{
				if (!mob.isDead())
				{
					mob.onBattleBegin();
				}
			}
		}

		/// <summary>
		/// Runs one tick. False once the battle is over (or before it started).
		/// </summary>
		public bool update()
		{
			if (!_isStarted || _isFinished)
			{
				return false;
			}
			accumTick++;
			foreach (Monster mob in _monsters.ToArray())
			{
				mob.update();
			}
			updateSurvivalSpawns();
			checkGameOver();
			return !_isFinished;
		}

		private bool hasFighters(int teamFlag)
		{
			return _monsters.Exists(m => isActive(m) && m.getTeamFlag() == teamFlag);
		}

		private void checkGameOver()
		{
			bool red = hasFighters(MonsterTeamFlagType.Red);
			bool blue = hasFighters(MonsterTeamFlagType.Blue) || survival.respawnTicks.Count > 0;
			if (!red || !blue)
			{
				finish(red ? MonsterTeamFlagType.Red : (blue ? MonsterTeamFlagType.Blue : -1));
			}
			else if (limitTick > 0 && accumTick >= limitTick)
			{
				finish(-1);
			}
		}

		private void finish(int winTeamFlag)
		{
			_isFinished = true;
			_winTeamFlag = winTeamFlag;
			_matchRecord.winTeamFlag = winTeamFlag;
			if (_battleType == BattleType.Survival && winTeamFlag == MonsterTeamFlagType.Red && survivalInfo() != null)
			{
				survival.score += survivalInfo().waveClearBonus;
			}
			computeScores();
			_protocol.onGameOver(winTeamFlag);
		}

		public List<Event> takeEvents()
		{
			return _protocol.takeEvents();
		}

		// ---- what happens to monsters -------------------------------------------------------------
		public void onMonsterDamaged(Monster victim, Monster attacker, int damage)
		{
			if (damage <= 0)
			{
				return;
			}
			if (attacker != null && attacker.isEnemy(victim))
			{
				_matchRecord.incTotalDamage(attacker.getTeam().getTeamName(), damage);
			}
			_matchRecord.incTotalHarm(victim.getTeam().getTeamName(), damage);
			if (_battleType == BattleType.Raid && victim.getInfo().isBoss())
			{
				_raidDamage += damage;
				_raidPoint += damage;
			}
		}

		public void onShieldDamaged(Monster victim, Monster attacker, int damage)
		{
			if (_battleType == BattleType.Raid && victim.getInfo().isBoss())
			{
				_raidPoint += damage;
			}
		}

		/// <summary>
		/// Records a death: a kill for the killer, an assist for every other enemy on the dead
		/// monster's aggro list, the death in the match record.
		/// </summary>
		public void onMonsterDie(Monster dead, Monster killer)
		{
			_protocol.onMonsterDie(dead, killer);
			_matchRecord.incDeathCount(dead.getTeam().getTeamName(), 1);
			if (killer != null && killer.isEnemy(dead))
			{
				killer.getRecord().kill++;
				_matchRecord.incKillCount(killer.getTeam().getTeamName(), 1);
			}
			foreach (Monster mob in dead.getAggroList().getMobs())
			{
				if (mob != killer && mob.isEnemy(dead))
				{
					mob.getRecord().assist++;
				}
			}
			SurvivalInfo info = survivalInfo();
			if (_battleType == BattleType.Survival && dead.getTeamFlag() == MonsterTeamFlagType.Blue && info != null)
			{
				survival.killCount++;
				survival.score++;
				if (info.killBonusScoreInterval > 0 && survival.killCount % info.killBonusScoreInterval == 0)
				{
					survival.score += info.killBonusScore;
				}
				if (survival.spawnCount < info.maxSpawnCount)
				{
					survival.spawnCount++;
					survival.respawnTicks.Add(accumTick + Math.Max(1, Global.timeToTick(info.spawnDelayTime)));
				}
			}
		}

		// ---- survival -----------------------------------------------------------------------------
		/// <summary>
		/// Adds the survival wave's mob team as the Blue side.
		/// </summary>
		public MonsterTeam addSurvivalMob(int magicAttr, int waveIdx)
		{
			MonsterTeamInfo teamInfo = BalanceManager.getStageTable().createSurvivalTeamInfo(survival.randSeed, magicAttr, waveIdx);
			if (teamInfo == null)
			{
				return null;
			}
			survival.magicAttr = magicAttr;
			survival.waveIdx = waveIdx;
			survival.respawnTicks.Clear();
			MonsterTeam team = addTeam(MonsterTeamFlagType.Blue, teamInfo, false);
			survival.spawnCount = team.getAllMembers().Count;
			return team;
		}

		private void updateSurvivalSpawns()
		{
			MonsterTeam team = getBlueTeam();
			for (int i = 0; i < survival.respawnTicks.Count;)
			{
				if (survival.respawnTicks[i] > accumTick)
				{
					i++;
					continue;
				}
				survival.respawnTicks.RemoveAt(i);
				if (team == null)
				{
					continue;
				}
				MonsterInfo info = BalanceManager.getStageTable().createSurvivalMonsterInfo(survival.randSeed, survival.magicAttr, survival.waveIdx, accumTick, team);
				if (info == null || info.getEquipSkills() == null)
				{
					continue;
				}
				team.getTeamInfo().monsters.Add(info);
				joinMonster(team, info, getTacticsCellPos(MonsterTeamFlagType.Blue, 0, _random.Next(0, _gridHeight)));
			}
		}

		// ---- records --------------------------------------------------------------------------------
		/// <summary>
		/// Scores each monster that took part from 1 to 10: 1, plus 2 a kill, 1 an assist, and up to 5
		/// for its share of its team's damage and healing. The best of the winning side is the MVP.
		/// </summary>
		private void computeScores()
		{
			Monster mvp = null, bestKiller = null, bestAssister = null;
			foreach (MonsterTeam team in _teams)
			{
				long output = 0;
				foreach (Monster mob in team.getAllMembers())
				{
					output += mob.getRecord().damage + mob.getRecord().healAmount;
				}
				foreach (Monster mob in team.getAllMembers())
				{
					PersonalRecord r = mob.getRecord();
					r.isMvp = false;
					int acts = r.attackCount + r.hitedCount + r.evadeCount + r.healCount + r.buffCount + r.debuffCount + r.blessCount + r.curseCount;
					if (acts <= 0)
					{
						r.score = 0;
						continue;
					}
					int share = output > 0 ? (int)((r.damage + (long)r.healAmount) * 5 / output) : 0;
					r.score = Math.Min(10, 1 + r.kill * 2 + r.assist + share);
					if (team.getTeamFlag() == _winTeamFlag && (mvp == null || r.score > mvp.getRecord().score))
					{
						mvp = mob;
					}
					if (r.kill > 0 && (bestKiller == null || r.kill > bestKiller.getRecord().kill))
					{
						bestKiller = mob;
					}
					if (r.assist > 0 && (bestAssister == null || r.assist > bestAssister.getRecord().assist))
					{
						bestAssister = mob;
					}
				}
			}
			if (mvp != null)
			{
				mvp.getRecord().isMvp = true;
			}
			_matchRecord.mvp = brief(mvp);
			_matchRecord.bestKiller = brief(bestKiller);
			_matchRecord.bestAssister = brief(bestAssister);
		}

		private static MonsterBriefInfo brief(Monster mob)
		{
			MonsterBriefInfo info = new MonsterBriefInfo();
			if (mob != null)
			{
				info.uid = mob.getUid();
				info.nameType = mob.getInfo().raceType;
				info.roleType = mob.getInfo().roleType;
				info.teamName = mob.getTeam().getTeamName();
			}
			return info;
		}

		public Snapshot makeSnapshot()
		{
			Snapshot snapshot = new Snapshot();
			foreach (Monster mob in _monsters)
			{
				if (isActive(mob))
				{
					snapshot.make(mob);
				}
			}
			return snapshot;
		}
	}
}
