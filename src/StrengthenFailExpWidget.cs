/*
 * Shows failed strengthen exp as a gauge and a label, e.g. 45 fills 0.45 and reads "45".
 */
using UnityEngine;
using Core;

public class StrengthenFailExpWidget : MonoBehaviour
{
	public UISlider ExpGauge;
	public UILabel LabelExp;
	
	public void Set(float exp)
	{
		ExpGauge.sliderValue = 0.0f;
		ExpGauge.sliderValue = 1.0f;
		ExpGauge.sliderValue = (exp / 100f);
		LabelExp.text = string.Format("{0}", (int)exp);
	}
}
