/*
 * Records the visible state of monsters. make copies one Core.Monster's uid, types, grade,
 * position and current hp into a nested Snapshot.Monster and appends it. When a skill is launched,
 * it also adds that skill's id, type and mark type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
	public class Snapshot
	{
		public class Skill
		{
			public int id;
			public int skillType;
			public int skillMarkType;
			public float targetX;
			public float targetY;
		}

		public class Monster
		{
			public string uid;
			public int raceType;
			public int roleType;
			public int grade;
			public float x;
			public float y;
			public int hp;
			public Skill launchSkill;
		}

		public List<Monster> monsters;
		public Snapshot()
		{
			monsters = new List<Monster>();
		}

		public void make(Core.Monster monster)
		{
			var skill = new Monster()
			{
				uid = monster.getUid(),
				raceType = monster.getInfo().raceType,
				roleType = monster.getInfo().roleType,
				grade = monster.getInfo().grade,
				x = monster.getPos().x,
				y = monster.getPos().y,
				hp = monster.getCurHp(),
			};

			if (monster.isSkillLaunched())
			{
				skill.launchSkill = new Skill()
				{
					id = monster.getCurEventId(),
					skillType = monster.getSelectedSkill().getSkillType(),
					skillMarkType = monster.getSelectedSkill().getInfo().header.skillMarkType,
				};

				// The target coordinates stay 0 when the launched skill has no target monster.
				Core.Monster t = monster.getLaunchSkillTarget();
				if (t != null)
				{
					skill.launchSkill.targetX = t.getPos().x;
					skill.launchSkill.targetY = t.getPos().y;
				}
			}
			monsters.Add(skill);
		}

	}
}
