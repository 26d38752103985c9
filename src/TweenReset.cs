using UnityEngine;

/// <summary>
/// Replays the tweens under the object from their start: on Awake when resetOnAwake is set, and on
/// every Reset. Stop rewinds them and holds them there.
/// </summary>
public class TweenReset : MonoBehaviour
{
	public bool resetOnAwake = true;

	void Awake()
	{
		if (resetOnAwake)
			Reset();
	}

	public void Reset()
	{
		foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
		{
			tween.Play(true);
			tween.Reset();
		}
	}

	public void Stop()
	{
		foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
		{
			tween.Play(true);
			tween.Reset();
			tween.enabled = false;
		}
	}
}
