/// <summary>
/// Which menu the team info scene opens on, and the team skill selected there first.
/// </summary>
public class TeamInfoSceneParam : SceneParam
{
	public TeamInfoScene.MenuType DefaultMenuType = TeamInfoScene.MenuType.Overview;
	public Core.TeamSkillType InitialTeamSkillSelection;
}
