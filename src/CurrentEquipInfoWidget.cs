using UnityEngine;
using Core;

/// <summary>
/// The blacksmith's view of what the main monster wears in the slot of BlackSmithSceneParam: the
/// item's name and description, or the empty mark.
/// </summary>
public class CurrentEquipInfoWidget : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelDesc;
	public GameObject empty;

	public void Invalidate()
	{
		MonsterInfo monster = SceneParam.Instance<TrainingCenterSceneParams>().GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
		ItemSchema item = monster == null ? null : monster.getEquipItem(SceneParam.Instance<BlackSmithSceneParam>().itemKindType);
		bool equipped = item != null && item.itemType != -1;

		empty.SetActive(!equipped);
		labelName.text = equipped ? ItemDescTool.BuildName(item.itemType, item.itemLevel, true) : string.Empty;
		labelDesc.text = equipped ? ItemDescTool.BuildDesc(item.randSeed, item.itemType, item.itemLevel, false) : string.Empty;
	}
}
