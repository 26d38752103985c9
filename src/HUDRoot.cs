using UnityEngine;

/// <summary>
/// Marks the root of the scene's HUD layer, under which name tags, damage numbers and badges that
/// follow world objects are placed. Instance is that root object (made when the scene has none).
/// </summary>
public class HUDRoot : MonoBehaviour
{
	private static HUDRoot _instance;

	public static GameObject Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (HUDRoot)FindObjectOfType(typeof(HUDRoot));
				if (_instance == null)
				{
					_instance = new GameObject("HUDRoot").AddComponent<HUDRoot>();
				}
			}
			return _instance.gameObject;
		}
	}
}
