/*
 * Shows the level requirement for evolution. The requirement is the maximum level of the monster's
 * current grade, from balance data; LevelState[0] is active once the monster has reached it and
 * LevelState[1] otherwise. The strengthen-level row is hidden.
 */
using Core;
using UnityEngine;

public class MonsterEvolutionReqLevelInfoWidget : MonoBehaviour
{
	public GameObject RootReqLevel;
	public GameObject RootReqStrengthenLevel;

	public UILabel LabelReqLevel;
	public UILabel LabelReqStrengthenLevel;

	public GameObject[] LevelState = new GameObject[2];
	public GameObject[] StrengthenState = new GameObject[2];

	public void Invalidate(MonsterInfo info)
	{
		gameObject.SetActive(true);

		RootReqLevel.SetActive(true);
		RootReqStrengthenLevel.SetActive(false);

		var maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(info.grade);
		LabelReqLevel.text = string.Format(Localizer.LT("code.monsterevolutionreqlevelinfowidget.cs.1"), maxLevel);
		LevelState[0].SetActive((info.level >= maxLevel));
		LevelState[1].SetActive((info.level < maxLevel));
	}
}
