/*
 * Drives the formation (tactics) editing screen. TacticsScene reads the edit mode from
 * TacticsSceneParam when it loads, chooses which slot widgets to show, and fills the FormationGrid
 * with the right team. It also decides when unsaved edits must be saved, confirmed or discarded
 * before switching slots or leaving. TeamTacticsInfoWidget shows battle power, combatant count and
 * remaining member changes for the own or enemy team. CombatantListWidget builds grid cells from
 * named anchor objects and places monster icons, including battle helpers, on them. Attaching an
 * icon writes its position back into the team tactics or the helper data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

using Core;

public class TacticsScene : UnifiedSceneBase
{
    /// <summary>
    /// Cached scene instance; the Instance getter fills it lazily.
    /// </summary>
    private static TacticsScene _instance;
    public override SceneType SceneType { get { return SceneType.Tactics; } }
    public static TacticsScene Instance
    {
        get
        {
            // Once found, the cached reference is reused, so the scene lookup runs only until a
            // TacticsScene has been found; if none exists, null is returned and the search repeats
            // on the next call.
            if (_instance != null) return _instance;
            _instance = FindObjectOfType(typeof(TacticsScene)) as TacticsScene;
            return _instance;
        }
    }

    /// <summary>
    /// Uid of the tactics slot being edited; -1 until a slot is chosen, and it stays -1 in
    /// ShiftMember and Readonly modes.
    /// </summary>
    private int _currentTacticsUid = -1;
    public int CurrentTacticsUid { get { return _currentTacticsUid; } }
    public GameObject changeInfoWindow;
    public PersonalTacticsWidget personalTacticsLeft;
    public PersonalTacticsWidget personalTacticsRight;
    public FormationGrid formationGrid;
    public AdventureTacticsSlotWidget adventureTacticsSlotWidget;
    public ColosseumTacticsSlotWidget colosseumTacticsSlotWidget;
    public SurvivalTacticsSlotWidget survivalTacticsSlotWidget;
    public GameObject shownTeamToggleButton;
    public GameObject buttonConfirm;

    public UILabel LabelEditMode;
    public ManualWidget Manual;
    public ManualImageWidget ManualImage;

    //-//////////////////////////////////////////////////////////////
    protected override void OnPreLoad()
    {

        // Starts every load with team 0 (the own team) shown, and with the toggle checkbox
        // matching that state.
        formationGrid.TeamShown = 0;
        shownTeamToggleButton.GetComponent<UICheckbox>().isChecked = true;
        shownTeamToggleButton.GetComponent<UICheckbox>().startsChecked = true;

        // The manual may pop up only while no personal tactics panel, change info window or leader
        // skill description is open.
        Manual.CanPopup = () =>
        {
            if (personalTacticsLeft.gameObject.activeSelf ||
                personalTacticsRight.gameObject.activeSelf ||
                changeInfoWindow.activeSelf ||
                formationGrid.LeaderSkillInfoWidget.SelectDesc.gameObject.activeSelf)
                return false;
            return true;
        };

        // ShiftMember mode uses a different manual image from every other mode.
        var param = SceneParam.Instance<TacticsSceneParam>();
        if (param.EditMode == TacticsEditModeType.ShiftMember)
            ManualImage.ImageType = ManualImageType.Honyaku;
        else
            ManualImage.ImageType = ManualImageType.Main;
            
        //-- モンスター詳細から戻ってきた場合
        if (param.IsSeeingMonsterInfo)
        {
            // Coming back from the monster details screen keeps the grid as it was, but closes any
            // personal panel whose monster is no longer in the team, then drops deleted monsters
            // and refreshes.
            var teamInfo = formationGrid.teamInfo;
            if (personalTacticsLeft.monsterInfo != null && !teamInfo.monsters.Exists(m => personalTacticsLeft.monsterInfo._id == m._id))
                personalTacticsLeft.Close();
            if (personalTacticsRight.monsterInfo != null && !teamInfo.monsters.Exists(m => personalTacticsRight.monsterInfo._id == m._id))
                personalTacticsRight.Close();

            formationGrid.RemoveIfDeleted();
            formationGrid.UpdateInfo();
        }
        else
        {
            // A fresh entry starts with both personal tactics panels hidden.
            personalTacticsLeft.gameObject.SetActive(false);
            personalTacticsRight.gameObject.SetActive(false);

            if (param.EditMode == TacticsEditModeType.ShiftMember)
            {
                BuildSlotList();
                var battleSceneParam = SceneParam.Find<BattleSceneParam>();

                // Builds a new MonsterTeamInfo from the JSON of battle team 0 and recalculates it,
                // so edits work on that new object.
                var tactics = battleSceneParam.worldProxy.getTeam(0).getTeamInfo();
                var teamInfo = Serialize.deserializeFromJson<MonsterTeamInfo>(Serialize.serializeToJson(tactics));

                teamInfo.applyAndCalcAll(true, true, true);
                
                // Helper monsters are taken out of the edited team; CombatantListWidget.LoadHelper
                // places them on the grid separately.
                var helpers = battleSceneParam.getMonsterHelper(0);
                if (helpers != null)
                    helpers.ForEach(helperMonster => teamInfo.removeMonster(helperMonster._id));

                // Uid -1 is passed because this team is not one of the saved slots.
                formationGrid.Load(teamInfo, -1);

                //-- 編集モード時
                LabelEditMode.transform.parent.gameObject.SetActive(true);
                LabelEditMode.text = Localizer.LT("code.tacticsscene.cs.1");

                var battleScene = SceneParam.Find<BattleSceneParam>();
                if (battleScene != null)
                {
                    // Backs up helper tactics so that a later discard can restore them through
                    // restoreHelperTactics.
                    battleScene.backupHelperTactics();
                }
            }
            else if (param.EditMode == TacticsEditModeType.Readonly)
            {
                // Readonly mode shows the team scheme from the scene parameters and hides the
                // manual and the colosseum and survival slot widgets.
                Manual.gameObject.SetActive(false);
                colosseumTacticsSlotWidget.gameObject.SetActive(false);
                survivalTacticsSlotWidget.gameObject.SetActive(false);
                //-- 読み取りオンリーの場合は固有パーティを表示するのみ
                formationGrid.Load(param.teamScheme, -1);
                
                //-- 編集モード表示
                LabelEditMode.transform.parent.gameObject.SetActive(true);
                LabelEditMode.text = Localizer.LT("code.tacticsscene.cs.2");
            }
            else
            {
                // Maps the mode to a fixed slot uid: Colosseum 99, Survival 50, Raid 60; Main uses
                // the session's main tactics. Any other mode leaves the uid as it was.
                switch (param.EditMode)
                {
                    case TacticsEditModeType.Colosseum:
                        _currentTacticsUid = 99;
                        break;
                    case TacticsEditModeType.Survival:
                        _currentTacticsUid = 50;
                        break;
                    case TacticsEditModeType.Raid:
                        _currentTacticsUid = 60;
                        break;
                    case TacticsEditModeType.Main:
                        _currentTacticsUid = Session.Instance.teamInfo.mainTacticsUid;
                        break;
                }
                // The slot list must be built before LoadTactics, because LoadTactics only loads
                // the grid and sets the label and confirm button.
                BuildSlotList();
                LoadTactics(_currentTacticsUid);

                // Colosseum marks the grid dirty after the load, so leaving goes through the save
                // or confirm path even without any edit.
                if (param.EditMode == TacticsEditModeType.Colosseum)
                {
                    //-- バグ取り対応コロシアム用：必ず出撃させる
                    formationGrid.IsDirty = true;
                }

                var battleScene = SceneParam.Find<BattleSceneParam>();
                if (battleScene != null)
                {
                    battleScene.backupHelperTactics();
                }
            }
        }
        // Cleared here so that the next entry is treated as fresh unless the flag is set again
        // before it.
        param.IsSeeingMonsterInfo = false;

        formationGrid.Minimap.gameObject.SetActive(false);
        changeInfoWindow.SetActive(false);
    }

    protected override void OnPostLoad()
    {
        var param = SceneParam.Instance<TacticsSceneParam>();
        // In ShiftMember mode, game event 20 starts when it exists and is not completed yet; in
        // every other case the event manager checks its pending events.
        var event20Schema = Session.Instance.teamInfo.findGameEvent(20);
        if (param.EditMode == TacticsEditModeType.ShiftMember &&
            event20Schema != null && event20Schema.completed == false)
            GameEventManager.Instance.StartEvent(20);
        else
            GameEventManager.Instance.CheckAndRun();

        formationGrid.InvalidateMinimap(true);
    }

    protected override void OnClose()
    {
    }

    /// <summary>
    /// Checks the first object's checkbox and unchecks the other two, setting both the current and
    /// the starting state so they stay consistent.
    /// </summary>
    private void CheckSlotWidget (GameObject chkOn, GameObject chkOff1, GameObject chkOff2) {

        chkOn.GetComponent<UICheckbox>().isChecked = true;
        chkOn.GetComponent<UICheckbox>().startsChecked = true;

        chkOff1.GetComponent<UICheckbox>().isChecked = false;
        chkOff1.GetComponent<UICheckbox>().startsChecked = false;

        chkOff2.GetComponent<UICheckbox>().isChecked = false;
        chkOff2.GetComponent<UICheckbox>().startsChecked = false;  
    }
    
    /// <summary>
    /// Shows only the slot widgets that fit the edit mode, and checks the one that belongs to that
    /// mode.
    /// </summary>
    private void BuildSlotList()
    {
       var battleparam = SceneParam.Find<BattleSceneParam>();
       var param = SceneParam.Instance<TacticsSceneParam>();
            switch (param.EditMode) {
                case TacticsEditModeType.Colosseum:
                    adventureTacticsSlotWidget.gameObject.SetActive(false);
                    colosseumTacticsSlotWidget.gameObject.SetActive(true);
                    survivalTacticsSlotWidget.gameObject.SetActive(false);
                    
                    //-- チェック処理を共通化
                    CheckSlotWidget(colosseumTacticsSlotWidget.gameObject, adventureTacticsSlotWidget.gameObject, survivalTacticsSlotWidget.gameObject);
                    
                    break;
                case TacticsEditModeType.Survival:
                    adventureTacticsSlotWidget.gameObject.SetActive(false);
                    colosseumTacticsSlotWidget.gameObject.SetActive(false);
                    survivalTacticsSlotWidget.gameObject.SetActive(true);
                    
                    CheckSlotWidget(survivalTacticsSlotWidget.gameObject, adventureTacticsSlotWidget.gameObject, colosseumTacticsSlotWidget.gameObject);

                    break;
                case TacticsEditModeType.Raid:
                    adventureTacticsSlotWidget.gameObject.SetActive(false);
                    colosseumTacticsSlotWidget.gameObject.SetActive(false);
                    survivalTacticsSlotWidget.gameObject.SetActive(false);
                    break;
                // In Main mode during a battle, only the adventure slots are shown; outside a
                // battle, colosseum and survival slots are shown too.
                case TacticsEditModeType.Main:
                    adventureTacticsSlotWidget.gameObject.SetActive(true);
                    //-- 遊ぶから遊ばれているモードではスロットを出さない
                    if (battleparam != null) {
                        colosseumTacticsSlotWidget.gameObject.SetActive(false);
                        survivalTacticsSlotWidget.gameObject.SetActive(false);
                    } else {
                        colosseumTacticsSlotWidget.gameObject.SetActive(true);
                        survivalTacticsSlotWidget.gameObject.SetActive(true);
                    }
                    
                    CheckSlotWidget(adventureTacticsSlotWidget.gameObject, survivalTacticsSlotWidget.gameObject, colosseumTacticsSlotWidget.gameObject);
                    break;
                // Raid and ShiftMember show no slot widget and check nothing.
                case TacticsEditModeType.ShiftMember:
                    adventureTacticsSlotWidget.gameObject.SetActive(false);
                    colosseumTacticsSlotWidget.gameObject.SetActive(false);
                    survivalTacticsSlotWidget.gameObject.SetActive(false);
                    break;
            }
        //-- 対戦モードから変更できないように見える問題を修正
        if (battleparam != null) {
            shownTeamToggleButton.SetActive(true);
        } else {
            shownTeamToggleButton.SetActive(false);
        }
    }

    /// <summary>
    /// IsDirtyでなければ確認ウィンドウを出さず直接ロードします。
    /// </summary>
    public void LoadTacticsWithPrompt(int tacticsUid)
    {
        // Pressing Left keeps the dirty flag, so LoadTactics saves first; any other answer
        // restores the helper backup, clears the flag and loads without saving.
        if (Instance.formationGrid.IsDirty)
        {
            MessageWindow.Show(Localizer.LT("code.tacticsscene.cs.3"), (result) =>
            {
                if (result != MessageWindowResultType.Left)
                {
                    var battleScene = SceneParam.Find<BattleSceneParam>();
                    if (battleScene != null)
                    {
                        battleScene.restoreHelperTactics();
                    }
                    Instance.formationGrid.IsDirty = false;
                }
                Instance.LoadTactics(tacticsUid);
            });
        }
        else
        {
            Instance.LoadTactics(tacticsUid);
        }
    }
    /// <summary>
    /// Switches the grid to the given slot, saving pending edits first; the uid is only committed
    /// after the save succeeds.
    /// </summary>
    public void LoadTactics(int tacticsUid)
    {
        var param = SceneParam.Instance<TacticsSceneParam>();
        // ShiftMember edits a battle copy, not a saved slot, so switching slots is ignored there.
        if (param.EditMode == TacticsEditModeType.ShiftMember)
            return;

        FormationGrid.SaveSuccessCallback successCallback = () =>
        {
            //-- 保存成功後の処理
            _currentTacticsUid = tacticsUid;
            formationGrid.Load(Session.Instance.teamInfo, _currentTacticsUid);
            // The confirm button is hidden for every slot; slots 99, 50 and 60 each set their own
            // label text, and only slot 50 shows the label.
            switch (_currentTacticsUid) {
                case 99:
                    buttonConfirm.SetActive(false);
                    //-- デフォルトでは非表示にしておく
                    LabelEditMode.transform.parent.gameObject.SetActive(false);
                    LabelEditMode.text = Localizer.LT("code.tacticsscene.cs.4");
                    break;
                case 50:
                    buttonConfirm.SetActive(false);
                    //-- 編集モード表示
                    LabelEditMode.transform.parent.gameObject.SetActive(true);
                    LabelEditMode.text = Localizer.LT("code.tacticsscene.cs.5");
                    break;
                case 60:
                    buttonConfirm.SetActive(false);
                    LabelEditMode.transform.parent.gameObject.SetActive(false);
                    LabelEditMode.text = Localizer.LT("code.tacticsscene.cs.8");
                    break;
                default:
                    buttonConfirm.SetActive(false);
                    LabelEditMode.transform.parent.gameObject.SetActive(false);
                    break;
            }
        };
        
        //-- 保存してから変更
        if (formationGrid.IsDirty)
            formationGrid.Save(successCallback);
        else
            successCallback();
    }

    /// <summary>
    /// Saves, then leaves the scene; in Colosseum mode it also sets AutoJoin on the colosseum scene
    /// parameters so the previous scene can join automatically.
    /// </summary>
    private void SaveAndBackToPrev()
    {
        var param = SceneParam.Instance<TacticsSceneParam>();
        formationGrid.Save(() =>
        {
            if (param.EditMode == TacticsEditModeType.Colosseum)
                SceneParam.Instance<ColosseumSceneParam>().AutoJoin = true;

            SceneParam.Instance<TacticsSceneParam>().Clear();
            SceneLoader.Instance.BackToPrev();
            // The dirty flag is cleared only after the save succeeds and the scene change has been
            // requested.
            formationGrid.IsDirty = false;
            return;
        });
    }
    /// <summary>
    /// Leaves the scene, first asking the user to save or discard when the grid has unsaved edits.
    /// </summary>
    public void BackToPrev()
    {
        var param = SceneParam.Instance<TacticsSceneParam>();
        
        //-- 保存してから変更
        if (formationGrid.IsDirty)
        {
            if (param.EditMode == TacticsEditModeType.ShiftMember)
            {
                //-- 交代回数が0以下であれば編集終了しない
                if (Instance.formationGrid.CalcRemainedMemberChangeNum() < 0) {
                    NoticeCaptionManager.Instance.Show(Localizer.LT("code.formationgrid.cs.6"), 1.0f);
                    return;
                }

                //-- 救助依頼対応
                var battleSceneParam = SceneParam.Find<BattleSceneParam>();
                // During a raid battle, ShiftMember edits are saved without asking.
                if (battleSceneParam != null && battleSceneParam.battleType == BattleType.Raid)
                {
                    SaveAndBackToPrev();
                    return;
                }
            }
            // Save goes through SaveAndBackToPrev; DontSave leaves, restores the helper backup and
            // clears the dirty flag; any other result stays in the scene.
            EditTacticsConfirmWindow.Show((result) =>
            {
                if (result == EditTacticsConfirmWindow.CallbackResult.Save)
                {
                    SaveAndBackToPrev();
                    return;
                }
                else if (result == EditTacticsConfirmWindow.CallbackResult.DontSave)
                {
                    SceneParam.Instance<TacticsSceneParam>().Clear();
                    SceneLoader.Instance.BackToPrev();

                    var battleScene = SceneParam.Find<BattleSceneParam>();
                    if (battleScene != null)
                    {
                        battleScene.restoreHelperTactics();
                    }
                    formationGrid.IsDirty = false;
                }
            });
            return;
        }
        // Without edits, the scene clears its parameters and goes back straight away.
        SceneParam.Instance<TacticsSceneParam>().Clear();
        SceneLoader.Instance.BackToPrev();
    }

    /// <summary>
    /// Makes the current slot the main tactics on the server, which works only in Main mode and
    /// after any pending save succeeds.
    /// </summary>
    private void SelectTeamTactics()
    {
        var param = SceneParam.Instance<TacticsSceneParam>();
        if (param.EditMode != TacticsEditModeType.Main)
            return;

        FormationGrid.SaveSuccessCallback successCallback = () =>
        {
            GameClient.Instance.SelectMainTactics(_currentTacticsUid, (type, response) =>
            {
                // The session's main tactics uid changes only on an OK response, so a failed
                // request leaves the local state unchanged.
                if (type == ResponseType.OK)
                {
                    UISoundPack.Instance.PlaySound(UISoundType.SetMainTactics);
                    Session.Instance.teamInfo.setMainTacticsUid(_currentTacticsUid);
                    return true;
                }
                return false;
            });
        };

        //-- 保存してから変更
        if (formationGrid.IsDirty)
            formationGrid.Save(successCallback);
        else
            successCallback();
    }

    public bool CanChangeTacticsSlot()
    {
        // Switching slots is allowed when nothing is unsaved or when the edited tactics have
        // non-zero battle power; a dirty formation with zero power blocks it.
        if (!formationGrid.IsDirty ||
            formationGrid.teamTacticsInfo.getBattlePower(Session.Instance.teamInfo) != 0)
        {
            return true;
        }
        return false;
    }

    private void ShowChangeInfoWindow()
    {
        changeInfoWindow.SetActive(true);
    }

    public void CloseChangeInfoWindow()
    {
        changeInfoWindow.SetActive(false);

    }
}
/// <summary>
/// Scene parameters handed to TacticsScene: the edit mode, a fixed team for Readonly mode, and
/// whether the user is coming back from monster details.
/// </summary>
public class TacticsSceneParam : SceneParam
{
    public TacticsEditModeType EditMode = TacticsEditModeType.Main;
    public MonsterTeamScheme teamScheme = null;
    public MonsterInfo LastEditMonster;
    public bool IsSeeingMonsterInfo = false;

    /// <summary>
    /// Only resets the mode to Main; teamScheme, LastEditMonster and IsSeeingMonsterInfo keep their
    /// values.
    /// </summary>
    public void Clear()
    {
        EditMode = TacticsEditModeType.Main;
    }
}
/// <summary>
/// Summary panel for the team shown on the grid; load stores the data, and Invalidate redraws it.
/// </summary>
public class TeamTacticsInfoWidget : MonoBehaviour
{
    public UILabel LabelBattlePower;
    public UILabel LabelCombatantNo;
    public GameObject RemainedMemberChangeInfoRoot;
    public UILabel LabelRemainedMemberChangeNum;

    private MonsterTeamInfo _teamInfo;
    private TeamTacticsInfo _tactics;

    public void load(MonsterTeamInfo teamInfo, TeamTacticsInfo tactics)
    {
        _teamInfo = teamInfo;
        _tactics = tactics;
        Invalidate();
    }

    public void Invalidate()
    {
        var battleSceneParam = SceneParam.Find<BattleSceneParam>();
        // Shows the own team when there is no battle or team 0 is selected; otherwise it shows the
        // grid's enemy team, or dashes when there is none.
        if (battleSceneParam == null || TacticsScene.Instance.formationGrid.TeamShown == 0)
        {
            invalidateValues(_teamInfo, _tactics, false);
        }
        else
        {
            var enemyTeam = TacticsScene.Instance.formationGrid.EnemyTeam;
            if (enemyTeam != null)
            {
                var enemyTactics = enemyTeam.tactics;
                invalidateValues(enemyTeam, enemyTactics, true);
            }
            else
            {
                invalidateValues(null, null, true);
            }
        }
    }

    private void invalidateValues(MonsterTeamInfo teamInfo, TeamTacticsInfo tactics, bool isEnemy)
    {
        // With no team or tactics, every value shows as a dash and the change info is hidden.
        if (teamInfo == null || tactics == null)
        {
            LabelBattlePower.text = "-";
            LabelCombatantNo.text = "-";
            RemainedMemberChangeInfoRoot.SetActive(false);
            return;
        }

        // Helper battle power counts only for the own team in a battle, and dead helpers are
        // skipped.
        var helpersBattlePower = 0;
        var battleScene = SceneParam.Find<BattleSceneParam>();
        if (battleScene != null && !isEnemy)
        {
            var helpers = battleScene.getMonsterHelper(0);
            foreach (var helper in helpers)
            {
                if (BattleSceneParam.isDead(helper._id)) continue;
                helpersBattlePower += helper.getBattlePower();
            }
        }
        
        var param = SceneParam.Find<TacticsSceneParam>();
        // Outside ShiftMember, or for the enemy, the power is the tactics' power for the team plus
        // helpers. Example: tactics 1200 and one living helper 300 show 1500.
        if (param.EditMode != TacticsEditModeType.ShiftMember || isEnemy)
        {
            var totalBp = tactics.getBattlePower(teamInfo) + helpersBattlePower;
            LabelBattlePower.text = totalBp.ToString();
        }
        else
        {
            // In ShiftMember, only living members in the tactics are summed, and only in a battle;
            // outside a battle this part stays 0.
            var combatantsBp = 0;
            if (battleScene != null)
            {
                foreach (var tacitcsInfo in tactics.personal)
                {
                    if (BattleSceneParam.isDead(tacitcsInfo.monsterUid)) continue;
                    var monster = teamInfo.findMonster(tacitcsInfo.monsterUid);
                    if (monster != null)
                    {
                        combatantsBp += monster.getBattlePower();
                    }
                }
            }
            var totalBp = combatantsBp + helpersBattlePower;
            LabelBattlePower.text = totalBp.ToString();
        }

        if (isEnemy)
        {
            // The enemy shows only the count; the own team shows count/max and adds a color prefix
            // when the count is outside the allowed range, e.g. 6 with min 1 and max 5 gives the
            // colored form of 6/5.
            var combatantNo = tactics.getCombatantNo();
            LabelCombatantNo.text = string.Format("{0}", combatantNo);
        }
        else
        {
            var combatantNo = tactics.getCombatantNo();
            var maxMonstersNum = tactics.getMaxNumMonstersInTactics();

            if (combatantNo > tactics.getMaxNumMonstersInTactics() || combatantNo < tactics.getMinNumMonstersInTactics())
            {
                LabelCombatantNo.text = string.Format("[FF0000]{0}/{1}", combatantNo, maxMonstersNum);
            }
            else
            {
                LabelCombatantNo.text = string.Format("{0}/{1}", combatantNo, maxMonstersNum);
            }
        }

        // The remaining change count is shown for the own team only when the grid asks for it;
        // values above 0 use the good color, and 0 or below use the bad color.
        if (!isEnemy && TacticsScene.Instance.formationGrid.ShouldCheckRemainedMemberChangeNum())
        {
            RemainedMemberChangeInfoRoot.SetActive(true);
            var tmp = TacticsScene.Instance.formationGrid.CalcRemainedMemberChangeNum();
            string tmp2;
            if (tmp > 0)
                tmp2 = ColorPack.GoodResultColorHex;
            else
                tmp2 = ColorPack.BadResultColorHex;
            LabelRemainedMemberChangeNum.text = string.Format("[{0}]{1}", tmp2, tmp.ToString());
        }
        else
        {
            RemainedMemberChangeInfoRoot.SetActive(false);
        }
    }
}
/// <summary>
/// One grid position, built from an anchor object; X and Y are grid coordinates and Icon is set
/// while an icon sits there.
/// </summary>
[Serializable]
public class Cell
{
    public bool IsValid;
    public GameObject Anchor;
    public Vector3 AnchorPos;

    public FormationGridIcon Icon;
    public int X;
    public int Y;
}
/// <summary>
/// Grid of cells that holds the monster icons and keeps the tactics data in step with where icons
/// are dropped.
/// </summary>
public class CombatantListWidget : TacticsListWidgetBase
{
    /// <summary>
    /// Used when converting anchor Y values to grid rows in CreateCells.
    /// </summary>
    private const int MaxY = 6;

    public Transform Anchors;

    private MonsterTeamInfo _teamInfo;
    private TeamTacticsInfo _tactics;
    private readonly List<Cell> _cells = new List<Cell>();
    public List<Cell> Cells { get { return _cells; } }

    //-/////////////////////////////////////////////////////
    public void load(MonsterTeamInfo teamInfo, TeamTacticsInfo tactics)
    {
        _teamInfo = teamInfo;
        _tactics = tactics;
        Invalidate(true);
    }

    /// <summary>
    /// With all set, it removes every icon and rebuilds them from the data; otherwise it only plays
    /// the put animation on the icon moved last.
    /// </summary>
    public override void Invalidate(bool all = false)
    {
        if (all)
        {
            Clear();
            var battleScene = SceneParam.Find<BattleSceneParam>();

            // Own team: each non-helper monster that has a tactics entry gets an icon at its
            // stored cell; helpers are placed afterwards by LoadHelper.
            if (battleScene == null || TacticsScene.Instance.formationGrid.TeamShown == 0)
            {
                //-- 自分のパーティを表示
                foreach (var monsterInfo in _teamInfo.monsters)
                {
                    //-- 貸してもらったものは一旦保留で
                    if (battleScene != null && battleScene.isHelper(monsterInfo._id)) continue;

                    var tacticsInfo = _tactics.find(monsterInfo._id);
                    if (tacticsInfo != null)
                    {
                        CreateIcon(monsterInfo, FindCell(tacticsInfo.posx, tacticsInfo.posy), false);
                    }
                }

                //-- バトル時にセットした助っ人をここに表示
                LoadHelper();
            }
            else
            {
                //-- 敵パーティを表示
                var enemy = TacticsScene.Instance.formationGrid.EnemyTeam;
                if (enemy != null)
                {
                    var enemyTactics = enemy.tactics;
                    foreach (var tacticsInfo in enemyTactics.personal)
                    {
                        //-- 敵陣は座標を反転して配置(xのみ)
                        CreateIcon(enemy.findMonster(tacticsInfo.monsterUid), FindCell(7 - tacticsInfo.posx - 1, tacticsInfo.posy), true);
                    }
                }
            }
        }
        else
        {
            foreach (var fgi in AttachedIcons)
            {
                //-- モンスターが移動した時だけパスを表示
                if (TacticsScene.Instance.formationGrid.IsLastMovedMonster(fgi.monsterInfo))
                {
                    fgi.PlayPutAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Builds one cell per child of Anchors; each child's name must hold two integers separated by
    /// commas, optionally in braces.
    /// </summary>
    public void CreateCells()
    {
        foreach (Transform anchorTransform in Anchors)
        {
            var cell = new Cell();

            // Braces and commas are separators, so a name like {2,3} gives the parts 2 and 3.
            var uiName = anchorTransform.gameObject.name.Split(",{}".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            cell.IsValid = true;
            cell.Anchor = anchorTransform.gameObject;
            cell.AnchorPos = anchorTransform.position;
            cell.X = Convert.ToInt32(uiName[0]);

            //-- アンカーのY座標を0～5に変換する
            var unityY = Convert.ToInt32(uiName[1]);
            // Non-negative Y becomes its distance from 6 (1 gives 5, 6 gives 0); negative values
            // are kept as they are.
            cell.Y = unityY >= 0 ? Mathf.Abs(unityY - MaxY) : unityY;

            _cells.Add(cell);
        }
    }
    /// <summary>
    /// Linear search; returns null when no cell has those coordinates.
    /// </summary>
    public Cell FindCell(int x, int y)
    {
        foreach (var cell in _cells)
        {
            if (cell.X == x && cell.Y == y)
            {
                return cell;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the cell whose anchor is closest to the icon's current position, or null when there
    /// are no cells or none is closer than 99999 units.
    /// </summary>
    private Cell GetNearCell(FormationGridIcon icon)
    {
        if (icon == null) throw new ArgumentNullException("icon");
        var minDistance = 99999.0f;
        Cell cell = null;
        foreach (var c in _cells)
        {
            var distance = Vector3.Distance(c.AnchorPos, icon.transform.position);
            if (distance >= minDistance) continue;
            minDistance = distance;
            cell = c;
        }
        return cell;
    }
    /// <summary>
    /// Takes an icon of the own or enemy kind from the shared prefab pool, initializes it and
    /// attaches it to the cell.
    /// </summary>
    public FormationGridIcon CreateIcon(MonsterInfo monsterInfo, Cell cell, bool isEnemy)
    {
        //-- load
        var prefabName = isEnemy ? "FormationEnemyIcon_Prefab" : "FormationIcon_Prefab";

        var iconObj = GlobalPrefabPool.Instance.Get(prefabName);
        var formationIcon = iconObj.GetComponent<FormationGridIcon>();

        formationIcon.Init(monsterInfo);

        //-- config
        AttachIcon(formationIcon, cell);

        return formationIcon;
    }
    /// <summary>
    /// Places battle helpers. A helper with no position is skipped, and a helper whose position is
    /// free is placed there.
    /// </summary>
    public void LoadHelper()
    {
        var param = SceneParam.Find<BattleSceneParam>();
        if (param == null) return;
        
        foreach (var helper in param.monsterHelperList)
        {
            if (helper.Tactics.posx == -1 || helper.Tactics.posy == -1)
            {
                //-- ヘルパーの位置設定がない:その前にバックグラウンドで読み込むのでここにはこない
            } else if (_tactics.find(helper.Tactics.posx, helper.Tactics.posy) != null)
            {
                //-- 自分側に指定のヘルパーの位置が指定されている: 空いていたらそこに配置する。終極的には空白なフォーカスを探して置く
                if (_tactics.tacticsUid == 60)
                {
                    int mx = 0;
                    int my = 0;
                    if (TeamTacticsUtil.findEmptyPos(_tactics, ref mx, ref my, 
                            (x, y) =>
                            {
                                foreach (var checkHelper in BattleScene.Instance.param.monsterHelperList)
                                {
                                    if ( checkHelper.MonsterInfo._id == helper.MonsterInfo._id) continue;
                                    if (checkHelper.Tactics.posx == x && checkHelper.Tactics.posy == y) return false;
                                }
                                return true;
                            }))
                    {
                        CreateIcon(helper.MonsterInfo, FindCell(mx, my), false);
                        param.setHelperPosition(helper.MonsterInfo._id, mx, my);
                    }
                } else
                {
                    int mx = 0;
                    int my = 0;
                    if (TeamTacticsUtil.findEmptyPos(_tactics, ref mx, ref my))
                    {
                        CreateIcon(helper.MonsterInfo, FindCell(mx, my), false);
                        param.setHelperPosition(helper.MonsterInfo._id, mx, my);
                    }
                }
            } else
            {
                //-- 自分側に指名のヘルパーの位置が指定されていない:指定のヘルパー配置で自分側に配置する。
                CreateIcon(helper.MonsterInfo, FindCell(helper.Tactics.posx, helper.Tactics.posy), false);
            }
        }
    }

    /// <summary>
    /// Searches the icons parented under this widget; None returns the first icon found, and null
    /// means no match.
    /// </summary>
    public FormationGridIcon FindIconByRole(MonsterRoleType role)
    {
        foreach (Transform iconTransform in transform)
        {
            var fgi = iconTransform.GetComponent<FormationGridIcon>();
            if (fgi == null) continue;
            
            if (role == MonsterRoleType.None)
                return fgi;
            if (fgi.monsterInfo.roleType == (int)role)
                return fgi;
        }
        return null;
    }

    public FormationGridIcon FindIconByBattleType(MonsterBattleType battleType)
    {
        foreach (Transform iconTransform in transform)
        {
            var fgi = iconTransform.GetComponent<FormationGridIcon>();
            if (fgi == null) continue;

            if (battleType == MonsterBattleType.None)
                return fgi;
            if (fgi.monsterInfo.getBattleType() == (int)battleType)
                return fgi;
        }
        return null;
    }
    /// <summary>
    /// Works on a snapshot copy of AttachedIcons, then detaches each icon and returns it to the
    /// pool.
    /// </summary>
    public void Clear()
    {
        var icons = new List<FormationGridIcon>(AttachedIcons);
        foreach (var icon in icons)
        {
            icon.DetachFromCell();
            DetachIcon(icon);
            GlobalPrefabPool.Instance.Pool(icon.gameObject);
        }
    }

    /// <summary>
    /// The screen point must hit this widget's collider; the cell is then chosen from the icon's
    /// current position, not from the point.
    /// </summary>
    public Cell CanMove(FormationGridIcon icon, Vector3 pos)
    {
        RaycastHit h = new RaycastHit();
        var ray = UICamera.mainCamera.ScreenPointToRay(pos);
        if (!collider.Raycast(ray, out h, float.PositiveInfinity))
        {
            return null;
        }
        var cell = GetNearCell(icon);

        //-- 自由移動にする
        if (cell == null)
        {
            return null;
        }
        return cell;
    }

    public void UpdateInfo(FormationInfoType type)
    {
        foreach (var icon in AttachedIcons)
        {
            icon.UpdateInfo(type);
        }
    }

    /// <summary>
    /// Puts the icon under this widget at its origin, with scale reset.
    /// </summary>
    protected override void OnAttachIcon(FormationGridIcon icon, Cell cell)
    {
        icon.transform.parent = transform;
        icon.transform.localScale = Vector3.one;
        icon.transform.localPosition = Vector3.zero;
        icon.ResetAnimation();

        // Positions are written only while the own team is shown: monsters update the team tactics
        // and notify the event manager, and helpers update the battle parameters.
        if (TacticsScene.Instance.formationGrid.TeamShown == 0)
        {
            if (!icon.isHelper)
            {
                TacticsScene.Instance.formationGrid.teamTacticsInfo.change(icon.monsterInfo._id, cell.X, cell.Y);                
                GameEventManager.Instance.OnChangeTacticsPosition(icon.monsterInfo, cell.X, cell.Y);
            }
            else
            {
                var param = SceneParam.Find<BattleSceneParam>();
                param.setHelperPosition(icon.monsterInfo._id, cell.X, cell.Y);
            }

        }

        icon.AttachToCell(cell);
        icon.InvalidateWaveInfos();
    }

    /// <summary>
    /// Removes the icon's cell link and takes it out from under this widget.
    /// </summary>
    protected override void OnDetachIcon(FormationGridIcon icon)
    {
        icon.DetachFromCell();
        icon.transform.parent = null;
    }
}
