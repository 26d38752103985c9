/*
 * Runs a formation editing screen. Load installs a team plus either its live tactics or a clone of
 * a stored tactics set, then fills the member, combatant and tactics widgets. Drag edits flow
 * through BeginPositionEdit, EndPositionEdit and ChangePosition into the MoveTo methods, which
 * detach and reattach icons between lists and then refresh the widgets. teamTacticsInfo is the
 * shared working copy that widget loads, presets, warnings and Save all read or replace, and
 * IsDirty tracks unsaved changes. Save either shifts members through the battle parameters during
 * an in-battle edit or sends the tactics to the server, while presets rebuild the working copy and
 * keep one backup for reverting.
 */
using System;
using System.Collections.Generic;
using Core;
using static Core.Sandbox;
using LitJson;
using UnityEngine;

public class FormationGrid : MonoBehaviour
{
    /// <summary>
    /// InvalidateBoard activates index 0 when the own team is shown and index 1 when the enemy team
    /// is shown, always leaving exactly one of the two active.
    /// </summary>
    public GameObject[] Boards = new GameObject[2];
    public MemberListWidget MemberList;
    public CombatantListWidget CombatantList;
    public GameObject EnemyList;

    /// <summary>
    /// During a drag the icon is reparented under this object, so it is no longer laid out by the
    /// list it came from.
    /// </summary>
    public GameObject EditMemberHolder; // portal

    public TeamTacticsInfoWidget TacticsInfo;
    public TacticsLeaderSkillInfoWidget LeaderSkillInfoWidget;
    public UILabel LabelInfoType;
    /// <summary>
    /// Guards Init so the combatant cells are created only on the first Load, even when Load runs
    /// again.
    /// </summary>
    private bool _init;

    private Core.MonsterTeamInfo _teamInfo;

    public TacticsEditModeType EditMode;
    public TacticsMinimap Minimap;
    public float IconCycleDelay = 2f;
    public float IconCycleFadeDuration = 0.3f;
    /// <summary>
    /// Holds the monsters moved by the current drop. EndPositionEdit clears it before and after
    /// each move, so IsLastMovedMonster can only report true while the widgets refresh inside that
    /// move.
    /// </summary>
    private List<MonsterInfo> _lastMovedMonsters = new List<MonsterInfo>();
    public GameObject presetPanel;
    public GameObject presetButton;
    public UICheckbox[] presetTypeBtns;
    public UICheckbox[] presetAttackType;
    public UICheckbox[] presetDefenseType;

    /// <summary>
    /// 0 shows the own team; ToggleShownTeam sets 1 for the enemy team, and InvalidateBoard and
    /// GetPersonalTactics treat any non-zero value as the enemy view.
    /// </summary>
    private int _teamShown = 0;

    public int TeamShown
    {
        get { return _teamShown; }
        set { _teamShown = value; }
    }

    private bool presetPanelActive = false;
    private FormationPreset.PresetType presetType = FormationPreset.PresetType.None;
    private FormationPreset.SpecificPresetType attackSpecific = FormationPreset.SpecificPresetType.Physical;
    private FormationPreset.SpecificPresetType defenseSpecific = FormationPreset.SpecificPresetType.Physical;
    /// <summary>
    /// Snapshot of the working tactics taken before the first preset is applied; null means no
    /// preset has been applied since Load or the last revert.
    /// </summary>
    private TeamTacticsInfo backUpTeamTacticsInfo;
    public Core.MonsterTeamInfo EnemyTeam
    {
        get
        {
            // Outside a battle there is no enemy team to show, so the property returns null;
            // inside a battle it reads the last team proxy flagged as Enemy.
            var battleParam = SceneParam.Find<BattleSceneParam>();
            if (battleParam == null)
            {
                return null;
            }
            TeamProxy teamProxy = BattleScene.Instance.world.teamProxies.FindLast(t => t.teamFlag == BattleTeam.Enemy);
            var team = teamProxy.getTeamInfo();
            return team;
        }
    }

    public FormationInfoType InfoType { get; private set; }

    public bool IsDirty
    {
        get
        {
            // While a raid battle is in member-shift mode, the screen counts as changed even if no
            // edit was made, so callers checking IsDirty still treat the shift as pending.
            if (!_isDirty)
            {
                var tacticsParam = SceneParam.Instance<TacticsSceneParam>();
                if (tacticsParam.EditMode == TacticsEditModeType.ShiftMember)
                {
                    var battleParam = SceneParam.Find<BattleSceneParam>();
                    if (battleParam != null && battleParam.battleType == BattleType.Raid)
                    {
                        return true;
                    }
                }
            }

            return _isDirty;
        }
        set { _isDirty = value; }
    }

    private FormationPreset _formationPreset;
    private bool _isDirty;

    public Core.MonsterTeamInfo teamInfo
    {
        get { return _teamInfo; }
    }

    public TeamTacticsInfo teamTacticsInfo { get; private set; }

    public int tacticsUid { get; private set; }

    public FormationGridIcon selectedIcon { get; private set; }

    public bool lockTacticsPositionMove { get; set; }

    private void Init()
    {
        if (_init)
            return;
        _init = true;

        CombatantList.CreateCells();
    }

    /// <summary>
    /// Resets all preset state first so that a backup or preset choice from a previous Load does
    /// not carry over. Returns false only when a stored tactics uid is not found on the team.
    /// </summary>
    public bool Load(Core.MonsterTeamInfo teamInfo, int tacticsUid)
    {
        Init();

        presetPanelActive = false;
        presetType = FormationPreset.PresetType.None;
        attackSpecific = FormationPreset.SpecificPresetType.Physical;
        defenseSpecific = FormationPreset.SpecificPresetType.Physical;
        backUpTeamTacticsInfo = null;

        this.tacticsUid = tacticsUid;
        _teamInfo = teamInfo;
        IsDirty = false;
        EditMode = SceneParam.Instance<TacticsSceneParam>().EditMode;
        // Member-shift editing opens on the Tactics info view; every other mode opens on
        // BattlePower.
        ChangeInfoType(EditMode == TacticsEditModeType.ShiftMember ? FormationInfoType.Tactics : FormationInfoType.BattlePower);

        if (tacticsUid == -1)
        {
            // A uid of -1 edits the team's current tactics object by reference, so edits change it
            // in place; a stored uid is cloned below, and edits reach the team only through Save.
            teamTacticsInfo = this.teamInfo.tactics;
        }
        else
        {
            var tacticsInfo = _teamInfo.getTactics(this.tacticsUid);
            if (tacticsInfo == null)
            {
                return false;
            }

            teamTacticsInfo = (TeamTacticsInfo)tacticsInfo.Clone();
        }
        // The widgets must be loaded with the new tactics before InvalidateBoard and UpdateInfo
        // refresh them.
        Load_Internal();

        InvalidateBoard();
        UpdateInfo();

        // 전투중 편성을 수정하고 돌아오는 경우
        if (SceneParam.Instance<TacticsSceneParam>().LastEditMonster != null)
        {
            // When the screen returns with a remembered monster, its personal tactics editor is
            // reopened. The field is then cleared so this happens only once.
            var gridIcon = FindIcon(SceneParam.Instance<TacticsSceneParam>().LastEditMonster);
            if (gridIcon != null)
            {
                gridIcon.BeginEditTactics();
            }
            SceneParam.Instance<TacticsSceneParam>().LastEditMonster = null;
        }
        return true;
    }

    /// <summary>
    /// Pushes the current teamTacticsInfo into the three widgets; it is called again wherever
    /// teamTacticsInfo is replaced or rebuilt (preset, revert, deleted members).
    /// </summary>
    void Load_Internal()
    {
        MemberList.load(_teamInfo, teamTacticsInfo);
        CombatantList.load(_teamInfo, teamTacticsInfo);
        TacticsInfo.load(_teamInfo, teamTacticsInfo);
        InvalidateMinimap();
    }

    /// <summary>
    /// Searches the member list before the combatant list; the Unity bool test on the component is
    /// false for a missing or destroyed icon.
    /// </summary>
    private FormationGridIcon FindIcon(MonsterInfo monsterInfo)
    {
        var icon = MemberList.FindIcon(monsterInfo);
        if (icon)
            return icon;

        icon = CombatantList.FindIcon(monsterInfo);
        if (icon)
            return icon;

        return null;
    }

    /// <summary>
    /// In the own-team view, an open preset panel hides the member list and tactics info, and the
    /// preset button is hidden when tacticsUid is 50. The enemy view hides both preset controls and
    /// the member list and shows the enemy list.
    /// </summary>
    private void InvalidateBoard()
    {
        if (_teamShown == 0)
        {
            Boards[0].SetActive(true);
            Boards[1].SetActive(false);

            presetPanel.SetActive(presetPanelActive);

            if (tacticsUid == 50)
                presetButton.SetActive(false);
            else
                presetButton.SetActive(true);

            if (presetPanel.activeSelf)
            {
                MemberList.gameObject.SetActive(false);
                TacticsInfo.gameObject.SetActive(false);
            }
            else
            {
                MemberList.gameObject.SetActive(true);
                TacticsInfo.gameObject.SetActive(true);
            }
            EnemyList.SetActive(false);
        }
        else
        {
            Boards[0].SetActive(false);
            Boards[1].SetActive(true);

            MemberList.gameObject.SetActive(false);
            EnemyList.SetActive(true);

            presetPanel.SetActive(false);
            presetButton.SetActive(false);
        }
    }

    /// <summary>
    /// With invalidateVisibility true, it only sets visibility (shown inside a battle, hidden
    /// outside). With false, it redraws the minimap inside a battle and does nothing outside.
    /// </summary>
    public void InvalidateMinimap(bool invalidateVisibility = false)
    {
        BattleSceneParam battleParam = SceneParam.Find<BattleSceneParam>();
        if (battleParam != null)
        {
            if (invalidateVisibility)
            {
                Minimap.gameObject.SetActive(true);
            }
            if (!invalidateVisibility)
            {
                Minimap.Invalidate();
            }
        }
        else
        {
            if (invalidateVisibility)
            {
                Minimap.gameObject.SetActive(false);
            }
        }
    }

    /** 정보 타입이 바뀌었을 때 로딩된 몬스터 정보를 최신 형태로 갱신 한다. */
    public void UpdateInfo()
    {
        // Both lists redraw their icons for the current InfoType; the personal tactics panels on
        // both sides are refreshed as well.
        CombatantList.UpdateInfo(InfoType);
        MemberList.UpdateInfo(InfoType);

        TacticsInfo.Invalidate();
        LeaderSkillInfoWidget.Invalidate();

        InvalidateMinimap();

        TacticsScene.Instance.personalTacticsLeft.UpdateInfo();
        TacticsScene.Instance.personalTacticsRight.UpdateInfo();
    }

    /// <summary>
    /// Returns false if the icon is already selected; otherwise it first closes any open edit.
    /// Member-list icons open the left panel without stored tactics, and combatant icons open the
    /// right panel with their personal tactics. An icon in neither list still becomes selected but
    /// opens no panel.
    /// </summary>
    public bool BeginEditTactics(FormationGridIcon icon)
    {
        if (selectedIcon == icon)
            return false;
        EndEditTactics();

        selectedIcon = icon;
        TacticsScene.Instance.CloseChangeInfoWindow();

        if (MemberList.ContainsIcon(icon))
        {
            TacticsScene.Instance.personalTacticsLeft.BeginEdit(icon.monsterInfo, null);
        }
        else if (CombatantList.ContainsIcon(icon))
        {
            MonsterTacticsInfo info = GetPersonalTactics(icon.monsterInfo._id);
            TacticsScene.Instance.personalTacticsRight.BeginEdit(icon.monsterInfo, info);
        }
        return true;
    }

    /// <summary>
    /// Does nothing when no icon is selected; otherwise it ends both panels with true, notifies the
    /// icon, and then drops the selection.
    /// </summary>
    public void EndEditTactics()
    {
        if (selectedIcon == null)
            return;

        TacticsScene.Instance.personalTacticsLeft.EndEdit(true);
        TacticsScene.Instance.personalTacticsRight.EndEdit(true);

        selectedIcon.OnEndEditTactics();
        selectedIcon = null;
    }

    /// <summary>
    /// The world position and local scale are read before reparenting and written back afterwards,
    /// so the dragged icon stays where it was and keeps its scale value under EditMemberHolder.
    /// </summary>
    public void BeginPositionEdit(FormationGridIcon icon)
    {
        Vector3 wp = icon.transform.position;
        Vector3 ws = icon.transform.localScale;
        icon.transform.parent = EditMemberHolder.transform;
        icon.transform.position = new Vector3(wp.x, wp.y, wp.z);
        icon.transform.localScale = ws;

        // Every child widget is told its parent changed so it can adapt to the new hierarchy.
        UIWidget[] widgets = icon.GetComponentsInChildren<UIWidget>();
        foreach (var item in widgets)
            item.ParentHasChanged();

        // Starting a drag closes any open personal tactics editor.
        EndEditTactics();
    }

    /// <summary>
    /// Marks the screen dirty for every drop. If ChangePosition refuses the drop, the icon returns
    /// to its previous valid combatant cell, or to the member list when it had none.
    /// </summary>
    public void EndPositionEdit(FormationGridIcon icon)
    {
        IsDirty = true;
        ClearLastMovedMonsters();
        if (ChangePosition(icon, AspectUtility.mousePosition))
        {
            icon.cellChanged = true;
        }
        else if (icon.cell != null && icon.cell.IsValid)
        {
            MoveToCombatantList(icon, icon.cell);
        }
        else
        {
            MoveToMemberList(icon);
        }
        ClearLastMovedMonsters();
    }

    void Clear()
    {
        MemberList.Clear();
        CombatantList.Clear();
    }

    /// <summary>
    /// Returns true when a warning was shown. Too many combatants always warns, while too few warns
    /// only when the tactics uid is 99. Example: a maximum of 5 with 6 combatants takes the first
    /// branch and returns true.
    /// </summary>
    public bool ShowWarningMessage(bool popup = false)
    {
        int num_members = teamTacticsInfo.getCombatantNo();
        int num_max = teamTacticsInfo.getMaxNumMonstersInTactics();
        int num_min = teamTacticsInfo.getMinNumMonstersInTactics();

        string monorow;
        if (num_members > num_max)
        {
            monorow = Localizer.LT("code.formationgrid.cs.1");
        }
        else if (num_members < num_min && teamTacticsInfo.tacticsUid == 99 /*기본 전술에 대해서만*/)
        {
            monorow = Localizer.LT("code.formationgrid.cs.2");
        }
        else
        {
            monorow = null;
        }

        if (monorow != null)
        {
            // popup selects a modal error window, as Save uses; otherwise a caption is shown for 1
            // second.
            if (popup)
            {
                NoticeWindow.Show(monorow, NoticeWindow.NoticeType.Error);
            }
            else
            {
                NoticeCaptionManager.Instance.Show(monorow, 1.0f);
            }
            return true;
        }
        return false;
    }

    public void MoveToCombatantList(FormationGridIcon icon, Cell newCell)
    {
        // A drop on a cell held by a different icon swaps the two icons. Each is detached and then
        // attached to the other's list.
        if (newCell.Icon != null && icon.cell != newCell)
        {
            TacticsListWidgetBase list1 = newCell.Icon.ParentTacticsList;
            TacticsListWidgetBase list2 = icon.ParentTacticsList;
            FormationGridIcon icon1 = newCell.Icon;
            FormationGridIcon icon2 = icon;
            Cell cell1 = newCell;
            // If the dragged icon had no valid cell, the displaced icon is attached with a null
            // cell, for example when it goes to the member list.
            Cell cell2 = icon2.cell != null && icon2.cell.IsValid ? icon2.cell : null;
            list1.DetachIcon(icon1);
            list2.DetachIcon(icon2);
            list1.AttachIcon(icon2, cell1);
            list2.AttachIcon(icon1, cell2);
            AddLastMovedMonster(icon1.monsterInfo);
            AddLastMovedMonster(icon2.monsterInfo);
        }
        else
        {
            // This also covers a drop onto the icon's own cell, which just reattaches it there.
            icon.ParentTacticsList.DetachIcon(icon);
            this.CombatantList.AttachIcon(icon, newCell);
            AddLastMovedMonster(icon.monsterInfo);
        }

        LeaderSkillInfoWidget.Invalidate();
        MemberList.Invalidate(false);
        CombatantList.Invalidate(false);
        TacticsInfo.Invalidate();
        // After every move into the combatant grid, the count limits are rechecked and a caption
        // is shown if they are broken.
        ShowWarningMessage();
    }

    public void MoveToMemberList(FormationGridIcon icon)
    {
        // Helper icons cannot be moved to the member list. They are put back into their own list
        // at their old valid cell, or with no cell, and a notice is shown; nothing is recorded as
        // moved.
        if (icon.isHelper)
        {
            Cell cell = icon.cell != null && icon.cell.IsValid ? icon.cell : null;
            TacticsListWidgetBase list = icon.ParentTacticsList;
            list.DetachIcon(icon);
            list.AttachIcon(icon, cell);
            list.Invalidate(false);
            NoticeCaptionManager.Instance.Show(Localizer.LT("code.formationgrid.cs.4"), 1.0f);
            return;
        }

        AddLastMovedMonster(icon.monsterInfo);
        icon.ParentTacticsList.DetachIcon(icon);
        MemberList.AttachIcon(icon, null);

        LeaderSkillInfoWidget.Invalidate();
        MemberList.Invalidate(false);
        CombatantList.Invalidate(false);
        TacticsInfo.Invalidate();
    }

    /// <summary>
    /// For the own team, a helper's tactics come from the battle parameters and every other
    /// monster's come from the working tactics. For the enemy view, they come from the enemy team
    /// and are null outside a battle or when there is no entry.
    /// </summary>
    public MonsterTacticsInfo GetPersonalTactics(string monsterUid)
    {
        MonsterTacticsInfo tacticsInfo = null;

        var battleParam = SceneParam.Find<BattleSceneParam>();
        if (_teamShown == 0)
        {
            if (battleParam != null && battleParam.isHelper(monsterUid))
            {
                tacticsInfo = battleParam.getMonsterHelperInfo(monsterUid).Tactics;
            }
            else
            {
                tacticsInfo = teamTacticsInfo.find(monsterUid);
            }
        }
        else
        {
            MonsterTeamInfo teamInfo = EnemyTeam;
            if (teamInfo != null && teamInfo.tactics != null)
            {
                tacticsInfo = teamInfo.tactics.find(monsterUid);
            }
        }

        return tacticsInfo != null ? tacticsInfo : null;
    }

    // returns true if position changed?
    bool ChangePosition(FormationGridIcon icon, Vector3 position)
    {
        // position in CombatantList
        Cell newCell = CombatantList.CanMove(icon, position);
        // A null result from CanMove sends the icon to the member list, and this still counts as a
        // changed position, so the method returns true.
        if (newCell == null)
        {
            MoveToMemberList(icon);
            UISoundPack.Instance.PlaySound(UISoundType.FormationIconPut2);
            return true;
        }
        else
        {
            var battleParam = SceneParam.Find<BattleSceneParam>();
            // An icon dragged from outside the grid (no cell) cannot replace a helper that
            // occupies the target cell.
            if (icon.cell == null && newCell.Icon != null && battleParam != null && battleParam.isHelper(newCell.Icon.monsterInfo._id))
            {
                NoticeCaptionManager.Instance.Show(Localizer.LT("code.formationgrid.cs.5"), 1.0f);
                return false;
            }

            if (ShouldCheckRemainedMemberChangeNum())
            {
                bool isHelper = false;
                if (icon != null && battleParam != null)
                {
                    isHelper = battleParam.isHelper(icon.monsterInfo._id);
                }

                // A monster that is a helper, an original battle member, or already has an entry
                // in the working tactics uses up no change. Any other monster is refused once the
                // remaining change count is 0 or less.
                bool isBattleMemberMonster = BattleMemberInfo.contains(Session.Instance.teamInfo.battleMemberInfos, icon.monsterInfo._id);
                bool isChangedMember = !(teamTacticsInfo.find(icon.monsterInfo._id)==null);   //신규멤버인지 체크..

                // 도우미, 배틀멤버가 아니고 신규멤버도 아닐때 남은 가능 교대수 가 0보다 적을경우
                if (!isHelper && !isBattleMemberMonster && !isChangedMember && CalcRemainedMemberChangeNum() <= 0)
                {
                    NoticeCaptionManager.Instance.Show(Localizer.LT("code.formationgrid.cs.6"), 1.0f);
                    return false;
                }

                MoveToCombatantList(icon, newCell);
                UISoundPack.Instance.PlaySound(UISoundType.FormationIconPut1);
            }
            else
            {
                // Outside an in-battle edit, the drop is placed without any change-count check.
                MoveToCombatantList(icon, newCell);
                UISoundPack.Instance.PlaySound(UISoundType.FormationIconPut1);
            }
        }

        return true;
    }

    /// <summary>
    /// The label key is built from the enum name, for example Hp gives "FormationInfoType_Hp".
    /// </summary>
    public void ChangeInfoType(FormationInfoType type)
    {
        InfoType = type;
        LabelInfoType.text = StringResourceManager.localize("FormationInfoType_" + InfoType.ToString());
        MemberList.Invalidate(false);
        CombatantList.UpdateInfo(InfoType);
        MemberList.UpdateInfo(InfoType);
    }

    /// <summary>
    /// Ignored outside a battle, where no enemy view exists; enabled true shows the own team and
    /// false shows the enemy.
    /// </summary>
    public void ToggleShownTeam(bool enabled)
    {
        var battleParam = SceneParam.Find<BattleSceneParam>();
        if (battleParam == null)
            return;

        _teamShown = (enabled) ? 0 : 1;

        InvalidateBoard();
        TacticsInfo.Invalidate();
        LeaderSkillInfoWidget.Invalidate();
        CombatantList.Invalidate(true);
    }

    public delegate void SaveSuccessCallback();

    /// <summary>
    /// Nothing is saved while a count warning applies; the warning is shown as a popup instead.
    /// </summary>
    public void Save(SaveSuccessCallback sucessCallback)
    {
        if (ShowWarningMessage(popup: true))
            return;

        if (EditMode == TacticsEditModeType.ShiftMember)
        {
            // Member-shift mode reads the battle parameters without a null check, so this path
            // relies on being inside a battle.
            var battleParam = SceneParam.Find<BattleSceneParam>();

            if (battleParam.shiftMembers(_teamInfo._id, teamTacticsInfo) != SessionResult.Succeeded)
            {
                // If the shift fails, an error is shown and the callback still runs once the
                // notice is dismissed.
                NoticeWindow.Show(Localizer.LT("code.formationgrid.cs.7"), () =>
                {
                    sucessCallback.Invoke();
                }, NoticeWindow.NoticeType.Error);
            }
            else
            {
                // On success, the session team receives its own clone, so later edits on this
                // screen do not change it.
                Session.Instance.teamInfo.tactics = (TeamTacticsInfo)teamTacticsInfo.Clone();
                sucessCallback.Invoke();
            }
        }
        else
        {
            GameClient.Instance.ChangeTeamTactics(
            teamTacticsInfo,
            (responseType, response) =>
            {
                // A non-OK response returns false without running the callback, and IsDirty stays
                // set.
                if (responseType != ResponseType.OK)
                    return false;

                _teamInfo.setTactics(teamTacticsInfo);
                IsDirty = false;

                sucessCallback.Invoke();

                return true;
            });
        }
    }

    /// <summary>
    /// search 0 looks in both lists, 1 only in the member list and 2 only in the combatant list.
    /// The page loop runs from 0 to totalPage inclusive and really turns pages, so the member list
    /// stays on the page where the match was found, or on the last page.
    /// </summary>
    public FormationGridIcon FindIconByRole(MonsterRoleType role, int search)
    {
        FormationGridIcon icon = null;
        if (search == 0 || search == 1)
        {
            // search member ( for all pages)
            for (int i = 0; i <= MemberList.totalPage; ++i)
            {
                MemberList.MovePage(i);
                icon = MemberList.findIconByRole(role);
                if (icon != null)
                    return icon;
            }
        }
        if (search == 0 || search == 2)
        {
            // search combatants
            icon = CombatantList.FindIconByRole(role);
            if (icon != null)
                return icon;
        }
        return null;
    }

    /// <summary>
    /// Uses the same search codes and page-turning side effect as FindIconByRole, matching on
    /// battle type instead of role.
    /// </summary>
    public FormationGridIcon FindIconByBattleType(MonsterBattleType battleType, int search)
    {
        FormationGridIcon icon = null;
        if (search == 0 || search == 1)
        {
            // search member ( for all pages)
            for (int i = 0; i <= MemberList.totalPage; ++i)
            {
                MemberList.MovePage(i);
                icon = MemberList.findIconByBattleType(battleType);
                if (icon != null)
                    return icon;
            }
        }
        if (search == 0 || search == 2)
        {
            // search combatants
            icon = CombatantList.FindIconByBattleType(battleType);
            if (icon != null)
                return icon;
        }
        return null;
    }

    //배틀 중 편집 칸수 체크 시작
    /// <summary>
    /// 몬스터교체체크가 필요한씬인지 확인 (전투 -> 포메이션편집)
    /// </summary>
    /// <returns></returns>
    public bool ShouldCheckRemainedMemberChangeNum()
    {
        var battleParam = SceneParam.Find<BattleSceneParam>();
        var tacticsParam = SceneParam.Find<TacticsSceneParam>();

        // 전투중 수정
        if (tacticsParam != null && tacticsParam.EditMode == TacticsEditModeType.ShiftMember && battleParam != null && battleParam.isStarted)
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// 원래 배틀멤버의 몬스터인지 확인
    /// </summary>
    /// <param name="info">확인할 몬스터</param>
    /// <returns></returns>
    public bool IsOriginalMember(MonsterInfo info)
    {
	    // Outside an in-battle edit every monster counts as non-original. Reaching the helper
	    // check means the battle parameters exist, because the first check passed.
	    if (ShouldCheckRemainedMemberChangeNum() == false)
            return false;

        var members = Session.Instance.teamInfo.battleMemberInfos;
        foreach (var battleMember in members)
        {
            if ((battleMember.monsterUid == info._id) && battleMember.originalMember)
            {
                return true;
            }
        }
        var battleParam = SceneParam.Find<BattleSceneParam>();
        if (battleParam.isHelper(info._id))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 처음생긴 멤버인지 확인
    /// </summary>
    /// <param name="info">몬스터 체크할 몬스터</param>
    /// <returns></returns>
    public bool IsNewMember(MonsterInfo info)
    {
// 전투 중 체크
        if (ShouldCheckRemainedMemberChangeNum() == false)
            return false;

        var members = Session.Instance.teamInfo.battleMemberInfos;
        foreach (var battleMember in members)
        {
            if (battleMember.monsterUid == info._id && (battleMember.originalMember == false))
            {
                return true;
            }           
        }

        var newMembers = TacticsScene.Instance.formationGrid.teamTacticsInfo.personal;
        foreach (var newMember in newMembers)
        {
            if (newMember.monsterUid == info._id)
            {
                return true;
                
            }
        }
        return false;
    }

    //배틀 중 편집 칸수 체크 끝


    //전투 중 편집 1칸 체크 시작
    public int CalcRemainedMemberChangeNum()
    {
        // The remaining change count is computed by the session team from the scene grid's working
        // tactics, so it reflects edits that have not been saved.
        return Session.Instance.teamInfo.calcRemainedMemberChangeNum(TacticsScene.Instance.formationGrid.teamTacticsInfo);
    }
    //전투 중 편집 1칸 체크 끝

    //몬스터를 지난 스텝에서 이동시켰는지 여부를 관리
    private void ClearLastMovedMonsters()
    {
        _lastMovedMonsters.Clear();
    }

    private void AddLastMovedMonster(MonsterInfo monster)
    {
        _lastMovedMonsters.Add(monster);
    }

    public bool IsLastMovedMonster(MonsterInfo monster)
    {
        return _lastMovedMonsters.Contains(monster);
    }
    //몬스터를 지난 스텝에서 이동시켰는지 여부를 관리 끝



    class MonsterInfoCache
    {
        public MonsterInfo monsterInfo;
        public int battlePower;
        public int maxHp;
        public int level;
    }

    delegate int CompareDelegate(MonsterInfoCache a, MonsterInfoCache b);

    /// <summary>
    /// Cache entries are keyed by monster id and only ever added, so a monster is sorted by the
    /// stats read the first time it was seen. Each mode sorts in descending order by its first key
    /// and breaks ties with the later keys.
    /// </summary>
    public void SortMonsterListByCurrentInfoType(List<MonsterInfo> list)
    {
        List<MonsterInfoCache> cacheList = new List<MonsterInfoCache>();
        foreach (var monsterInfo in list)
        {
            MonsterInfoCache cache;
            if (_monsterInfoCache.TryGetValue(monsterInfo._id, out cache) == false)
            {
                cache = new MonsterInfoCache();
                cache.battlePower = monsterInfo.getBattlePower();
                cache.maxHp = monsterInfo.getMaxHp();
                cache.monsterInfo = monsterInfo;
                cache.level = monsterInfo.level;
                _monsterInfoCache.Add(monsterInfo._id, cache);
            }
            cacheList.Add(cache);
        }
        // Example in Hp mode: a has maxHp 500 and b has 800, so MaxHpCompare returns 800 - 500 =
        // 300 > 0 and b is placed before a.
        cacheList.Sort((MonsterInfoCache a, MonsterInfoCache b) =>
            {
                switch (InfoType)
                {
                case FormationInfoType.BattlePower:
                case FormationInfoType.Tactics:
                    //전투력(→역할→성별)
                    return Compare(a, b, BattlePowerCompare, RoleTypeCompare, RaceTypeCompare);
                case FormationInfoType.Hp:
                    //HP(→전투력→역할→성별)
                    return Compare(a, b, MaxHpCompare, BattlePowerCompare, RoleTypeCompare, RaceTypeCompare);
                case FormationInfoType.Level:
                    //LV(→전투력→역할→성별)
                    return Compare(a, b, LevelCompare, BattlePowerCompare, RoleTypeCompare, RaceTypeCompare);
                default:
                    return Compare(a, b, BattlePowerCompare, RoleTypeCompare, RaceTypeCompare);
                }
            });

        list.Clear();
        foreach (var item in cacheList)
        {
            list.Add(item.monsterInfo);
        }
    }

    /// <summary>
    /// Subtracting a from b gives descending order, so the highest battle power comes first.
    /// </summary>
    int BattlePowerCompare(MonsterInfoCache a, MonsterInfoCache b)
    {
        return b.battlePower - a.battlePower;
    }

    int MaxHpCompare(MonsterInfoCache a, MonsterInfoCache b)
    {
        return b.maxHp - a.maxHp;
    }

    int LevelCompare(MonsterInfoCache a, MonsterInfoCache b)
    {
        return b.level - a.level;
    }

    int RaceTypeCompare(MonsterInfoCache a, MonsterInfoCache b)
    {
        return b.monsterInfo.raceType - a.monsterInfo.raceType;
    }

    int RoleTypeCompare(MonsterInfoCache a, MonsterInfoCache b)
    {
        return b.monsterInfo.roleType - a.monsterInfo.roleType;
    }

    /// <summary>
    /// Returns the first non-zero result in the order the comparers are given, or 0 if every
    /// comparer ties.
    /// </summary>
    int Compare(MonsterInfoCache a, MonsterInfoCache b, params CompareDelegate[] comparers)
    {
        for (int i = 0; i < comparers.Length; i++)
        {
            var cmp = comparers[i](a, b);
            if (cmp != 0)
                return cmp;
        }
        return 0;
    }


    /// <summary>
    /// Shared by every SortMonsterListByCurrentInfoType call for the life of this component.
    /// </summary>
    private Dictionary<string, MonsterInfoCache> _monsterInfoCache = new Dictionary<string, MonsterInfoCache>();


    /// <summary>
    /// 프리셋 관련 함수
    /// </summary>
    public void ShowPresetPanel()
    {
        presetPanelActive = true;
        presetPanel.SetActive(true);
        presetButton.SetActive(false);
        MemberList.gameObject.SetActive(false);
    }

    public void HidePresetPanel()
    {
        presetPanelActive = false;
        presetPanel.SetActive(false);
        presetButton.SetActive(true);
        MemberList.gameObject.SetActive(true);
    }
    void PresetOffensive()
    {
        MakePresetTactics(FormationPreset.PresetType.Offensive, attackSpecific, defenseSpecific);
    }

    void PresetDefensive()
    {
        MakePresetTactics(FormationPreset.PresetType.Defensive, attackSpecific, defenseSpecific);
    }

    void PresetNeutral()
    {
        MakePresetTactics(FormationPreset.PresetType.Neutral, attackSpecific, defenseSpecific);
    }
    /// <summary>
    /// Only stores the choice unless a preset type is already active, in which case the preset is
    /// rebuilt at once with the new attack type.
    /// </summary>
    void SetAttackSpecificMagic()
    {
        attackSpecific = FormationPreset.SpecificPresetType.Magical;
        if (presetType != FormationPreset.PresetType.None)
            MakePresetTactics(presetType, attackSpecific, defenseSpecific);
    }
    void SetAttackSpecificPhysical()
    {
        attackSpecific = FormationPreset.SpecificPresetType.Physical;
        if (presetType != FormationPreset.PresetType.None)
            MakePresetTactics(presetType, attackSpecific, defenseSpecific);
    }
    /// <summary>
    /// Behaves the same way for the defense type: the preset is rebuilt only when a preset type is
    /// already active.
    /// </summary>
    void SetDefenseSpecificMagic()
    {
        defenseSpecific = FormationPreset.SpecificPresetType.Magical;
        if (presetType != FormationPreset.PresetType.None)
            MakePresetTactics(presetType, attackSpecific, defenseSpecific);
    }
    void SetDefenseSpecificPhysical()
    {
        defenseSpecific = FormationPreset.SpecificPresetType.Physical;
        if (presetType != FormationPreset.PresetType.None)
            MakePresetTactics(presetType, attackSpecific, defenseSpecific);
    }

    /// <summary>
    /// Puts the backup object itself back as the working tactics and clears the backup, so the next
    /// preset takes a fresh snapshot. The result is marked dirty.
    /// </summary>
    public void RevertToBackUpTactics()
    {
        if (backUpTeamTacticsInfo == null)
            return;

        presetType = FormationPreset.PresetType.None;
        InvalidatePresetButtons();
        teamTacticsInfo = backUpTeamTacticsInfo;
        backUpTeamTacticsInfo = null;
        Load_Internal();
        IsDirty = true;
    }

    public void MakePresetTactics(FormationPreset.PresetType presetType, FormationPreset.SpecificPresetType attackType, FormationPreset.SpecificPresetType defenseType)
    {
        // The backup is taken only once, so applying several presets in a row still reverts to the
        // tactics that existed before the first preset.
        if (backUpTeamTacticsInfo == null)
            backUpTeamTacticsInfo = (TeamTacticsInfo)teamTacticsInfo.Clone();

        this.presetType = presetType;
        InvalidatePresetButtons();

        _formationPreset = new FormationPreset(teamInfo);

        // The working tactics are emptied, and each monster returned by the preset is placed at
        // its posx and posy.
        teamTacticsInfo.clear();

        var results = _formationPreset.makeTeamPreset(presetType, attackType, defenseType);

        foreach (var r in results)
        {
            teamTacticsInfo.change(r.monster._id, r.posx, r.posy);
        }
        LeaderSkillInfoWidget.Invalidate();
        Load_Internal();
        IsDirty = true;
    }

    /// <summary>
    /// For each group, only the checkbox whose index equals the enum's integer value is checked;
    /// for example, a value of 1 checks index 1 and unchecks all the others.
    /// </summary>
    void InvalidatePresetButtons()
    {
        Action<UICheckbox[], int> ResetButtons = (checkboxes, value) =>
        {
            for (int i = 0; i < checkboxes.Length; ++i)
                checkboxes[i].isChecked = (i == value);
        };
        ResetButtons(presetTypeBtns, (int)presetType);
        ResetButtons(presetAttackType, (int)attackSpecific);
        ResetButtons(presetDefenseType, (int)defenseSpecific);
    }

    /// <summary>
    /// Removes personal tactics entries whose monster uid is no longer in the team's monster list,
    /// then reloads the widgets with the reduced tactics.
    /// </summary>
    internal void RemoveIfDeleted()
    {
        Func<string, bool> findInTeam = uid =>
        {
            return _teamInfo.monsters.Exists(member => member._id == uid);
        };

        teamTacticsInfo.personal.RemoveAll(m => findInTeam(m.monsterUid) == false);

        Load_Internal();
    }
    //편성 프리셋 관련 함수 끝
}
