/// <summary>
/// The monster the compare scene compares the others with.
/// </summary>
public class MonsterCompareSceneParams : SceneParam
{
	public string monsterUid;
}
