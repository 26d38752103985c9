using UnityEngine;

/// <summary>
/// The details of an item sold in the limited-time store; Instance is the one open.
/// </summary>
public class LimitedStoreItemInfoWindow : MonoBehaviour
{
	public static LimitedStoreItemInfoWindow Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void Close()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		Destroy(gameObject);
	}
}
