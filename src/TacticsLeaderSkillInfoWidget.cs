/*
 * Shows the leader skill of whichever team the formation grid displays: TeamShown 0 means the
 * player's team, and any other value means the enemy team. Invalidate finds the leader and its
 * skill again and closes any open description. ToggleInfo then opens or closes a description for
 * that cached skill, so it does nothing until Invalidate has found a skill.
 */
using UnityEngine;
using Core;

public class TacticsLeaderSkillInfoWidget : MonoBehaviour {
    public UILabel LabelSkillName;
    public SelectDescWidget SelectDesc;

    private MonsterInfo _monsterInfo;
    private SkillSlotInfo _skill;

    public void Invalidate()
    {
        // Reset first so that a missing enemy team leaves no leader behind from an earlier call.
        _monsterInfo = null;
        if (TacticsScene.Instance.formationGrid.TeamShown == 0) {
            _monsterInfo = TacticsScene.Instance.formationGrid.teamTacticsInfo.findLeader(TacticsScene.Instance.formationGrid.teamInfo);
        } else {
            MonsterTeamInfo enemy = TacticsScene.Instance.formationGrid.EnemyTeam;
            if(enemy != null) {
                _monsterInfo = enemy.tactics.findLeader(enemy);
            }
        }

        _skill = null;
        // Closes any description still open for the previous leader.
        SelectDesc.Unselect();
        if (_monsterInfo == null)
        {
            if (TacticsScene.Instance.formationGrid.TeamShown == 0)
                LabelSkillName.text = Localizer.LT("code.tacticsleaderskillinfowidget.cs.1");
            else 
                LabelSkillName.text = Localizer.LT("code.tacticsleaderskillinfowidget.cs.3");       
        }
        else
        {
            _skill = _monsterInfo.findLeaderSkill();
            string text;
            if (_skill != null)
                text = string.Format("[00ff8a]LV.{0} {1}[-]", _skill.level, SkillDescTool.buildName(_skill.skillType));
            else
                text = Localizer.LT("code.tacticsleaderskillinfowidget.cs.2");
            LabelSkillName.text = text;
        }
    }

    void ToggleInfo()
    {
        if (_skill == null)
            return;

        if (!SelectDesc.gameObject.activeSelf)
        {
            SelectDesc.Select(string.Format("LV.{0} {1}", _skill.level, SkillDescTool.buildName(_skill.skillType)), SkillDescTool.buildStats(_skill.skillType, _monsterInfo, -1));
        }
        else
        {
            SelectDesc.Unselect();
        }
    }
}
