/*
 * Shows the player's VIP level and progress toward the next level. Each instance adds itself to a
 * static list in Start and removes itself in OnDestroy, so the static Refresh can redraw every
 * active instance after level or experience changes. At the table's max level the next-level part
 * is hidden and the slider is full.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;

public class VipLevelWidget : MonoBehaviour
{
    public UILabel labelCurLevel;
    public UILabel labelNextLevel;
    public UISlider sliderExpRate;
    public GameObject nextLevel;

	private static List<VipLevelWidget> _instances = new List<VipLevelWidget>();
	
    /// <summary>
    /// Uses activeSelf, so an instance under an inactive parent is still redrawn, while an instance
    /// that is itself inactive is skipped.
    /// </summary>
    public static void Refresh()
    {
		foreach(var item in _instances)
		{
			if(item.gameObject.activeSelf)
			{
				item.Invalidate();
			}
		}
    }

    // Use this for initialization
    private void Start()
    {
		_instances.Add(this);
        Invalidate();
    }

	void OnDestroy()
	{
		_instances.Remove(this);
	}
    // Update is called once per frame
    private void Update()
    {
    }

    public void Invalidate()
    {
        int vipLevel = Session.Instance.teamInfo.vipLevel;
        int vipExp = Session.Instance.teamInfo.vipExp;
        int maxVipLevel = BalanceManager.getTeamParameter().vipExpTableInfo.getMaxLevel();

		// Only exact equality with the table's max counts. Below it, the slider takes the table's
		// rate for vipExp.
		if (maxVipLevel == vipLevel)
		{
			string txtFormat = Localizer.LT("code.viplevelwidget.cs.1");
			nextLevel.SetActive(false);
            labelCurLevel.text = string.Format(txtFormat, vipLevel);
			sliderExpRate.sliderValue = 1f;
		}
		else
		{
            string txtFormat = Localizer.LT("code.viplevelwidget.cs.2");
			nextLevel.SetActive(true);				
            labelCurLevel.text = string.Format(txtFormat, vipLevel);
            labelNextLevel.text = string.Format(txtFormat, vipLevel + 1);
			sliderExpRate.sliderValue = BalanceManager.getTeamParameter().vipExpTableInfo.getExpRate(vipExp);
		}
    }

    private void ShowInfo()
    {
        VipInfoWindow.Show();
    }
}
