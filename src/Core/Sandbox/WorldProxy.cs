using System;
using System.Collections.Generic;

namespace Core
{
	public static partial class Sandbox
	{
		/// <summary>
		/// A battle as the client drives it. Make it with the battle type and seed (and the grid),
		/// add the two sides (addTeam, or the mob teams of a mode), call start, then update once a
		/// tick until it returns false; getWinTeamFlag then tells the winner (-1 for a draw) and the
		/// report getters build the reports. What happens reaches the callback set with
		/// setEventCallback as lists of Events, after every call that changes the battle.
		/// </summary>
		public class WorldProxy
		{
			private readonly BattleWorld _world;
			private readonly List<TeamProxy> _teams = new List<TeamProxy>();
			private EventCallback _callback;

			public WorldProxy(int battleType, int seed, int cellSize = 40, int gridWidth = 16, int gridHeight = 7)
			{
				WorldInfo info = new WorldInfo { seed = seed, cellSize = cellSize, gridWidth = gridWidth, gridHeight = gridHeight };
				_world = new BattleWorld((BattleType)battleType, info);
			}

			public BattleWorld getWorld() { return _world; }
			public int accumTick { get { return _world.accumTick; } }
			public int limitTick { get { return _world.limitTick; } set { _world.limitTick = value; } }

			public void setEventCallback(EventCallback callback)
			{
				_callback = callback;
				flush();
			}

			/// <summary>
			/// Events wait in the world until there is a callback to take them.
			/// </summary>
			private void flush()
			{
				if (_callback == null)
				{
					return;
				}
				List<Event> events = _world.takeEvents();
				if (events.Count > 0)
				{
					_callback(events);
				}
			}

			private TeamProxy wrap(MonsterTeam team)
			{
				flush();
				if (team == null)
				{
					return null;
				}
				TeamProxy proxy = new TeamProxy(team);
				_teams.Add(proxy);
				return proxy;
			}

			public TeamProxy addTeam(int teamFlag, MonsterTeamInfo teamInfo, bool isHelper)
			{
				return wrap(_world.addTeam(teamFlag, teamInfo, isHelper));
			}

			public TeamProxy addStageMob(int teamFlag, int stageId, int levelIdx, int waveIdx)
			{
				MonsterTeamInfo teamInfo = new MonsterTeamInfo();
				teamInfo._id = "Predefined_WildMobTeam";
				if (!BalanceManager.getStageTable().createStageMobTeamInfo(stageId, levelIdx, waveIdx, ref teamInfo))
				{
					return null;
				}
				return addTeam(teamFlag, teamInfo, false);
			}

			public TeamProxy addWorldBossMob(int bossType)
			{
				MonsterTeamInfo teamInfo = BalanceManager.getStageTable().createWorldBossTeamInfo(bossType);
				return teamInfo == null ? null : addTeam(MonsterTeamFlagType.Blue, teamInfo, false);
			}

			/// <summary>
			/// The raid boss as the Blue side: its HP is what is left of the current repulse after
			/// the totalPoint already dealt, its shields hold shield1..shield5, and the raid's time
			/// limit applies.
			/// </summary>
			public TeamProxy addRaidMob(RaidStartInfo startInfo)
			{
				RaidInfo raid = BalanceManager.getStageTable().findRaid(startInfo.raidType);
				if (raid == null)
				{
					return null;
				}
				int[] shieldHps = { startInfo.shield1, startInfo.shield2, startInfo.shield3, startInfo.shield4, startInfo.shield5 };
				List<MonsterShield> shields = new List<MonsterShield>();
				for (int i = 0; i < raid.shields.Count; i++)
				{
					MonsterShield shield = (MonsterShield)raid.shields[i].Clone();
					if (i < shieldHps.Length)
					{
						shield.hp = shieldHps[i];
					}
					shields.Add(shield);
				}
				int bossHp = raid.bossRepulseDamage > 0 ? raid.bossRepulseDamage - Math.Max(0, startInfo.totalPoint) % raid.bossRepulseDamage : 0;
				MonsterTeamInfo teamInfo = BalanceManager.getStageTable().createRaidMobTeamInfo(startInfo.raidType, bossHp, shields);
				if (teamInfo == null)
				{
					return null;
				}
				if (raid.battleLimitTime > 0)
				{
					_world.limitTick = Global.timeToTick(raid.battleLimitTime);
				}
				return addTeam(MonsterTeamFlagType.Blue, teamInfo, false);
			}

			public TeamProxy addSurvivalMob(int magicAttr, int waveIdx)
			{
				return wrap(_world.addSurvivalMob(magicAttr, waveIdx));
			}

			public void destroyAllTeamByTeamFlag(int teamFlag)
			{
				_world.destroyAllTeamByTeamFlag(teamFlag);
				_teams.RemoveAll(t => t.teamFlag == teamFlag);
				flush();
			}

			public List<TeamProxy> getTeams()
			{
				return _teams;
			}

			public TeamProxy getTeam(int idx)
			{
				return idx >= 0 && idx < _teams.Count ? _teams[idx] : null;
			}

			public MonsterProxy findMonster(string uid)
			{
				foreach (TeamProxy team in _teams)
				{
					MonsterProxy monster = team.findMonster(uid);
					if (monster != null)
					{
						return monster;
					}
				}
				return null;
			}

			/// <summary>
			/// Puts the members of tacticsJson (a TeamTacticsInfo) into the battle for the team named
			/// teamInfoId. Returns 0 on success, 1 when there is no such team, 2 when the number of
			/// members is outside minNum..maxNum (maxNum 0 for no upper limit), 3 for bad tactics.
			/// </summary>
			public int shiftMembers(string teamInfoId, string tacticsJson, int maxNum, int minNum)
			{
				TeamTacticsInfo tactics = Serialize.deserializeFromJson<TeamTacticsInfo>(tacticsJson);
				if (tactics == null)
				{
					return 3;
				}
				int count = tactics.personal.Count;
				if (count < minNum || (maxNum > 0 && count > maxNum))
				{
					return 2;
				}
				bool ok = _world.shiftMembers(teamInfoId, tactics);
				flush();
				return ok ? 0 : 1;
			}

			public void start()
			{
				_world.start();
				flush();
			}

			/// <summary>
			/// Runs one tick and hands its events to the callback. False once the battle is over.
			/// </summary>
			public bool update()
			{
				bool running = _world.update();
				flush();
				return running;
			}

			public bool isStarted() { return _world.isStarted(); }
			public bool isFinished() { return _world.isFinished(); }
			public int getWinTeamFlag() { return _world.getWinTeamFlag(); }
			public Snapshot makeSnapshot() { return _world.makeSnapshot(); }

			public AdventureBattleReport getAdventureBattleReport(int seed, int stageId, int levelIdx, int waveIdx)
			{
				return BattleHelper.getAdventureBattleReport(_world, stageId, levelIdx, waveIdx);
			}

			public ColosseumBattleReport getColosseumBattleReport(bool rechallenge)
			{
				return BattleHelper.getSurvivalBattleReport(_world, rechallenge);
			}

			public SurvivalBattleReport getSurvivalBattleReport()
			{
				return BattleHelper.getSurvivalBattleReport(_world);
			}

			public RaidBattleReport getRaidBattleReport(RaidStartInfo startInfo)
			{
				return BattleHelper.getRaidBattleReport(_world, startInfo);
			}

			public WorldBossBattleReport getWorldBossBattleReport()
			{
				return BattleHelper.getWorldBossBattleReport(_world);
			}

			public void setSurvivalRandSeed(int seed) { _world.survival.randSeed = seed; }
			public int getSurvivalScore() { return _world.survival.score; }
			public int getSurvivalKillCount() { return _world.survival.killCount; }

			public int getRaidPoint() { return _world.getRaidPoint(); }
			public int getRaidDamage() { return _world.getRaidDamage(); }
			public int getRaidRemainTick() { return Math.Max(0, _world.limitTick - _world.accumTick); }
		}
	}
}
