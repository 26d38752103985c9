/*
 * Loads the scene set in sceneType when this object is clicked.
 */
using UnityEngine;

public class MoveScene : MonoBehaviour
{
	public	SceneType	sceneType;
	
	void	OnClick()
	{
		SceneLoader.Instance.Load(sceneType);
	}
}
