using UnityEngine;
using System.Collections;

/// <summary>
/// The cover over a scene while it opens: Stay shows it, Open lifts it after openDuration seconds.
/// </summary>
public class SceneOpenEffect : MonoBehaviour
{
	public enum StateType
	{
		Stay,
		Open,
	}

	public float openDuration = 0.5f;

	public StateType State { get; private set; }

	public void Play(StateType state)
	{
		State = state;
		gameObject.SetActive(true);
		StopAllCoroutines();
		if (state == StateType.Open)
		{
			StartCoroutine(Lift());
		}
	}

	private IEnumerator Lift()
	{
		yield return new WaitForSeconds(openDuration);
		gameObject.SetActive(false);
	}
}
