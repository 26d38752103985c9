using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An effect handed out by BattleResourcePool: StartEffect plays its particles and gives it back to
/// the pool after duration seconds of battle time. ChangeTimeScale slows or speeds every playing
/// effect with the battle.
/// </summary>
public class PoolingEffect : MonoBehaviour
{
	public static float TimeScale = 1f;
	private static readonly List<PoolingEffect> _playing = new List<PoolingEffect>();

	public float duration = 2f;

	private int _playId;

	public static void ChangeTimeScale(float scale)
	{
		TimeScale = scale;
		_playing.RemoveAll(e => e == null);
		foreach (PoolingEffect effect in _playing)
		{
			effect.ApplySpeed();
		}
	}

	public void StartEffect()
	{
		if (!_playing.Contains(this))
			_playing.Add(this);
		ApplySpeed();
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.Clear();
			ps.Play();
		}
		StartCoroutine(ReturnLater(++_playId));
	}

	/// <summary>
	/// Keeps the effect out of the pool until its user gives it back itself.
	/// </summary>
	public void Hold()
	{
		++_playId;
	}

	void ApplySpeed()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.playbackSpeed = TimeScale;
		}
	}

	IEnumerator ReturnLater(int playId)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime * TimeScale;
			yield return null;
		}
		if (playId == _playId)
		{
			Release(gameObject);
		}
	}

	void OnDisable()
	{
		_playing.Remove(this);
	}

	/// <summary>
	/// Gives a pooled object back to BattleResourcePool; anything else is destroyed.
	/// </summary>
	public static void Release(GameObject obj)
	{
		if (obj == null)
			return;
		if (obj.GetComponent<BattleResource>() != null)
			BattleResourcePool.Instance.poolResource(obj);
		else
			Destroy(obj);
	}
}
