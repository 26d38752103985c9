using UnityEngine;

/// <summary>
/// A helper team picked for the raid: its place in the list, its team and its monster.
/// </summary>
public class RaidHelperListItemWidget : MonoBehaviour
{
	public UILabel labelTeamName;
	public UILabel labelMonsterName;

	public int Index { get; private set; }

	public string TeamName { get; private set; }

	public void Set(int index, MonsterHelperInfo info)
	{
		Index = index;
		TeamName = info.MonsterInfo.teamName;
		labelTeamName.text = TeamName;
		labelMonsterName.text = MonsterDescTool.BuildNameWithLevel(info.MonsterInfo);
	}
}
