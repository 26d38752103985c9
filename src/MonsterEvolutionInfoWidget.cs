/*
 * Draws a monster's evolution experience as a gauge and label out of a fixed maximum of 100, and
 * animates changes to it. Set stores the monster and draws its current value. OnIncExp and
 * SetOfferingMonster start coroutines that tween the main gauge or the preview gauge over about
 * 0.2 seconds. Each loop runs only while the monster it started with is still the stored one, so a
 * later Set or SetOfferingMonster ends the older animation early.
 */
using Core;
using System.Collections;
using UnityEngine;

public class MonsterEvolutionInfoWidget : MonoBehaviour
{
	public delegate void EndCallback();

	public UISlider ExpGauge;
	public UILabel LabelExp;

	public UISlider IncExpGauge;
	public UILabel LabelIncExp;

	private MonsterInfo _monsterInfo;
	private MonsterInfo _offeringMonsterInfo;

	public void Set(MonsterInfo info)
	{
		_monsterInfo = info;

		// Example: evolutionExp 40 gives ratio 0.4 and the label "40/100".
		var gaugeRatio = (float)(_monsterInfo.evolutionExp / 100.0f);
		ExpGauge.sliderValue = gaugeRatio;
		LabelExp.text = string.Format("{0}/{1}", _monsterInfo.evolutionExp, 100);
	}

	public void OnIncExp(EndCallback callback)
	{
		StartCoroutine(IncExp(_monsterInfo, callback));
	}

	private IEnumerator IncExp(MonsterInfo monster, EndCallback callback)
	{
		const float elapsedTime = 0.2f;

		// Input stays blocked until after the 0.5 second pause below, and the callback runs only
		// after Unblock.
		UIBlocker.Block();

		float elapsed = 0.0f;

		var maxExp = 100;
		// The tween starts from what the gauge currently shows, so calling this after evolutionExp
		// has changed animates from the old value to the new one.
		var startRatio = ExpGauge.sliderValue;
		var desireRatio = (float)(_monsterInfo.evolutionExp / (float)maxExp);
		var startExp = (int)(startRatio * maxExp);

		UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, 3);
		while (_monsterInfo == monster && elapsed <= elapsedTime)
		{
			elapsed += Time.deltaTime;
			LabelExp.text = string.Format("{0}/{1}", _monsterInfo.evolutionExp, maxExp);
			// On the last frame elapsed / elapsedTime goes past 1; Mathf.Lerp clamps t, so the
			// gauge stops exactly at desireRatio.
			var ratio = Mathf.Lerp(startRatio, desireRatio, elapsed / elapsedTime);
			ExpGauge.sliderValue = ratio;
			yield return null;
		}

		LabelExp.text = string.Format("{0}/{1}", _monsterInfo.evolutionExp, maxExp);

		yield return new WaitForSeconds(0.5f);

		UIBlocker.Unblock();

		if (callback != null)
			callback();
	}

	public void SetOfferingMonster(MonsterInfo offeringMonster)
	{
		_offeringMonsterInfo = offeringMonster;
		if (_offeringMonsterInfo != null)
			StartCoroutine(UpdateIncExp(offeringMonster));
		else
			LabelIncExp.text = "+0";
	}

	private IEnumerator UpdateIncExp(MonsterInfo offeringMonster)
	{
		const float elapsed_time = 0.2f;

		var incExp = 1;
		var totalExp = _monsterInfo.evolutionExp + incExp;

		// 현재 게이지부터 시작
		IncExpGauge.sliderValue = ExpGauge.sliderValue;

		float elapsed = 0.0f;
		while (_offeringMonsterInfo == offeringMonster && elapsed <= elapsed_time)
		{
			elapsed += Time.deltaTime;

			var ratio = elapsed / elapsed_time;

			LabelIncExp.text = string.Format("+{0}", (int)(incExp * ratio));
			// Example: evolutionExp 40 at ratio 0.5 gives (40 + 0.5) / 100 = 0.405 on the preview
			// gauge.
			IncExpGauge.sliderValue = (_monsterInfo.evolutionExp + (incExp * ratio)) / (float)100;
			yield return null;
		}

		// Once the tween ends, the label is set to the full increase.
		LabelIncExp.text = string.Format("+{0}", incExp);
	}
}
