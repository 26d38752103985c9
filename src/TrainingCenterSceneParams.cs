using System.Collections.Generic;

/// <summary>
/// The training center's open menu and the monsters picked for it, one per role (the main monster,
/// the materials).
/// </summary>
public class TrainingCenterSceneParams : SceneParam
{
	public TrainingCenterMenuType MenuType = TrainingCenterMenuType.Strengthen;

	private readonly Dictionary<SelectTrainingMonsterType, Core.MonsterInfo> _selected = new Dictionary<SelectTrainingMonsterType, Core.MonsterInfo>();

	public void SelectMonster(SelectTrainingMonsterType type, Core.MonsterInfo monster)
	{
		_selected[type] = monster;
	}

	public void UnselectMonster(SelectTrainingMonsterType type)
	{
		_selected.Remove(type);
	}

	public void UnselectAllMonsters()
	{
		_selected.Clear();
	}

	/// <summary>
	/// The monster picked for the role, or null.
	/// </summary>
	public Core.MonsterInfo GetSelectedMonster(SelectTrainingMonsterType type)
	{
		Core.MonsterInfo monster;
		return _selected.TryGetValue(type, out monster) ? monster : null;
	}
}
