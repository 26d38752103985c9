/// <summary>
/// The monster that stands for the team, and its look (race, role, grade) for those who do not
/// have the monster itself.
/// </summary>
public class AvatarSchema
{
	public string monsterUid = string.Empty;
	public int raceType;
	public int roleType;
	public int grade;
}
