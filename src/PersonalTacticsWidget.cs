/*
 * Edits one monster's personal tactics in a panel over the formation grid. BeginEdit shows the
 * panel and keeps the monster and its MonsterTacticsInfo. It also seeds both sliders, their labels
 * and the button states. The slider handlers then write steps straight into that shared tactics
 * object, mark the formation grid dirty and refresh its icons and minimap. Update closes the panel
 * when a click lands on this object's own collider, unless a slider is being dragged or auto-close
 * is locked while the edited monster's grid icon is held. EndEdit hides the panel and clears both
 * references, so the slider handlers and SetLeader rely on an earlier BeginEdit that had tactics.
 */
using UnityEngine;
using Core;

public class PersonalTacticsWidget : MonoBehaviour {
    public GameObject tacticsLocked;

    public UISlider SliderAttackPriority;
    public UISlider SliderAggressionStep;
    public UILabel LabelAttackPriority;
    public UILabel LabelAggressionStep;

    public UIState StateInfoButton;
    public UIState StateLeaderButton;
    public UIState StateSliders;

    public SkillItemWidget LeaderSkill;

    private MonsterInfo _monsterInfo;
    private MonsterTacticsInfo _tacticsInfo;
    /// <summary>
    /// Set while the formation grid icon of the edited monster is held down; Update skips its
    /// click-to-close check while it is set.
    /// </summary>
    private bool _lockAutoClose;

    public MonsterInfo monsterInfo { get { return _monsterInfo; } }

    void Update()
    {
        if (_lockAutoClose)
            return;

        // A slider holding exclusive touch means the click is a drag on that slider, so the panel
        // must stay open.
        if (UITouch.IsExclusive(SliderAttackPriority.gameObject) || UITouch.IsExclusive(SliderAggressionStep.gameObject))
            return;

        if (!Input.GetMouseButtonDown(0))
            return;

        // Physics.Raycast reports the nearest hit, so a click closes the panel only when nothing
        // with a collider sits in front of this object's own collider.
        var ray = UICamera.mainCamera.ScreenPointToRay(AspectUtility.mousePosition);
        RaycastHit ret;
        if (Physics.Raycast(ray, out ret) &&
            ret.collider == collider)
        {
            EndEdit();
        }
    }

    /// <summary>
    /// monsterInfo must not be null, because InvalidateLeaderSkillInfo and the helper checks read
    /// it. tactics may be null, which shows disabled sliders at step 0.
    /// </summary>
    public void BeginEdit(MonsterInfo monsterInfo, MonsterTacticsInfo tactics)
    {
        gameObject.SetActive(true);
        _monsterInfo = monsterInfo;
        _tacticsInfo = tactics;
        SliderAggressionStep.invokeEventWhenInput = true;
        SliderAttackPriority.invokeEventWhenInput = true;

        if (_tacticsInfo != null)
        {
            SliderAggressionStep.enabled = true;
            SliderAggressionStep.sliderValue = _tacticsInfo.getAggressionStepRatio();
            SliderAttackPriority.enabled = true;
            SliderAttackPriority.sliderValue = _tacticsInfo.getAttackPriorityStep();
            LabelAggressionStep.text = StringResourceManager.localize("MonsterTacticsAggressionStep_" + _tacticsInfo.aggressionStep);
            LabelAttackPriority.text = StringResourceManager.localize("MonsterTacticsAtkPriorityStep_" + _tacticsInfo.attackPriorityStep);
            // With tactics present, the sliders reach the Enabled state only once PersonalTactics
            // is unlocked; before that they show the values but stay Disabled.
            if (!UnlockHelper.IsLocked(UnlockType.PersonalTactics))
            {
                StateSliders.ChangeState(UIStateType.Enabled);
            }
            else
            {
                StateSliders.ChangeState(UIStateType.Disabled);
            }
        }
        else
        {
            SliderAggressionStep.enabled = false;
            SliderAggressionStep.sliderValue = 0;
            SliderAttackPriority.enabled = false;
            SliderAttackPriority.sliderValue = 0;
            LabelAggressionStep.text = StringResourceManager.localize("MonsterTacticsAggressionStep_0");
            LabelAttackPriority.text = StringResourceManager.localize("MonsterTacticsAtkPriorityStep_0");
            LeaderSkill.SetEmpty();
            StateSliders.ChangeState(UIStateType.Disabled);
        }

        InvalidateLeaderSkillInfo();

        if (GetComponent<MonsterInfoWidget>())
            GetComponent<MonsterInfoWidget>().Set(monsterInfo, false);

        var battleParam = SceneParam.Find<BattleSceneParam>();
        // Helper monsters cannot open the monster info scene, which matches the early return in
        // GoToMonsterInfoWithMonsterInfo.
        if (battleParam != null && battleParam.isHelper(monsterInfo._id))
        {
            StateInfoButton.ChangeState(UIStateType.Disabled);
        }
        else
        {
            StateInfoButton.ChangeState(UIStateType.Enabled);
        }

        // The leader button is disabled in three cases: no tactics, a helper monster, or a monster
        // already dead in battle.
        if (_tacticsInfo == null || (battleParam != null && battleParam.isHelper(_monsterInfo._id)) || BattleSceneParam.isDead(_monsterInfo._id))
        {
            StateLeaderButton.ChangeState(UIStateType.Disabled);
        }
        else
        {
            StateLeaderButton.ChangeState(UIStateType.Enabled);
        }

        GameEventManager.Instance.OnOpenPersonalTactics();
    }

    public void EndEdit(bool dontCallFormationGrid = false /* HACK */)
    {
        // Returns at once when the panel is already hidden, so a second call neither notifies the
        // formation grid again nor touches the scene parameter.
        if (!gameObject.activeSelf)
            return;
        gameObject.SetActive(false);
        if (!dontCallFormationGrid)
        {
            TacticsScene.Instance.formationGrid.EndEditTactics();
        }
        _monsterInfo = null;
        _tacticsInfo = null;
        // GoToMonsterInfoWithMonsterInfo sets this value; closing the editor resets it to null.
        SceneParam.Instance<TacticsSceneParam>().LastEditMonster = null;
    }

    /// <summary>
    /// Refreshes the monster info and leader skill display for the monster already being edited; a
    /// hidden panel is left as it is.
    /// </summary>
    public void UpdateInfo()
    {
        if (!gameObject.activeSelf)
            return;

        if (GetComponent<MonsterInfoWidget>())
            GetComponent<MonsterInfoWidget>().Set(_monsterInfo, false);
        InvalidateLeaderSkillInfo();
    }

    private void InvalidateLeaderSkillInfo()
    {
        // Looked up on the monster itself whatever its isLeader flag; a null result empties the
        // skill widget.
        SkillSlotInfo leaderSkillInfo = _monsterInfo.findLeaderSkill();
        if (leaderSkillInfo != null)
        {
            LeaderSkill.Set(leaderSkillInfo.skillType, leaderSkillInfo.level, false, false);
        }
        else
        {
            LeaderSkill.SetEmpty();
        }
    }

    void OnSliderChange_AggressionStep()
    {
        // The step before the change is kept so that a sound plays only when the ratio moves into
        // a different step. A higher step plays the up sound, a lower step the down sound, and an
        // unchanged step plays nothing.
        var prevStep = _tacticsInfo.aggressionStep;

        TacticsScene.Instance.formationGrid.IsDirty = true;
        _tacticsInfo.setAggressionStepByRatio(SliderAggressionStep.sliderValue);
        if (prevStep < _tacticsInfo.aggressionStep)
            UISoundPack.Instance.PlaySound(UISoundType.TacticsBarUp);
        else if (prevStep > _tacticsInfo.aggressionStep)
            UISoundPack.Instance.PlaySound(UISoundType.TacticsBarDown);
        LabelAggressionStep.text = StringResourceManager.localize("MonsterTacticsAggressionStep_" + _tacticsInfo.aggressionStep);

        // The selected grid icon and the grid switch to the tactics view so the new step shows
        // there, and the minimap is redrawn from the changed tactics.
        TacticsScene.Instance.formationGrid.selectedIcon.UpdateInfo(FormationInfoType.Tactics);
        TacticsScene.Instance.formationGrid.ChangeInfoType(FormationInfoType.Tactics);

        TacticsScene.Instance.formationGrid.InvalidateMinimap();

        GameEventManager.Instance.OnChangeTacticsAggressive(_monsterInfo, _tacticsInfo.aggressionStep);
    }

    void OnSliderChange_AttackPriority()
    {
        // Follows the same flow as the aggression handler; this step also picks the minimap line
        // color in TacticsMinimap.
        var prevStep = _tacticsInfo.attackPriorityStep;

        TacticsScene.Instance.formationGrid.IsDirty = true;
        _tacticsInfo.setAttackPriorityStepByRatio(SliderAttackPriority.sliderValue);
        if (prevStep < _tacticsInfo.attackPriorityStep)
            UISoundPack.Instance.PlaySound(UISoundType.TacticsBarUp);
        else if (prevStep > _tacticsInfo.attackPriorityStep)
            UISoundPack.Instance.PlaySound(UISoundType.TacticsBarDown);
        LabelAttackPriority.text = StringResourceManager.localize("MonsterTacticsAtkPriorityStep_" + _tacticsInfo.attackPriorityStep);

        TacticsScene.Instance.formationGrid.selectedIcon.UpdateInfo(FormationInfoType.Tactics);
        TacticsScene.Instance.formationGrid.ChangeInfoType(FormationInfoType.Tactics);

        TacticsScene.Instance.formationGrid.InvalidateMinimap();

        GameEventManager.Instance.OnChangeTacticsAttackPriority(_monsterInfo, _tacticsInfo.attackPriorityStep);
    }

    private void GoToMonsterInfo()
    {
        GoToMonsterInfoWithMonsterInfo(_monsterInfo);
    }

    /// <summary>
    /// Static, so it takes the monster as an argument; both TacticsSceneParam fields are set before
    /// SceneLoader.Load starts the scene change.
    /// </summary>
    public static void GoToMonsterInfoWithMonsterInfo(MonsterInfo monsterInfo)
    {
        BattleSceneParam prevParam = SceneParam.Find<BattleSceneParam>();
        if (prevParam != null && prevParam.isHelper(monsterInfo._id))
            return; // 도우미 몬스터의 정보는 볼 수 없도록.

        SceneParam.Instance<TacticsSceneParam>().LastEditMonster = monsterInfo;
        SceneParam.Instance<TacticsSceneParam>().IsSeeingMonsterInfo = true;

        var newParam = SceneParam.Instance<MonsterInfoSceneParams>();
        newParam.MonsterUid = monsterInfo._id;

        SceneLoader.Instance.Load(SceneType.MonsterInfo);
    }

    /// <summary>
    /// Clears isLeader on every personal entry of the grid's team tactics before setting it on the
    /// edited entry, so this one ends up as leader among them. The grid and its leader skill widget
    /// are then refreshed.
    /// </summary>
    private void SetLeader()
    {
        TacticsScene.Instance.formationGrid.IsDirty = true;
        foreach (MonsterTacticsInfo info in TacticsScene.Instance.formationGrid.teamTacticsInfo.personal)
        {
            info.isLeader = false;
        }
        _tacticsInfo.isLeader = true;
        TacticsScene.Instance.formationGrid.UpdateInfo();
        TacticsScene.Instance.formationGrid.LeaderSkillInfoWidget.Invalidate();
        UISoundPack.Instance.PlaySound(UISoundType.SetTacticsLeader);
    }

    public void Close()
    {
        EndEdit();
    }

    // MonsterInfo 관련 아이콘이 눌려 있는 동안 닫히지 않도록...

    private void LockAutoClose()
    {
        _lockAutoClose = true;
    }

    private void UnlockAutoClose()
    {
        _lockAutoClose = false;
    }

    public void OnFormationGridIconPressed(FormationGridIcon icon, bool pressed)
    {
        // Compares by reference, so presses on other monsters' icons leave the lock unchanged.
        if (icon.monsterInfo == _monsterInfo)
        {
            if (pressed)
            {
                LockAutoClose();
            }
            else
            {
                UnlockAutoClose();
            }
        }
    }
}
