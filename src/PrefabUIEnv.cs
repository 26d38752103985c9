using UnityEngine;
using Core;

/// <summary>
/// 모듈별 UI 기본 설정값을 가진다.
/// </summary>
public class PrefabUIEnv : MonoBehaviour
{
	/// <summary>
	/// This only stores a reference and does not instantiate or destroy it.
	/// </summary>
	public GameObject prefabInstance;

	public void SetPrefab(GameObject obj)
	{
		this.prefabInstance = obj;
	}
}
