/// <summary>
/// The training monster list's sorting and selection, kept while the player goes back and forth.
/// </summary>
public class SelectTrainingMonsterSceneParam_MonsterList : SceneParam
{
	public Core.MonsterInfo selectedMonster;
	public string sortedProperty;
	public int sortedOrder;
}
