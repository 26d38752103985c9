using UnityEngine;

/// <summary>
/// The limited-time store. The one open is ActiveWindow; Hide closes it.
/// </summary>
public class LimitedStoreWindow : MonoBehaviour
{
	public static LimitedStoreWindow ActiveWindow { get; private set; }

	public static void Hide()
	{
		if (ActiveWindow != null)
		{
			Destroy(ActiveWindow.gameObject);
			ActiveWindow = null;
		}
	}

	void Awake()
	{
		ActiveWindow = this;
	}

	void OnDestroy()
	{
		if (ActiveWindow == this)
		{
			ActiveWindow = null;
		}
	}
}
