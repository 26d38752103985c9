using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A group of menu objects shown and hidden together by their tweens: Forward plays every tween
/// under the targets forward, Reverse backward, and the callback runs once all of them are done.
/// </summary>
public class TweenController : MonoBehaviour
{
	public delegate void FinishedCallback();

	public GameObject[] targets = new GameObject[0];

	private int _playId;

	public void SetActiveTargets(bool active)
	{
		foreach (GameObject target in targets)
		{
			if (target != null)
				target.SetActive(active);
		}
	}

	public void Forward(bool reset, FinishedCallback callback = null)
	{
		Play(true, reset, callback);
	}

	public void Reverse(bool reset, FinishedCallback callback = null)
	{
		Play(false, reset, callback);
	}

	void Play(bool forward, bool reset, FinishedCallback callback)
	{
		int playId = ++_playId;
		List<UITweener> tweens = new List<UITweener>();
		foreach (GameObject target in targets)
		{
			if (target != null)
				tweens.AddRange(target.GetComponentsInChildren<UITweener>(true));
		}

		int remain = tweens.Count;
		foreach (UITweener tween in tweens)
		{
			tween.onFinished = delegate(UITweener tw) {
				// A later play replaces this one; its callback no longer counts.
				if (playId != _playId)
					return;
				if (--remain == 0 && callback != null)
					callback();
			};
			tween.Play(forward);
			if (reset)
				tween.Reset();
		}

		if (tweens.Count == 0 && callback != null)
			callback();
	}
}
