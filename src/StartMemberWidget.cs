/*
 * Fills a row of member slots from a team. For each slot with a matching monster it loads the
 * model by race and sets the name, a fixed level-one label, role, attributes and grade stars. Set
 * keeps the team and type for callers to read back. Unload cleans up every slot's model viewer,
 * whether or not Set filled it.
 */
using Core;

using UnityEngine;

public class StartMemberWidget : MonoBehaviour
{
    /// <summary>
    /// Serializable so each slot's references can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class MemberInfoGroup
    {
        public ModelViewer Viewer;
        public UILabel LabelName;
        public UILabel LabelLevel;
        public UILabel LabelRole;
        public MonsterAttrTypeInfoWidget AttrInfo;        
        public GameObject GradeStars;
    }

    public MemberInfoGroup[] MemberInfos;
    public GameObject Comment;

    private MonsterTeamInfo _teamInfo;
    private int _type;

    public int Type
    {
        get { return _type; }
    }

    public MonsterTeamInfo TeamInfo
    {
        get { return _teamInfo; }
    }

    public void Set(int type, MonsterTeamInfo teamInfo)
    {
        _teamInfo = teamInfo;
        _type = type;

        // Slots beyond the team's monster count keep whatever they showed before; a larger team
        // shows only its first MemberInfos.Length monsters.
        for (int memberIndex = 0; memberIndex < MemberInfos.Length; ++memberIndex)
        {
            if (memberIndex >= teamInfo.monsters.Count)
            {
                break;
            }

            int raceType = teamInfo.monsters[memberIndex].raceType;
            MonsterRaceInfo monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);

            MemberInfos[memberIndex].Viewer.LoadByRaceType(raceType);
            MemberInfos[memberIndex].LabelName.text = MonsterDescTool.BuildRaceName(raceType);
            // Fixed text, not read from the team's monster.
            MemberInfos[memberIndex].LabelLevel.text = "LV.1";
            MemberInfos[memberIndex].LabelRole.text = MonsterDescTool.BuildBattleTypeNameWithRaceType(monsterRaceInfo.type);
            MemberInfos[memberIndex].AttrInfo.Set(raceType, monsterRaceInfo.roleType);

            MonsterDescTool.SetGrade(monsterRaceInfo.grade, MemberInfos[memberIndex].GradeStars);
        }
    }

    public void Unload()
    {
        for (int memberIndex = 0; memberIndex < MemberInfos.Length; ++memberIndex)
        {
            MemberInfos[memberIndex].Viewer.Cleanup();
        }
    }
}
