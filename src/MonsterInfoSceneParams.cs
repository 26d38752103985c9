/// <summary>
/// The monster the info scene shows: MonsterInfo when it is not the team's own (a friend's, a new
/// one, taken once), else the team's or a helper's by MonsterUid.
/// </summary>
public class MonsterInfoSceneParams : SceneParam
{
	public string MonsterUid;
	public Core.MonsterInfo MonsterInfo;
}
