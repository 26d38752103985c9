/*
 * Fills two labels with the team leader's skill: the level and name, and its stats computed for
 * the leader's monster. When the team reports no leader skill or has no leader, both labels get
 * localized fallback texts instead.
 */
using UnityEngine;

public class LeaderSkillWidget : MonoBehaviour
{
    public UILabel LabelSkillName;
    public UILabel LabelSkillDesc;
    
    public void Set(BattleTeam team)
    {
        int skillId = 0;
        int leaderSkillLv = 0;
        
        Combatant leader = team.getLeader();
        
        // Needs both a reported skill and a non-null leader, because the description reads the
        // leader's monster info.
        if (team.getLeaderSkillInfo(ref skillId, ref leaderSkillLv) && leader != null)
        {
            LabelSkillName.text = string.Format("LV.{0} {1}", leaderSkillLv, SkillDescTool.buildName(skillId));
            LabelSkillDesc.text = SkillDescTool.buildDyanmicStats(skillId, leader.monsterInfo, leaderSkillLv, false);
        }
        else
        {
            LabelSkillName.text = Localizer.LT("code.leaderskillwidget.cs.1");
            LabelSkillDesc.text = Localizer.LT("code.leaderskillwidget.cs.2");
        }
    }
}
