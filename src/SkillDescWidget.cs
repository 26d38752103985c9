/*
 * Shows a skill's description panel in one of three states: a single level, a current-to-next
 * level comparison with an arrow, or a not-selected placeholder. Each state turns the stat labels'
 * parent objects on or off and asks the grid to lay itself out again. _skillType keeps the last
 * skill shown, so the scroll position resets only when a different skill arrives or on Unselect.
 * SkillDescTool builds the stat text.
 */
using UnityEngine;
using Core;

public class SkillDescWidget : MonoBehaviour
{
	public UIGrid Grid;
	public UILabel LabelStaticStat;
	public UILabel LabelCurLevel;
	public UILabel LabelNextLevel;
	public UILabel LabelCurLevelDynamicStat;
	public UILabel LabelNextLevelDynamicStat;
	public GameObject Arrow;
	public GameObject NotSelected;

	/// <summary>
	/// -1 means no skill is shown, so the first Select resets scrolling for any skill type other
	/// than -1.
	/// </summary>
	private int _skillType = -1;
	
	private void ResetDragAmount()
	{
		// Without a UIDraggablePanel nothing is reset; otherwise 0 moves the vertical scroll bar
		// back to its start.
		if(GetComponent<UIDraggablePanel>())
		{
			GetComponent<UIDraggablePanel>().verticalScrollBar.scrollValue = 0;
		}
	}
	
	public void Select(MonsterInfo monsterInfo, int skillType, int level)
	{
		if(_skillType != skillType)
		{
			ResetDragAmount();
			_skillType = skillType;
		}
		
		LabelStaticStat.transform.parent.gameObject.SetActive(true);
		LabelCurLevelDynamicStat.transform.parent.gameObject.SetActive(true);
		LabelNextLevelDynamicStat.transform.parent.gameObject.SetActive(false);
		Arrow.SetActive(false);
		NotSelected.SetActive(false);
		// Set after the sections are toggled, so the grid lays out only the active ones.
		Grid.repositionNow = true;
		
		LabelStaticStat.text = SkillDescTool.buildStaticStats(skillType, monsterInfo, level) + "\n";
		LabelCurLevelDynamicStat.text = SkillDescTool.buildDyanmicStats(skillType, monsterInfo, level, true);
		LabelCurLevel.text = string.Format("LV.{0}", level);
	}
	
	public void Select(MonsterInfo monsterInfo, int skillType, int curLevel, int nextLevel)
	{
		if(_skillType != skillType)
		{
			ResetDragAmount();
			_skillType = skillType;
		}

		LabelStaticStat.transform.parent.gameObject.SetActive(true);
		LabelCurLevelDynamicStat.transform.parent.gameObject.SetActive(true);
		LabelNextLevelDynamicStat.transform.parent.gameObject.SetActive(true);
		Arrow.SetActive(true);
		NotSelected.SetActive(false);
		Grid.repositionNow = true;
		
		
		LabelStaticStat.text = SkillDescTool.buildStaticStats(skillType, monsterInfo, curLevel) + "\n";
		LabelCurLevelDynamicStat.text = SkillDescTool.buildDyanmicStats(skillType, monsterInfo, curLevel, true) + "\n";
		LabelNextLevelDynamicStat.text = SkillDescTool.buildDyanmicStats(skillType, monsterInfo, nextLevel, true);
		LabelCurLevel.text = string.Format("LV.{0}", curLevel);
		LabelNextLevel.text = string.Format("LV.{0}", nextLevel);
	}
	
	public void Unselect()
	{
		// Clearing to -1 lets the next Select reset scrolling even for the skill that was just
		// shown.
		_skillType = -1;
		ResetDragAmount();
		LabelStaticStat.transform.parent.gameObject.SetActive(false);
		LabelCurLevelDynamicStat.transform.parent.gameObject.SetActive(false);
		LabelNextLevelDynamicStat.transform.parent.gameObject.SetActive(false);
		Arrow.SetActive(false);
		NotSelected.SetActive(true);
		Grid.repositionNow = true;
	}
}
