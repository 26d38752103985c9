/// <summary>
/// What the training monster selection picks (the main monster or a material) and which monsters
/// it may offer; a null Filter offers all.
/// </summary>
public class SelectTrainingMonsterSceneParams : SceneParam
{
	public SelectTrainingMonsterType SelectType = SelectTrainingMonsterType.MainMonster;
	public MonsterTableFilter Filter;
}
