using UnityEngine;
using System.Collections;

/// <summary>
/// A wait of game time to run with StartCoroutine.
/// </summary>
public static class WaitForSecond
{
	public static IEnumerator Get(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
}
