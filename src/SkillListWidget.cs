using UnityEngine;
using Core;

/// <summary>
/// The skills the skill-learn screen offers for the selected slot: every skill the main monster
/// could learn into an empty slot (locked while its grade is too low), or the next level of the
/// slot's skill. A click on an entry sends SelectListItem with the entry to the
/// SkillLearnMainWidget above this list.
/// </summary>
public class SkillListWidget : MonoBehaviour
{
	public GameObject ItemPrefab;
	public UIGrid Grid;

	/// <summary>
	/// Lists the skills the monster can learn; false when there is none.
	/// </summary>
	public bool ShowLearnableSkills()
	{
		Clear();
		MonsterInfo monster = MainMonster();
		if (monster == null)
		{
			return false;
		}

		SkillTable table = BalanceManager.getSkillTable();
		int count = 0;
		foreach (SkillInfo skill in table.skillMap.Values)
		{
			if (monster.getSkill(skill.type) != null || !skill.header.canLearn
				|| !table.canLearnSkill(monster.raceType, monster.roleType, -1, skill.type, -1))
			{
				continue;
			}
			bool locked = !table.canLearnSkill(monster.raceType, monster.roleType, monster.grade, skill.type, -1);
			AddItem(skill.type, 1, locked);
			++count;
		}
		return count > 0;
	}

	/// <summary>
	/// Lists the level after the given one, if the skill has one.
	/// </summary>
	public void ShowNextSkill(int skillType, int skillLevel)
	{
		Clear();
		SkillInfo skill = BalanceManager.getSkillTable().getInfo(skillType);
		if (skill != null && skillLevel < skill.header.maxLevel)
		{
			AddItem(skillType, skillLevel + 1, false);
		}
	}

	private void AddItem(int skillType, int skillLevel, bool locked)
	{
		GameObject obj = NGUITools.AddChild(Grid.gameObject, ItemPrefab);
		obj.name = string.Format("{0} {1}", skillType, skillLevel);
		obj.GetComponent<SkillItemWidget>().Set(skillType, skillLevel, locked, false);
		SkillLearnMainWidget receiver = NGUITools.FindInParents<SkillLearnMainWidget>(gameObject);
		if (receiver != null)
		{
			UIUtil.BindButtonMessage(obj, receiver.gameObject, "SelectListItem");
		}
	}

	private void Clear()
	{
		UnityHelper.DestroyAllChilds(Grid.gameObject);
		Grid.repositionNow = true;
	}

	private static MonsterInfo MainMonster()
	{
		TrainingCenterSceneParams param = SceneParam.Find<TrainingCenterSceneParams>();
		return param == null ? null : param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
	}
}
