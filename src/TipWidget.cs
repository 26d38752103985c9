/*
 * Shows a random localized tip and a random collectable grade-4 monster, plus an optional progress
 * slider. The tip count is read once from the "Tip_Num" string. The grade-4 race list is built
 * once and kept in a static field shared by every instance. The model is loaded paused and hidden,
 * and Start re-enables it.
 */
using Core;

using System;
using System.Collections.Generic;

using UnityEngine;

public class TipWidget : MonoBehaviour
{
    public UILabel labelTip;
	public ModelViewer MonsterViewer;
	public UILabel MonsterName;
	public float MinimumShowTime = 0f;
	public UISlider ProgressSlider;

    private int _tipNum = 0;

    public void RefreshTip()
    {
        // 0 means not yet read; int.Parse throws if the localized text is not a number.
        if (_tipNum == 0)
        {
            string tmpl = StringResourceManager.localize("Tip_Num");
            _tipNum = int.Parse(tmpl);
        }

        if (labelTip != null)
        {
            int tipIndex = UnityEngine.Random.Range(0, _tipNum - 1);
            // Keys are zero-padded to three digits, so index 7 gives "Tip_007".
            labelTip.text = StringResourceManager.localize(string.Format("Tip_{0:D3}", tipIndex));
        }

		// Built only once balance data is available, so an earlier call leaves the list null and
		// tries again on the next refresh.
		if(_raceInfos == null && BalanceManager.getMonsterParameter() != null)
		{
			_raceInfos = new List<MonsterRaceInfo>();
			foreach(var item in BalanceManager.getMonsterParameter().raceInfoMap)
			{
				string key = item.Key;
				MonsterRaceInfo value = item.Value;
				if(value.collectable && value.grade == 4)
				{
					_raceInfos.Add(value);
				}
			}
		}
		
		if(_raceInfos != null && _raceInfos.Count > 0)
		{
			MonsterRaceInfo raceInfo = _raceInfos[UnityEngine.Random.Range(0, _raceInfos.Count-1)];
			
			if (MonsterViewer != null)
			{
				MonsterViewer.LoadByRaceType(raceInfo.type, raceInfo.grade);
				MonsterViewer.PauseAnimation();
				MonsterViewer.gameObject.SetActive(false);
			}
			
			if (MonsterName != null)
			{
				MonsterName.text = MonsterDescTool.BuildRaceName(raceInfo.type);
			}
		}
    }
	
	public void SetProgress(float value)
	{
		if (ProgressSlider != null)
		{
			ProgressSlider.sliderValue = value;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if(MonsterViewer != null)
		{
			MonsterViewer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Static, so it outlives instances and is built once per run.
	/// </summary>
	private static List<MonsterRaceInfo> _raceInfos = null;
}
