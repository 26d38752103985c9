/*
 * Shows the level and strengthen-level requirements for mixing, both read from the balance data's
 * mixInfo, and marks each as met or not. Index 0 of LevelState and StrengthenState is active when
 * the monster reaches the requirement and index 1 when it falls short, so exactly one object of
 * each pair shows.
 */
using Core;
using UnityEngine;

public class MonsterMixReqLevelInfoWidget : MonoBehaviour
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
		RootReqStrengthenLevel.SetActive(true);

		LabelReqLevel.text = string.Format(Localizer.LT("code.monstermixreqlevelinfowidget.cs.1"), BalanceManager.getMonsterParameter().mixInfo.reqLevel);
		// A required strengthen level of 0 uses a separate text instead of the numbered one, and a
		// monster at strengthen level 0 still passes that check below.
		LabelReqStrengthenLevel.text = BalanceManager.getMonsterParameter().mixInfo.reqStrengthenLevel > 0
									   ? string.Format(Localizer.LT("code.monstermixreqlevelinfowidget.cs.2"), BalanceManager.getMonsterParameter().mixInfo.reqStrengthenLevel)
									   : Localizer.LT("code.monstermixreqlevelinfowidget.cs.3");

		LevelState[0].SetActive((info.level >= BalanceManager.getMonsterParameter().mixInfo.reqLevel));
		LevelState[1].SetActive((info.level < BalanceManager.getMonsterParameter().mixInfo.reqLevel));

		StrengthenState[0].SetActive((info.strengthenLevel >= BalanceManager.getMonsterParameter().mixInfo.reqStrengthenLevel));
		StrengthenState[1].SetActive((info.strengthenLevel < BalanceManager.getMonsterParameter().mixInfo.reqStrengthenLevel));
	}
}
