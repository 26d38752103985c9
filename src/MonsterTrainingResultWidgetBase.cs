using UnityEngine;
using Core;

/// <summary>
/// A training result shown over the training center (TrainingCenterScene.ShowResult). Close
/// releases what the result holds and removes it.
/// </summary>
public abstract class MonsterTrainingResultWidgetBase : MonoBehaviour
{
	public abstract MonsterInfo MonsterInfo { get; }

	public abstract void Cleanup();

	public abstract void Show();

	void Close()
	{
		Cleanup();
		Destroy(gameObject);
	}
}
