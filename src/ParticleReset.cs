using UnityEngine;

/// <summary>
/// Restarts the particle systems under the object: on Awake when resetOnAwake is set, and on every
/// Reset; includeInActive also takes those under inactive children.
/// </summary>
public class ParticleReset : MonoBehaviour
{
	public bool resetOnAwake = true;
	public bool includeInActive = false;

	void Awake()
	{
		if (resetOnAwake)
			Reset();
	}

	public void Reset()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(includeInActive))
		{
			ps.Clear();
			ps.Play();
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(includeInActive))
		{
			ps.Stop();
			ps.Clear();
		}
	}
}
