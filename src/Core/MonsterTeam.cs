using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A team in battle: the monsters made from a MonsterTeamInfo's tactics, under one team flag
	/// (MonsterTeamFlagType: Red 0 is the player's side, Blue 1 the other).
	/// </summary>
	public class MonsterTeam
	{
		private readonly BattleWorld _world;
		private readonly int _teamFlag;
		private readonly MonsterTeamInfo _teamInfo;
		private readonly bool _isHelper;
		private readonly List<Monster> _members = new List<Monster>();

		/// <summary>
		/// Members of an adventurer team may use only skills marked Hero.
		/// </summary>
		public bool isAdventurer { get; set; }

		public MonsterTeam(BattleWorld world, int teamFlag, MonsterTeamInfo teamInfo, bool isHelper)
		{
			_world = world;
			_teamFlag = teamFlag;
			_teamInfo = teamInfo;
			_isHelper = isHelper;
		}

		public int getTeamFlag() { return _teamFlag; }
		public MonsterTeamInfo getTeamInfo() { return _teamInfo; }
		public string getTeamName() { return _teamInfo._id; }
		public bool isHelper() { return _isHelper; }

		/// <summary>
		/// Every member that joined the battle, dead ones included, in the order they joined.
		/// </summary>
		public List<Monster> getAllMembers()
		{
			return _members;
		}

		/// <summary>
		/// The members still fighting on the field.
		/// </summary>
		public List<Monster> getCombatants()
		{
			List<Monster> ret = new List<Monster>();
			foreach (Monster mob in _members)
			{
				if (!mob.isDead() && !mob.isInvalidTarget())
				{
					ret.Add(mob);
				}
			}
			return ret;
		}

		public Monster findMember(string uid)
		{
			foreach (Monster mob in _members)
			{
				if (mob.getUid() == uid)
				{
					return mob;
				}
			}
			return null;
		}

		public Monster addMember(MonsterInfo info)
		{
			Monster mob = new Monster(_world, this, info, _world.generateMonsterId());
			_members.Add(mob);
			return mob;
		}

		/// <summary>
		/// The member marked leader in the team's tactics, or null.
		/// </summary>
		public Monster getLeader()
		{
			if (_teamInfo.tactics == null)
			{
				return null;
			}
			foreach (MonsterTacticsInfo tactics in _teamInfo.tactics.personal)
			{
				if (tactics.isLeader)
				{
					return findMember(tactics.monsterUid);
				}
			}
			return null;
		}

		public Monster getBoss()
		{
			foreach (Monster mob in _members)
			{
				if (mob.getInfo().isBoss())
				{
					return mob;
				}
			}
			return null;
		}

		/// <summary>
		/// The leader's leader skill as (skill type, level), or null.
		/// </summary>
		public Tuple2 getLeaderSkill()
		{
			Monster leader = getLeader();
			if (leader == null)
			{
				return null;
			}
			SkillSlotInfo slot = leader.getInfo().findLeaderSkill();
			if (slot == null)
			{
				return null;
			}
			return new Tuple2(slot.skillType, slot.level);
		}
	}
}
