/*
 * Shows the grade requirement for transcending and whether the given monster meets it; the
 * strengthen level row is always hidden.
 */
using UnityEngine;
using Core;

public class MonsterTranscendReqInfoWidget : MonoBehaviour 
{
    public GameObject RootReqLevel;
    public GameObject RootReqStrengthenLevel;

    public UILabel LabelReqLevel;
    public UILabel LabelReqStrengthenLevel;

    public GameObject[] LevelState = new GameObject[2];
    public GameObject[] StrengthenState = new GameObject[2];

    public void Invalidate( MonsterInfo info )
    {
        gameObject.SetActive(true);

        RootReqLevel.SetActive(true);
        RootReqStrengthenLevel.SetActive(false);
        
        int reqGrade = BalanceManager.getMonsterParameter().transcendInfo.reqGrade;

        // The label shows reqGrade+1 while the check uses reqGrade; e.g. reqGrade 3 displays 4,
        // and grade 3 or higher activates LevelState[0], otherwise LevelState[1]; null info counts
        // as not met.
        LabelReqLevel.text = string.Format(Localizer.LT("code.monsterrebornreqlevelinfowidget.cs.1"), reqGrade+1);

        if ( info != null )
        { 
            LevelState[0].SetActive(info.grade >= reqGrade);
            LevelState[1].SetActive(info.grade < reqGrade);
        }
        else
        {
            LevelState[0].SetActive(false);
            LevelState[1].SetActive(true);
        }
    }
}
