/*
 * Shows a team's level and name from a MonsterTeamScheme; each label is optional. With
 * showPlayerTeamInfo set, it reloads the session's own team every time the object is enabled.
 */
using UnityEngine;

public class TeamInfoWidget : MonoBehaviour
{
    public UILabel labelTeamLevel;
    public UILabel labelTeamName;
    public bool showPlayerTeamInfo;

    MonsterTeamScheme _teamScheme;

    void OnEnable()
    {
        if (showPlayerTeamInfo)
        {
            Set(Session.Instance.teamInfo);
        }
    }

    public void Set(MonsterTeamScheme scheme)
    {
        _teamScheme = scheme;
        Invalidate();
    }

    /// <summary>
    /// Reads _teamScheme, so Set, or OnEnable with showPlayerTeamInfo, must run before it.
    /// </summary>
    public void Invalidate()
    {
        if (labelTeamLevel != null)
        {
            labelTeamLevel.text = _teamScheme.level.ToString();
        }

        if (labelTeamName != null)
        {
            labelTeamName.text = TeamDescTool.BuildTeamName(_teamScheme._id);
        }
    }
}
