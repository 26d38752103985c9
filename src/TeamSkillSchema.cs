/// <summary>
/// A team skill (a TeamSkillType) and the level the team has raised it to.
/// </summary>
public class TeamSkillSchema
{
	public int skillType;
	public int level = 1;
}
