using UnityEngine;
using System.Collections;
using Core;

/// <summary>
/// Shows how a training changed a monster's battle power: Before takes the power ahead of the
/// change, After shows the difference for showDuration seconds. After(true) waits afterEffect
/// seconds first, for the level-up effect that plays on the skill.
/// </summary>
public class BattlePowerUpWidget : MonoBehaviour
{
	public UILabel labelBattlePower;
	public UILabel labelDiff;
	public float afterEffect = 1.0f;
	public float showDuration = 2.0f;

	private MonsterInfo _monsterInfo;
	private int _prevPower;

	public void Before(MonsterInfo info)
	{
		_monsterInfo = info;
		_prevPower = info == null ? 0 : info.getBattlePower();
	}

	public void After(bool waitEffect = false)
	{
		if (_monsterInfo == null)
		{
			return;
		}
		int power = _monsterInfo.getBattlePower();
		int diff = power - _prevPower;
		_monsterInfo = null;
		if (diff == 0)
		{
			return;
		}

		gameObject.SetActive(true);
		labelBattlePower.text = power.ToString();
		labelDiff.text = diff > 0 ? string.Format("+{0}", diff) : diff.ToString();
		labelDiff.color = diff > 0 ? ColorPack.GoodResultColor : ColorPack.BadResultColor;
		StopAllCoroutines();
		StartCoroutine(ShowFor(waitEffect ? afterEffect : 0f));
	}

	private IEnumerator ShowFor(float delay)
	{
		labelDiff.gameObject.SetActive(false);
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		labelDiff.gameObject.SetActive(true);
		yield return new WaitForSeconds(showDuration);
		gameObject.SetActive(false);
	}
}
