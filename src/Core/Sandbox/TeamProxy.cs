using System.Collections.Generic;

namespace Core
{
	public static partial class Sandbox
	{
		/// <summary>
		/// A team of a running battle as the client sees it.
		/// </summary>
		public class TeamProxy
		{
			private readonly MonsterTeam _team;
			private readonly List<MonsterProxy> _monsters = new List<MonsterProxy>();

			public TeamProxy(MonsterTeam team)
			{
				_team = team;
			}

			public MonsterTeam getTeam() { return _team; }
			public int teamFlag { get { return _team.getTeamFlag(); } }
			public string teamName { get { return _team.getTeamName(); } }
			public bool isHelper { get { return _team.isHelper(); } }
			public MonsterTeamInfo getTeamInfo() { return _team.getTeamInfo(); }

			/// <summary>
			/// Members join during the battle (survival refills, shifted members), so the proxies
			/// follow the team's member list.
			/// </summary>
			private List<MonsterProxy> monsters()
			{
				List<Monster> members = _team.getAllMembers();
				for (int i = _monsters.Count; i < members.Count; i++)
				{
					_monsters.Add(new MonsterProxy(members[i]));
				}
				return _monsters;
			}

			public int getMonsterNo() { return monsters().Count; }
			public MonsterProxy getMonster(int idx) { return monsters()[idx]; }

			public MonsterProxy findMonster(string uid)
			{
				return monsters().Find(m => m.uid == uid);
			}

			private MonsterProxy proxyOf(Monster monster)
			{
				return monster == null ? null : monsters()[_team.getAllMembers().IndexOf(monster)];
			}

			public MonsterProxy getLeader() { return proxyOf(_team.getLeader()); }
			public MonsterProxy getBoss() { return proxyOf(_team.getBoss()); }
			public Tuple2 getLeaderSkill() { return _team.getLeaderSkill(); }
		}

		/// <summary>
		/// A monster of a running battle as the client sees it.
		/// </summary>
		public class MonsterProxy
		{
			private readonly Monster _monster;

			public MonsterProxy(Monster monster)
			{
				_monster = monster;
			}

			public Monster getMonster() { return _monster; }
			public string uid { get { return _monster.getUid(); } }
			public string teamName { get { return _monster.getInfo().teamName; } }
			public MonsterInfo getMonsterInfo() { return _monster.getInfo(); }
			public bool isDead() { return _monster.isDead(); }
			public bool isDisappeared() { return _monster.isDisappeared(); }
			public int getCurHp() { return _monster.getCurHp(); }
			public int getMaxHp() { return _monster.getMaxHp(); }
			public int getBattlePower() { return _monster.getInfo().getBattlePower(); }

			/// <summary>
			/// True once the monster has attacked, been attacked or used a skill on anyone.
			/// </summary>
			public bool didCombat()
			{
				BattleHistory.PersonalRecord r = _monster.getRecord();
				return r.attackCount + r.hitedCount + r.evadeCount + r.healCount + r.buffCount + r.debuffCount + r.blessCount + r.curseCount > 0;
			}

			public int getShieldHp(int idx)
			{
				MonsterShield shield = _monster.getInfo().getShield(idx);
				return shield != null ? shield.hp : 0;
			}
		}
	}
}
