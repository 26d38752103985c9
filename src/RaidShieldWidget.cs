using UnityEngine;
using Core;

/// <summary>
/// One shield of a raid boss: which shield it is and a gauge of the hp it has left.
/// </summary>
public class RaidShieldWidget : MonoBehaviour
{
	public UISlider shieldGauge;

	public MonsterShield Info { get; private set; }

	public void Set(MonsterShield info)
	{
		Info = info;
	}

	public void SetGauge(float rate)
	{
		shieldGauge.sliderValue = Mathf.Clamp01(rate);
	}
}
