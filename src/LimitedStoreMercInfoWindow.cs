using UnityEngine;

/// <summary>
/// The details of a mercenary sold in the limited-time store; Instance is the one open.
/// </summary>
public class LimitedStoreMercInfoWindow : MonoBehaviour
{
	public static LimitedStoreMercInfoWindow Instance { get; private set; }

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
