/*
 * Shows a monster's name with its level, its battle power inside a localized text and its grade
 * stars, and keeps the MonsterInfo it was given in a public field.
 */
using UnityEngine;
using Core;

public class MonsterBadgeWidget : MonoBehaviour
{
    public UILabel labelName;
    public UILabel labelBattlePower;
    public GameObject ratingStars;

    public Core.MonsterInfo monsterInfo;
    
    public void Set(Core.MonsterInfo info)
    {
        monsterInfo = info;
        labelName.text = MonsterDescTool.BuildNameWithLevel(info);
        labelBattlePower.text = string.Format(Localizer.LT("code.monsterbadgewidget.cs.1"), info.getBattlePower());
        MonsterDescTool.SetGrade(info, ratingStars, false);
    }
}
