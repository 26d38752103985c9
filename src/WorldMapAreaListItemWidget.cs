/*
 * Fills one row of the world-map area list: the 1-based position, the localized area name and the
 * clear icon. For event areas it also fills the lock state, remaining time and battle count. The
 * optional fields are null-checked, so the same component works on the normal, special and event
 * prefabs even when some fields are unassigned.
 */
using System;

using UnityEngine;

public class WorldMapAreaListItemWidget : UnityEngine.MonoBehaviour
{
	public UILabel labelAreaId;
	public UILabel labelAreaName;
    public UILabel labelRemainTime;
    public GameObject iconEvent;
    public GameObject iconClear;

    public GameObject battleCountRoot;
    public UILabel labelBattleCount;
    public GameObject locked;

	WorldMapWidget _area;
	
	public WorldMapWidget Area {
		get { return _area; }
	}
	
	public void Set(int idx, WorldMapWidget area) {
		_area = area;
		
		if(labelAreaId != null) {
			// idx is zero-based, so index 0 is shown as "1".
			labelAreaId.text = (idx+1).ToString();
		}
		
		labelAreaName.text = StringResourceManager.localize(String.Format("AreaName_{0}", _area.AreaId));

        bool areaCleared = false;

        // A null lastPoints means not cleared. A non-null list counts as cleared unless some stage
        // in it is uncleared, so an empty list counts as cleared.
        if (area.lastPoints != null)
        {
            areaCleared = true;
            foreach (var item in area.lastPoints)
            {
                if (!Session.Instance.teamInfo.isClearedStage(item.StageId))
                {
                    areaCleared = false;
                    break;
                }
            }
        }

        // Event areas never show the clear icon, whatever areaCleared is.
        if (area.IsEventArea)
        {
            StageEventManager.EventAreaReturnParam opened = StageEventManager.Instance.IsEventAreaOpened(area.AreaId);

            if (labelRemainTime != null)
            {
                // Once the remaining time is zero or negative, a different localized text replaces
                // the countdown.
                if (opened.remainedTime <= 0)
                {
                    labelRemainTime.text = Localizer.LT("code.worldmaparealistitemwidget.cs.1");
                }
                else
                {
                    labelRemainTime.text = String.Format(Localizer.LT("code.worldmaparealistitemwidget.cs.2"), TimeUtil.GetRemainTimeString(opened.remainedTime, true));
                }
            }

            if (locked != null)
            {
                locked.SetActive(!opened.isOpened);
            }

            if (battleCountRoot != null)
            {
                battleCountRoot.SetActive(opened.isOpened);
                if (opened.isOpened)
                {
                    // A maxBattleCount of -1 selects a separate localized text instead of a count.
                    if (opened.maxBattleCount == -1)
                    {
                        labelBattleCount.text = Localizer.LT("code.worldmaparealistitemwidget.cs.3");
                    }
                    else
                    {
                        // Remaining battles are the maximum minus the ones used: a maximum of 3
                        // with 1 used gives 2 and 3 to the format.
                        int battleCount = Session.Instance.teamInfo.GetEventAreaBattleCount(opened.eventId, area.AreaId);
                        labelBattleCount.text = String.Format(Localizer.LT("code.worldmapscene.cs.1"), opened.maxBattleCount - battleCount, opened.maxBattleCount);
                    }
                }
            }
            
            if(iconClear != null)
            {
                iconClear.SetActive(false);
            }
        }
        else if (areaCleared)
        {
            if (iconClear != null)
            {
                iconClear.SetActive(true);
            }
        }
        else if (iconClear != null)
        {
            iconClear.SetActive(false);
        }
    }
}
