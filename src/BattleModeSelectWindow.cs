using UnityEngine;

/// <summary>
/// The camp's choice of where to fight: the world map (adventure), the colosseum or the world
/// boss. Close hides the window.
/// </summary>
public class BattleModeSelectWindow : MonoBehaviour
{
	void MoveToWorldMap()
	{
		MoveTo(SceneType.WorldMap);
	}

	void MoveToColosseum()
	{
		MoveTo(SceneType.Colosseum);
	}

	void MoveToWorldBoss()
	{
		MoveTo(SceneType.WorldBoss);
	}

	private void MoveTo(SceneType type)
	{
		Close();
		SceneLoader.Instance.Load(type);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
