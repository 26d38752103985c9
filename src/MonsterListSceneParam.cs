/// <summary>
/// The monster list's sorting and selection, kept while the player visits other scenes from it.
/// </summary>
public class MonsterListSceneParam : SceneParam
{
	public Core.MonsterInfo selectedMonster;
	public string sortedProperty;
	public int sortedOrder;
}
