/*
 * Shows the active boosts for gold, monster experience and monster drop, each with its multiplier
 * and remaining time, plus a description panel for the checked one. Every frame it compares each
 * expiry tick with the current server tick, hides expired entries and places live ones on anchors
 * in order, so visible entries have no gaps. OnChange opens the description for the first checked
 * entry. Enabling the object closes the panel and unchecks all three.
 */
using Core;
using System;
using System.Text;
using UnityEngine;

public class Use2XItemWidget : MonoBehaviour
{
    [Serializable]
    public class ItemConfig
    {
        public GameObject root;
        public UILabel labelName;
        public UILabel labelRemainedTime;
    }

    public ItemConfig fastGold;
    public ItemConfig fastMExp;
    public ItemConfig fastMDrop;
    /// <summary>
    /// Needs one anchor per boost that can be active at the same time; up to three are used.
    /// </summary>
    public GameObject[] anchors;
    public GameObject descWidget;
    public UILabel labelDesc;

    private void Awake()
    {
        InvalidateRemainedTime();
    }

    private void OnEnable()
    {
        CloseDesc();
    }

    private void Update()
    {
        InvalidateRemainedTime();
    }

    /// <summary>
    /// anchorIndex advances only for active boosts. With gold expired and the other two active,
    /// experience takes anchors[0] and drop takes anchors[1].
    /// </summary>
    private void InvalidateRemainedTime()
    {
        long currentTick = TimeUtil.GetCurrentServerTick();
        int anchorIndex = 0;

        long fastGoldExpireTime = Session.Instance.teamInfo.fastGoldExpireTime;
        // An expiry equal to the current tick still counts as active; only strictly earlier times
        // hide the entry.
        if (fastGoldExpireTime < currentTick)
        {
            fastGold.root.SetActive(false);
        }
        else
        {
            fastGold.root.SetActive(true);
            fastGold.labelName.text = string.Format(Localizer.LT("code.use2xitemwidget.cs.1"), Util.GetMultiplierString(Session.Instance.teamInfo.fastGoldRate));
            // The remaining time is the tick difference formatted by TimeUtil, followed by a
            // localized suffix.
            fastGold.labelRemainedTime.text = TimeUtil.GetRemainTimeString(fastGoldExpireTime - currentTick, false) + Localizer.LT("code.use2xitemwidget.cs.2"); // 남음
            fastGold.root.transform.localPosition = anchors[anchorIndex++].transform.localPosition;
        }

        long fastMExpExpireTime = Session.Instance.teamInfo.fastMExpExpireTime;
        if (fastMExpExpireTime < currentTick)
        {
            fastMExp.root.SetActive(false);
        }
        else
        {
            fastMExp.root.SetActive(true);
            fastMExp.labelName.text = string.Format(Localizer.LT("code.use2xitemwidget.cs.3"), Util.GetMultiplierString(Session.Instance.teamInfo.fastMExpRate));
            fastMExp.labelRemainedTime.text = TimeUtil.GetRemainTimeString(fastMExpExpireTime - currentTick, false) + Localizer.LT("code.use2xitemwidget.cs.2"); // 남음
            fastMExp.root.transform.localPosition = anchors[anchorIndex++].transform.localPosition;
        }

        long fastMDropExpireTime = Session.Instance.teamInfo.fastMDropExpireTime;
        if (fastMDropExpireTime < currentTick)
        {
            fastMDrop.root.SetActive(false);
        }
        else
        {
            fastMDrop.root.SetActive(true);
            fastMDrop.labelName.text = string.Format(Localizer.LT("code.use2xitemwidget.cs.5"), Util.GetMultiplierString(Session.Instance.teamInfo.fastMDropRate));
            fastMDrop.labelRemainedTime.text = TimeUtil.GetRemainTimeString(fastMDropExpireTime - currentTick, false) + Localizer.LT("code.use2xitemwidget.cs.2"); // 남음
            fastMDrop.root.transform.localPosition = anchors[anchorIndex++].transform.localPosition;
        }
    }

    /// <summary>
    /// Checks gold, then experience, then drop, so if more than one is checked the earliest wins.
    /// With none checked, it closes the panel and unchecks all three.
    /// </summary>
    private void OnChange()
    {
        if (fastGold.root.GetComponent<UICheckbox>().isChecked)
        {
            descWidget.SetActive(true);
            labelDesc.text = BuildDesc(0, Session.Instance.teamInfo.fastGoldRate, Session.Instance.teamInfo.fastGoldType);
        }
        else if (fastMExp.root.GetComponent<UICheckbox>().isChecked)
        {
            descWidget.SetActive(true);
            labelDesc.text = BuildDesc(1, Session.Instance.teamInfo.fastMExpRate, Session.Instance.teamInfo.fastMExpType);
        }
        else if (fastMDrop.root.GetComponent<UICheckbox>().isChecked)
        {
            descWidget.SetActive(true);
            labelDesc.text = BuildDesc(2, Session.Instance.teamInfo.fastMDropRate, Session.Instance.teamInfo.fastMDropType);
        }
        else
        {
            CloseDesc();
        }
    }

    /// <summary>
    /// effect picks the heading: 0 gold, 1 experience, 2 drop; any other value adds none. After a
    /// blank line come the localized apply-method label, the type's flags as comma-separated text,
    /// and a red warning line.
    /// </summary>
    private string BuildDesc(int effect, int rate, int type)
    {
        StringBuilder sb = new StringBuilder();
        if (effect == 0)
        {
            sb.Append(Localizer.LT("code.use2xitemwidget.cs.7"));
        }
        else if (effect == 1)
        {
            sb.Append(Localizer.LT("code.use2xitemwidget.cs.8"));
        }
        else if (effect == 2)
        {
            sb.Append(Localizer.LT("code.use2xitemwidget.cs.9"));
        }
        sb.AppendLine();
        sb.AppendLine();

        // 아이템 적용 방식
        sb.Append(Localizer.LT("code.use2xitemwidget.cs.10")); // 아이템 적용 방식 :
        sb.AppendLine();
        sb.Append(FastItemTypeFlag.CommaSeperatedString(type));
        sb.AppendLine();
        sb.AppendLine();

        sb.Append("[FF0000]");
        // A fixed string, not looked up through Localizer.
        sb.Append("- 모험 이벤트 효과와 중복 적용 되지 않습니다.");
        sb.Append("[-]");

        return sb.ToString();
    }

    private void CloseDesc()
    {
        descWidget.SetActive(false);
        fastGold.root.GetComponent<UICheckbox>().isChecked = false;
        fastMExp.root.GetComponent<UICheckbox>().isChecked = false;
        fastMDrop.root.GetComponent<UICheckbox>().isChecked = false;
    }
}
