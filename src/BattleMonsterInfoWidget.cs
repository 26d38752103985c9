/*
 * Shows an info panel for one combatant: monster details, HP text, and buff and debuff lines.
 * Those lines are written into a fixed pool of labels collected in Awake. Show stores the
 * combatant, fills everything through RefreshInfo and starts Advance. Advance compares HP and the
 * buff list with the last seen values each frame and refreshes only on change. A close-view toggle
 * points BattleCamera at the shown combatant. _closeView survives between Show calls, while Hide
 * resets it to false.
 */
using Core;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using MonsterAbilityStepType = Core.MonsterAbilityType;

public class BattleMonsterInfoWidget : MonoBehaviour
{
    public MonsterInfoWidget monsterInfo;
    public GameObject infoList;
    public IncompatibleRelationInfoWidget incompatibleRelationInfoWidget;
    /// <summary>
    /// Index 0 is used when the combatant has no buff or debuff lines and index 1 otherwise;
    /// closeButtonPosY follows the same rule.
    /// </summary>
    public float[] incompatibleRelationInfoPosY = new float[2];
    public float[] closeButtonPosY = new float[2];
    public UILabel labelHP;
    public GameObject buttonClose;
    public LabelWidget LabelCloseView;
    Combatant _combatant;
    bool _closeView = false;

    /// <summary>
    /// HP last seen by Advance. It is -1 until the first check, so that first frame always rewrites
    /// the HP text.
    /// </summary>
    int _lastHp = -1;
    /// <summary>
    /// Snapshot of the combatant's buff entries from the last refresh, compared by position in
    /// Advance. Each entry holds x as the ability type and y as the signed amount.
    /// </summary>
    List<Tuple2> _lastBuffDebuffs = new List<Tuple2>();

    List<UILabel> _labelInfos = new List<UILabel>();
    /// <summary>
    /// Labels still free during the current refresh; RefreshInfo refills it from _labelInfos before
    /// writing any lines.
    /// </summary>
    Queue<UILabel> _emptyInfos = new Queue<UILabel>();

    void Awake()
    {
        // Reset Label'text first
        for (int i = 0; i < infoList.transform.childCount; ++i)
        {
            // Each row's tweens are pinned to its own y and delayed 0.05 seconds per index, so
            // rows animate one after another without moving vertically. For example, the third row
            // (i = 2) waits 0.1 seconds.
            Transform child = infoList.transform.GetChild(i);
            var tweenPositions = child.GetComponentsInChildren<TweenPosition>(true);
            foreach (var tp in tweenPositions)
            {
                tp.delay = i * 0.05f;
                tp.from.y = child.localPosition.y;
                tp.to.y = child.localPosition.y;
            }

            UILabel label = child.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = string.Empty;
                _labelInfos.Add(label);
            }
        }
    }

    public void Show(Combatant combatant)
    {
        gameObject.SetActive(true);

        _combatant = combatant;

        // Reapplies the kept close-view flag so the camera target follows the new combatant.
        SetCloseView(_closeView);

        if (_combatant != null)
        {
            bool showCapturePct = false;
            // The capture percentage appears only for team 1 combatants in these four battle
            // types.
            if (combatant.teamFlag == 1)
            {
                switch (BattleScene.Instance.param.battleType)
                {
                    case BattleType.Adventure:
                    case BattleType.Survival:
                    case BattleType.Raid:
                    case BattleType.WorldBoss:
                        showCapturePct = true;
                        break;
                }
            }

            monsterInfo.Set(_combatant.monsterInfo, showCapturePct);

            incompatibleRelationInfoWidget.Set(_combatant.monsterInfo);
        }

        _emptyInfos.Clear();
        foreach (var label in _labelInfos)
        {
            _emptyInfos.Enqueue(label);
        }

        RefreshInfo();

        // Advance runs until the object is deactivated, since Unity stops a behaviour's coroutines
        // when its GameObject is set inactive, as Hide does.
        StartCoroutine(Advance());

        UISoundPack.Instance.PlaySound(UISoundType.BattleInfoOpen);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        SetCloseView(false);
    }

    void RefreshInfo()
    {
        // Blanks every label first, so lines from an earlier, longer buff list do not linger.
        _emptyInfos.Clear();
        foreach (var label in _labelInfos)
        {
            label.text = string.Empty;
            _emptyInfos.Enqueue(label);
        }

        RefreshHPInfo();

        _lastBuffDebuffs.Clear();
        if (_combatant != null)
            foreach (var kv in _combatant.buffDebuffs)
            {
                _lastBuffDebuffs.Add(kv);
            }

        for (int i = 0; i < _lastBuffDebuffs.Count; ++i)
        {
            // Entries beyond the number of pooled labels are not shown.
            if (_emptyInfos.Count == 0)
                break;

            int abilityStepType = _lastBuffDebuffs[i].x;
            int val = _lastBuffDebuffs[i].y;

            // The ability text key comes from the enum name of x, and the up or down word from the
            // sign of y, where zero counts as down.
            string label = StringResourceManager.localize("Ability_" + (MonsterAbilityStepType)_lastBuffDebuffs[i].x);
            string upDown = StringResourceManager.localize((val > 0 ? "AbilityUp" : "AbilityDown"));

            string strVal = string.Empty;

            // For example, 15 gives "+15", -8 gives "-8" and 0 gives "-0". A percent-based ability
            // then gets "%" appended, so -8 becomes "-8%".
            if (val > 0)
            {
                strVal = "+" + val;
            }
            else
            {
                strVal = "-" + System.Math.Abs(val);
            }

            if (!MonsterAbilityTypeUtil.isNonPercentAbility(abilityStepType))
            {
                strVal += "%";
            }

            string _info = string.Format("{0}{1} {2}", label, upDown, strVal);

            UILabel _label = _emptyInfos.Dequeue();
            _label.text = _info;
        }

        // The relation widget and the close button tween to one of two heights, depending on
        // whether any buff line exists.
        if (_lastBuffDebuffs.Count == 0)
        {
            AdjustPositionY(incompatibleRelationInfoWidget.gameObject, incompatibleRelationInfoPosY[0]);
            AdjustPositionY(buttonClose, closeButtonPosY[0]);
        }
        else
        {
            AdjustPositionY(incompatibleRelationInfoWidget.gameObject, incompatibleRelationInfoPosY[1]);
            AdjustPositionY(buttonClose, closeButtonPosY[1]);
        }
    }

    void RefreshHPInfo()
    {
        if (labelHP != null && _combatant != null)
        {
            // Both HP values are truncated to int. Raid monsters get fixed text instead of
            // numbers, and an HP of zero or less gets its own text.
            int curHp = (int)_combatant.combatantHp.Appear;
            int maxHp = (int)_combatant.combatantHp.Max;

            if (_combatant.isRaidMonster)
            {
                labelHP.text = Localizer.LT("code.battlemonsterinfowidget.cs.5");
            }
            else if (curHp > 0)
            {
                labelHP.text = string.Format(Localizer.LT("code.battlemonsterinfowidget.cs.1"),
                    curHp, maxHp);
            }
            else
            {
                labelHP.text = Localizer.LT("code.battlemonsterinfowidget.cs.2");
            }
        }
    }

    System.Collections.IEnumerator Advance()
    {
        while (true)
        {
            if (_combatant != null)
            {
                int curHp = (int)_combatant.combatantHp.Appear;
                if (_lastHp != curHp)
                {
                    RefreshHPInfo();
                    _lastHp = curHp;
                }

                bool change = false;

                // A different count, or any entry whose x or y differs at the same position,
                // triggers a full rebuild. A reordered list therefore counts as a change.
                if (_lastBuffDebuffs.Count != _combatant.buffDebuffs.Count)
                {
                    change = true;
                }
                else
                {
                    for (int i = 0; i < _lastBuffDebuffs.Count; ++i)
                    {
                        if (_lastBuffDebuffs[i].x != _combatant.buffDebuffs[i].x ||
                            _lastBuffDebuffs[i].y != _combatant.buffDebuffs[i].y)
                        {
                            change = true;
                        }
                    }
                }

                if (change)
                {
                    RefreshInfo();
                }
            }

            yield return null;
        }
    }

    void ToggleCloseView()
    {
        SetCloseView(!_closeView);
    }

    void SetCloseView(bool val)
    {
        _closeView = val;
        if (!_closeView)
        {
            LabelCloseView.Set(Localizer.LT("code.battlemonsterinfowidget.cs.3"));
        }
        else
        {
            LabelCloseView.Set(Localizer.LT("code.battlemonsterinfowidget.cs.4"));
        }

        if (val)
        {
            // The camera follows whichever combatant is current, which is null if Show was given
            // null.
            BattleCamera.Instance.CloseViewTarget = _combatant;
        }
        else
        {
            BattleCamera.Instance.CloseViewTarget = null;
        }
    }

    static void AdjustPositionY(GameObject obj, float y)
    {
        Vector3 targetPos = obj.transform.localPosition;
        targetPos.y = y;

        // Only y changes; x and z are kept, and the move runs as a 0.1 second ease-in-out tween.
        var tweenPos = TweenPosition.Begin(obj.gameObject, 0.1f, targetPos);
        tweenPos.method = UITweener.Method.EaseInOut;
    }
}
