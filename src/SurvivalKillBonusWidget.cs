/*
 * Shows a message with particles at full opacity, then after two seconds fades it out over 0.1 s
 * and hides it. Each Show increments _id, so only the latest call's timer does the hiding.
 */
using UnityEngine;
using System.Collections;
using Core;

public class SurvivalKillBonusWidget : MonoBehaviour
{
	public UILabel Label;
	public GameObject Particle;

	int _id = 0;
	
	public void Show(string msg)
	{
		gameObject.SetActive(true);
		Particle.SetActive(true);
		Label.text = msg;
		TweenAlpha.Begin(gameObject, 0, 1);

		StartCoroutine(Hide(++_id));
	}

	IEnumerator Hide(int id)
	{
		yield return new WaitForSeconds(2);

		if (id != _id)
			yield break;

		Particle.SetActive(false);
		TweenAlpha.Begin(gameObject, 0.1f, 0, 1, 1);
		yield return new WaitForSeconds(0.1f);

		gameObject.SetActive(false);
	}
}
