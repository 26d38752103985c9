using UnityEngine;
using Core;

/// <summary>
/// The result of an evolution: the monster's new name, level and grade stars.
/// </summary>
public class MonsterTrainingResultWidget : MonsterTrainingResultWidgetBase
{
	public UILabel labelName;
	public UILabel labelLevel;
	public GameObject ratingStars;

	private MonsterInfo _monsterInfo;

	public override MonsterInfo MonsterInfo
	{
		get { return _monsterInfo; }
	}

	public void Load(MonsterInfo info)
	{
		_monsterInfo = info;
		labelName.text = MonsterDescTool.BuildNameWithStrengthenLevel(info);
		labelLevel.text = string.Format("LV.{0}", info.level);
		MonsterDescTool.SetGrade(info, ratingStars, false);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		UISoundPack.Instance.PlaySound(UISoundType.TrainingSuccess);
	}

	public override void Cleanup()
	{
	}
}
