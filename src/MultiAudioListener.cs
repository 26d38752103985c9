using UnityEngine;

/// <summary>
/// One player's ear in splitscreen; the listeners in use are kept in SplitscreenManager.listeners.
/// </summary>
public class MultiAudioListener : MonoBehaviour
{
	void OnEnable()
	{
		if (!SplitscreenManager.listeners.Contains(this))
		{
			SplitscreenManager.listeners.Add(this);
		}
	}

	void OnDisable()
	{
		SplitscreenManager.listeners.Remove(this);
	}
}
