using UnityEngine;

/// <summary>
/// A menu of the training center (strengthen, evolution, remodel, transcend): it redraws itself
/// for the main monster of TrainingCenterSceneParams and opens the picker for that monster.
/// </summary>
public abstract class TrainingCenterMenuContextBase : MonoBehaviour
{
	public abstract void Invalidate();

	public abstract void SelectMainMonster();
}
