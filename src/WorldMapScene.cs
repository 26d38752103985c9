/*
 * Drives the world map scene: it loads every area widget, restores a saved stage cursor, and
 * switches between areas with hide and show animations. After the scene loads, stage event data is
 * refreshed. The selectable area list is then filled, and the initial selection and focus targets
 * are worked out. The first area change then runs the unlock, event and reward flows. Area changes
 * run as coroutines tagged with an increasing change id, so a newer change makes an older one stop
 * after its current animation. The current index and type of the selectable area decide which
 * areas the prev/next buttons step through, and they also decide the event timer and schedule
 * labels in the HUD.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using LitJson;
using Core;

public class WorldMapScene : UnifiedSceneBase
{
  /// <summary>
  /// Cache for Instance; UnityEngine.Object's bool conversion treats a destroyed scene object as
  /// false, so a stale reference triggers a new scene search.
  /// </summary>
  private static WorldMapScene _instance;

  public LevelSelectWidget levelSelectWidget;
  public StageRewardInfoWidget stageRewardInfoWidget;
  public WorldMapWidget[] areas;
  public UILabel labelAreaName;
  public GameObject guideToTheVictory;
  public GameObject areaListWidget;
  public GameObject RemainTimeRoot;
  public UILabel LabelRemainTime;
  public GameObject RemainBattleCountRoot;
  public UILabel LabelRemainBattleCount;
  public GameObject DungeonClosed;
  public UILabel LabelDungeonSchedule;
  public UICheckbox ChkNormalArea;
  public UICheckbox ChkDungeonArea;
  public GameObject MapSwitchRoot;
  public GameObject BtnPrevArea;
  public GameObject BtnNextArea;

  public GameObject DungeonLockedUI;

  private WorldMapWidget _currentArea;
  private WorldMapPointWidget _selectedPoint;
  private bool _init = false;
  /// <summary>
  /// Incremented for each ChangeArea start; a running ChangeArea compares it with its own id and
  /// quits once a later change has begun.
  /// </summary>
  private int _changeId = 0;
  private WorldMapWidget.AreaType _currentAreaType = WorldMapWidget.AreaType.Normal;
  /// <summary>
  /// Set when ShowLevelSelectWidget runs before the curtain opens; OnCurtainOpenAfter consumes it
  /// and retries.
  /// </summary>
  private bool _reservedShowLevelSelectWidget = false;

  /// <summary>
  /// One-shot targets from SelectAndMarkStage; ChangeArea selects or focuses them when it reaches
  /// their area, then resets them to -1.
  /// </summary>
  private int _initialSelectAreaId = -1;
  private int _initialSelectStageId = -1;
  private int _initialFocusAreaId = -1;
  private int _initialFocusStageId = -1;

  private List<WorldMapWidget> _currentSelectableAreas = new List<WorldMapWidget>();
  /// <summary>
  /// Index into _currentSelectableAreas of the area shown; the prev/next scans move from here.
  /// </summary>
  private int _currentSelectableAreaIndex = -1;
  /// <summary>
  /// Last index used per area type, indexed by the AreaType's integer value; -1 means no area of
  /// that type has been visited since ResetSelectableAreaIndex.
  /// </summary>
  private int[] _lastSelectableAreaIndex = new int[2];

  /// <summary>
  /// Durations in seconds for animated area changes; a fast change passes zero for all of them.
  /// </summary>
  public float AreaMoveDuration = 0.5f;
  public float AreaShowDuration = 1.0f;
  public float AreaHideDuration = 0.2f;
  public override SceneType SceneType { get { return SceneType.WorldMap; } }

  public static WorldMapScene Instance
  {
    get
    {
      if (_instance)
      {
        return _instance;
      }
      else
      {
        _instance = (WorldMapScene)FindObjectOfType(typeof(WorldMapScene));
        return _instance;
      }
    }
  }

  public List<WorldMapWidget> SelectableAreas { get { return _currentSelectableAreas; } }
  public WorldMapWidget.AreaType CurrentAreaType { get { return _currentAreaType; } }
  public WorldMapWidget CurrentArea { get { return _currentArea; } }

  private void Init()
  {
    // Guarded so repeated preloads don't re-init the areas or reset the HUD checkboxes.
    if (_init) { return; }
    _init = true;

    for (int i = 0; i < areas.Length; i++)
    {
      var area = areas[i];
      area.Init();
      area.gameObject.SetActive(false);
    }
    ResetSelectableAreaIndex();
  }

  protected override void OnPreLoad()
  {
    Init();
    GlobalPrefabPool.Instance.Init();

    Soundtrack.Resume(false);

    // Drops any reservation left over from an earlier visit, so the level select doesn't pop up on
    // its own.
    _reservedShowLevelSelectWidget = false;

    if (SceneParam.Find<BattleSceneParam>())
      SceneParam.Find<BattleSceneParam>().clearHelperInfo();
  }

  protected override void OnPostLoad()
  {
    // 서버에 로그인한 이후 컷신을 보여준 후 첫 씬으로 이동하므로
    // WorldMap에서 이벤트 영역 정보를 가져온다.
    // 여기서 이벤트 영역 정보를 가져오지 않으면 
    // 배경 이벤트는 진행하지만 클라이언트는 이벤트 영역이 없는 버그가 발생할 수 있다.
    StageEventManager.Instance.Refresh(false, delegate()
        {
          // Runs in the refresh callback, so the event area state that SelectAndMarkStage and the
          // HUD query is already current.
          _currentSelectableAreas.Clear();
          for (int i = 0; i < areas.Length; i++)
          {
            var area = areas[i];
            _currentSelectableAreas.Add(area);
          }

          SelectAndMarkStage();

          if (SceneParam.Find<WorldMapSceneParam>() && SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory)
          {
            if (UnlockHelper.IsLocked(UnlockType.TipForWin))
            {
              // The guide is dropped without showing, and the flag is cleared so DoPreFlow still
              // runs in the callback below.
              SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory = false;
            }
            else
            {
              guideToTheVictory.SetActive(true);
            }
          }
          else
          {
            guideToTheVictory.SetActive(false);
          }

          // Area id 1 is the default; ChangeArea also falls back to the first selectable area if
          // the id isn't found.
          int areaId = 1;
          if (_initialFocusAreaId != -1)
            areaId = _initialFocusAreaId;

          StartCoroutine(ChangeArea(areaId, ++_changeId, true, delegate()
          {
            // While the victory guide is up, the unlock, event and reward flows are skipped.
            if (!SceneParam.Find<WorldMapSceneParam>() || !SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory)
              StartCoroutine(DoPreFlow());
          }
          ));
        });
  }

  protected override void OnCurtainOpenAfter()
  {
    if (_reservedShowLevelSelectWidget)
    {
      _reservedShowLevelSelectWidget = false;
      ShowLevelSelectWidget();
    }
  }

  protected override void OnClose()
  {
    WorldMapSceneParam param = SceneParam.Find<WorldMapSceneParam>();
    if (param)
    {
      param.ShowGuideToTheVictory = false;
      param.ClearMarkedStages();
    }

    // Restores the stage model that ShowLevelSelectWidget hid.
    if (_selectedPoint != null) 
    {
      _selectedPoint.ShowModel();
    }
    levelSelectWidget.Hide();
  }

  /// <summary>
  /// Validates the saved cursor and picks the stage to select and the stage to focus. If the saved
  /// level can't be entered, the level is cleared; if level 0 of that stage can't be entered
  /// either, the stage is cleared too. A stage inside a closed event area is also dropped. With no
  /// stage left, the first stage in the balance table's stage map is chosen at level 0. Focus goes
  /// to the selected stage unless some stages are marked. A marked stage to focus overrides it.
  /// </summary>
  private void SelectAndMarkStage()
  {
    WorldMapSceneParam param = SceneParam.Instance<WorldMapSceneParam>();
    int stageId = LocalSaveData.WorldMapCursor.StageId;
    int levelIdx = LocalSaveData.WorldMapCursor.LevelIdx;
    if (stageId != -1 && !Session.Instance.teamInfo.canEnterLevel(stageId, levelIdx))
    {
      levelIdx = -1;
      LocalSaveData.WorldMapCursor.LevelIdx = levelIdx;
      LocalSaveData.SaveWorldMapCursor();
      if (!Session.Instance.teamInfo.canEnterLevel(stageId, 0))
      {
        stageId = -1;
        LocalSaveData.WorldMapCursor.StageId = stageId;
        LocalSaveData.SaveWorldMapCursor();
      }
    }
    WorldMapPointWidget globalPoint = FindPointByStageId(stageId);
    if (globalPoint != null)
    {
      WorldMapWidget foundArea = FindAreaByAreaId(globalPoint.AreaId);

      StageEventManager.EventAreaReturnParam result = StageEventManager.Instance.IsEventAreaOpened(globalPoint.AreaId);
      if (foundArea != null && foundArea.IsEventArea && !result.isOpened)
      {
        stageId = -1;
        levelIdx = -1;
        LocalSaveData.WorldMapCursor.StageId = -1;
        LocalSaveData.WorldMapCursor.LevelIdx = -1;
        LocalSaveData.SaveWorldMapCursor();
      }
    }

    // Redirect
    if (globalPoint == null || stageId == -1)
    {
      var stageId_ = BalanceManager.getStageTable().stageMap.Values.ToList()[0].stageId;
      stageId = stageId_;
      levelIdx = 0;
    }
    globalPoint = FindPointByStageId(stageId);
    _initialSelectAreaId = globalPoint.AreaId;
    _initialSelectStageId = globalPoint.StageId;

    // With marked stages present, focus only comes from GetMarkedStageIdToFocus below; the
    // selected stage isn't used as a fallback.
    if (param.MarkedStageIds.Count == 0)
    {
      _initialFocusAreaId = globalPoint.AreaId;
      _initialFocusStageId = globalPoint.StageId;
    }
    int stageIdToFocus = param.GetMarkedStageIdToFocus();
    if (stageIdToFocus != -1)
    {
      globalPoint = FindPointByStageId(stageIdToFocus);
      _initialFocusAreaId = globalPoint.AreaId;
      _initialFocusStageId = globalPoint.StageId;
    }

    // Switches the HUD to the focus area ahead of the first ChangeArea, so its type and event
    // labels are correct.
    if (_initialFocusAreaId != -1)
    {
      WorldMapWidget area = FindAreaByAreaId(_initialFocusAreaId);
      InvalidateCurrentSelectableAreaIndex(area);
    }
  }

  /// <summary>
  /// Linear scan of the selectable list; returns the first area with a matching id, or null.
  /// </summary>
  public WorldMapWidget FindAreaByAreaId(int areaId)
  {
    for (int i = 0; i < _currentSelectableAreas.Count; i++)
    {
      if (_currentSelectableAreas[i].AreaId == areaId)
      {
        return _currentSelectableAreas[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Asks each selectable area in turn, so the first area that owns the stage wins; returns null if
  /// none does.
  /// </summary>
  public WorldMapPointWidget FindPointByStageId(int stageId)
  {
    for (int i = 0; i < _currentSelectableAreas.Count; i++)
    {
      WorldMapPointWidget point = _currentSelectableAreas[i].FindPointByStageId(stageId);
      if (point != null)
        return point;
    }
    return null;
  }

  /// <summary>
  /// Post-load sequence. Input is blocked while unlock effects play, first in the current area and
  /// then in each area holding a stage from the unlock event list. Next it runs a pending game
  /// event, or else the login gift flow, and one second later the achievement check.
  /// </summary>
  private IEnumerator DoPreFlow()
  {
    UIBlocker.Block();
    yield return StartCoroutine(_currentArea.CheckAndShowStageUnlockEffects());

    WorldMapSceneParam param = SceneParam.Find<WorldMapSceneParam>();
    for (int i = 0; i < param.StageUnlockEvents.Count; i++)
    {
      // Stops early once the param reports no events left, as the unlock effects can use up the
      // list during the loop.
      if (!param.HasStageUnlockEvents()) { break; }
      int stageId = param.StageUnlockEvents[i];

      for (int j = 0; j < _currentSelectableAreas.Count; j++)
      {
        var area = _currentSelectableAreas[j];
        var point = area.FindPointByStageId(stageId);
        if (point == null) { continue; }

        InvalidateCurrentSelectableAreaIndex(area);

        int areaId = point.AreaId;
        // Each area holding the unlocked stage is shown instantly and plays its own unlock effects
        // before the next one starts.
        yield return StartCoroutine(ChangeArea(areaId, ++_changeId, true, null, true));
      }
    }
    UIBlocker.Unblock();

    // If a game event starts, the reward flow and achievement check are skipped for this visit.
    if (GameEventManager.Instance.CheckAndRun())
    {
      yield break;
    }

    yield return StartCoroutine(DoRewardsFlow());

    yield return new WaitForSeconds(1.0f);
    AchievementNotifer.Instance.Check();
  }

  /// <summary>
  /// Ends at once unless the login gift event applies. Otherwise it polls every frame until the
  /// server callback clears wait. An OK reply syncs the server tick and appends any sent mails,
  /// sorted by time; a reply carrying noEvent changes nothing. A failed reply sets stop and the
  /// coroutine ends.
  /// </summary>
  private IEnumerator DoRewardsFlow()
  {
    bool wait = false;
    bool stop = false;

    if (GameClient.Instance.ShouldParticipateLoginGiftEvent())
    {
      wait = true;
      GameRequestCallback callback = new GameRequestCallback((ResponseType responseType, JsonData data) =>
          {
            if (responseType == ResponseType.OK)
            {
              if (data.Contains("noEvent"))
              {
              }
              else
              {
                long curTick = (long)data["curTick"];
                TimeManager.Instance.SyncTick(curTick);

                List<MailSchema> sentMails = Serialize.deserializeListFromJson<MailSchema>(data["sentMails"]);
                if (sentMails != null) 
                {
                  for (int i = 0; i < sentMails.Count; ++i)
                  {
                    Session.Instance.teamInfo.mailList.Add(sentMails[i]);
                  }
                  Session.Instance.teamInfo.sortMailByTime();
                } 
              }
              wait = false;
              return true;
            }
            else
            {
              stop = true;
              return false;
            }
          });
      GameClient.Instance.ParticipateLoginGiftEvent(callback);
    }

    // Covers a callback that fails before the first poll.
    if (stop) { yield break; }
    while (wait && !stop) { yield return null; }
  }

  /// <summary>
  /// The previous point is always unselected. The new point is selected only if its stage's level 0
  /// can be entered, so a locked point leaves nothing selected.
  /// </summary>
  public void Select(WorldMapPointWidget point)
  {
    if (_selectedPoint)
    {
      _selectedPoint.Unselect();
      _selectedPoint = null;
    }

    if (point != null && Session.Instance.teamInfo.canEnterLevel(point.StageId, 0))
    {
      _selectedPoint = point;
      _selectedPoint.Select();
      ShowLevelSelectWidget();
    }
  }

  /// <summary>
  /// In the current area this just moves the view. For another area it updates the HUD index first.
  /// If anim is false, the area switches instantly and the view moves afterwards. If anim is true,
  /// the target area is positioned before its animated show, so it appears already centered.
  /// </summary>
  public void Focus(WorldMapPointWidget point, bool anim = false)
  {
    if (point.AreaId == _currentArea.AreaId)
    {
      _currentArea.MoveTo(point, anim);
    }
    else
    {
      int foundAreaId = point.AreaId;
      WorldMapWidget area = FindAreaByAreaId(foundAreaId);
      InvalidateCurrentSelectableAreaIndex(area);

      if (!anim)
      {
        StartCoroutine(ChangeArea(point.AreaId, ++_changeId, true, delegate()
            {
              _currentArea.MoveTo(point, false);
            }
        ));
      }
      else
      {
        area.MoveTo(point, false);
        StartCoroutine(ChangeArea(point.AreaId, ++_changeId, false, delegate()
            {
            }
        ));
      }
    }
  }

  public void FocusToArea(int areaId, bool anim = false)
  {
    // Does nothing when the area is already shown, so the HUD index and type stay as they are.
    if (areaId == _currentArea.AreaId) { return; }

    WorldMapWidget area = FindAreaByAreaId(areaId);
    InvalidateCurrentSelectableAreaIndex(area);

    if (!anim)
    {
      StartCoroutine(ChangeArea(areaId, ++_changeId, true, delegate()
          {
          }));
    }
    else
    {
      StartCoroutine(ChangeArea(areaId, ++_changeId, false, delegate()
          {
          }));
    }
  }

  /// <summary>
  /// Needs a selected point; _selectedPoint is null after Select rejects a locked stage.
  /// </summary>
  public void ShowStageRewardInfoWidget()
  {
    stageRewardInfoWidget.Show(_selectedPoint.StageId);
  }

  /// <summary>
  /// The level panel opens only when the saved cursor names the selected stage and holds a level
  /// index. When it opens, the point's model and the area switch controls are hidden until
  /// CloseLevelSelect restores them.
  /// </summary>
  public void ShowLevelSelectWidget()
  {
    if (!_curtainOpened)
    {
      _reservedShowLevelSelectWidget = true;
      return;
    }

    if (SceneParam.Find<WorldMapSceneParam>() && SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory)
      return;

    if (_selectedPoint != null)
    {
      int levelIdx = -1;
      if (LocalSaveData.WorldMapCursor.StageId == _selectedPoint.StageId)
      {
        levelIdx = LocalSaveData.WorldMapCursor.LevelIdx;
      }

      if (levelIdx != -1)
      {
        levelSelectWidget.Show(_selectedPoint.AreaId, _selectedPoint.StageId, levelIdx);
        _selectedPoint.HideModel();
        MapSwitchRoot.SetActive(false);
        BtnPrevArea.SetActive(false);
        BtnNextArea.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Clearing the saved level means a later ShowLevelSelectWidget for this stage won't reopen the
  /// panel.
  /// </summary>
  public void CloseLevelSelect()
  {
    LocalSaveData.WorldMapCursor.LevelIdx = -1;
    LocalSaveData.SaveWorldMapCursor();

    if (_selectedPoint != null) 
    {
      _selectedPoint.ShowModel();
    }
    levelSelectWidget.Hide();
    MapSwitchRoot.SetActive(true);
    BtnPrevArea.SetActive(true);
    BtnNextArea.SetActive(true);
  }

  private void OnClickBackButton()
  {
    if(levelSelectWidget.gameObject.activeSelf)
      levelSelectWidget.Unload();

    WorldMapSceneParam param = SceneParam.Find<WorldMapSceneParam>();
    if (param)
    {
      param.ClearMarkedStages();
    }
    SceneLoader.Instance.BackToPrev();
  }

  /// <summary>
  /// Scans backward for the nearest area of the current type, skipping areas of other types. If
  /// none is found, the index is restored and nothing moves. Example: types [Normal, Dungeon,
  /// Normal] at index 2 step back to index 0.
  /// </summary>
  private void MoveToPrevArea()
  {
    int foundAreaId = _currentSelectableAreas[_currentSelectableAreaIndex].AreaId;

    int oldIdx = _currentSelectableAreaIndex;
    while (true)
    {
      _currentSelectableAreaIndex--;
      if (_currentSelectableAreaIndex < 0)
      {
        _currentSelectableAreaIndex = oldIdx;
        break;
      }
      WorldMapWidget area = _currentSelectableAreas[_currentSelectableAreaIndex];
      if (area.Type != _currentAreaType) { continue; }
      foundAreaId = _currentSelectableAreas[_currentSelectableAreaIndex].AreaId;
      break;
    }

    if (oldIdx == _currentSelectableAreaIndex) { return; }

    MoveToArea(foundAreaId);
  }

  /// <summary>
  /// Mirror of MoveToPrevArea going forward. With types [Normal, Dungeon, Normal] at index 0 it
  /// lands on 2; at index 2 it reaches 3, which is past the end, so it restores 2 and returns.
  /// </summary>
  private void MoveToNextArea()
  {
    int foundAreaId = _currentSelectableAreas[_currentSelectableAreaIndex].AreaId;

    int oldIdx = _currentSelectableAreaIndex;
    while (true)
    {
      _currentSelectableAreaIndex++;
      if (_currentSelectableAreaIndex >= _currentSelectableAreas.Count)
      {
        _currentSelectableAreaIndex = oldIdx;
        break;
      }
      WorldMapWidget area = _currentSelectableAreas[_currentSelectableAreaIndex];
      if (area.Type != _currentAreaType) { continue; }
      foundAreaId = _currentSelectableAreas[_currentSelectableAreaIndex].AreaId;
      break;
    }

    if (oldIdx == _currentSelectableAreaIndex) { return; }

    MoveToArea(foundAreaId);
  }

  /// <summary>
  /// An id of -1 skips the HUD update, and ChangeArea then falls back to the first selectable area.
  /// </summary>
  public void MoveToArea(int areaId)
  {
    if (areaId != -1)
    {
      WorldMapWidget area = FindAreaByAreaId(areaId);
      InvalidateCurrentSelectableAreaIndex(area);
    }
    StartCoroutine(ChangeArea(areaId, ++_changeId, false, null));
  }

  public void ChangeToNormalArea()
  {
    DungeonLockedUI.SetActive(false);

    // Returns to the normal area visited last; with none remembered, the first Normal area in the
    // list is used.
    int idx = _lastSelectableAreaIndex[(int)WorldMapWidget.AreaType.Normal];
    if (idx == -1)
    {
      for (int i = 0; i < _currentSelectableAreas.Count; i++)
      {
        WorldMapWidget area = _currentSelectableAreas[i];
        if (area.Type == WorldMapWidget.AreaType.Normal)
        {
          idx = i;
          break;
        }
      }
    }

    WorldMapWidget foundArea = _currentSelectableAreas[idx];
    MoveToArea(foundArea.AreaId);
  }

  public void ChangeToDungeonArea()
  {
    if (UnlockHelper.IsLocked(UnlockType.Dungeon))
    {
      DungeonLockedUI.SetActive(true);
      return;
    }

    // Same lookup as ChangeToNormalArea, for dungeon areas.
    int idx = _lastSelectableAreaIndex[(int)WorldMapWidget.AreaType.Dungeon];
    if (idx == -1)
    {
      for (int i = 0; i < _currentSelectableAreas.Count; i++)
      {
        WorldMapWidget area = _currentSelectableAreas[i];
        if (area.Type == WorldMapWidget.AreaType.Dungeon)
        {
          idx = i;
          break;
        }
      }
    }

    WorldMapWidget foundArea = _currentSelectableAreas[idx];
    MoveToArea(foundArea.AreaId);

    // The tutorial event 9110 runs until it is marked completed, and it is delayed so it starts
    // after the area move.
    if (!GameEventManager.Instance.IsCompletedEvent(9110))
    {
      StartCoroutine(DelayedDungeonTutorial());
    }
  }

  private IEnumerator DelayedDungeonTutorial()
  {
    yield return new WaitForSeconds(AreaMoveDuration);
    GameEventManager.Instance.StartEvent(9110, 0.0f, true);
  }

  // 편의를 위해 현재 선택된 영역의 인덱스
  private void ResetSelectableAreaIndex()
  {
    _currentSelectableAreaIndex = 0;
    _currentAreaType = WorldMapWidget.AreaType.Normal;
    for (int i = 0; i < _lastSelectableAreaIndex.Length; i++)
    {
      _lastSelectableAreaIndex[i] = -1;
    }
    ChkNormalArea.isChecked = ChkNormalArea.startsChecked = true;
    ChkDungeonArea.isChecked = ChkDungeonArea.startsChecked = false;
    RemainTimeRoot.SetActive(false);
    RemainBattleCountRoot.SetActive(false);
  }

  /// <summary>
  /// Makes area the current one for the HUD. First the outgoing index is stored under the outgoing
  /// type, which lets ChangeToNormalArea and ChangeToDungeonArea return to it. Then the index, type
  /// and checkboxes are updated, and the event labels are rebuilt.
  /// </summary>
  private void InvalidateCurrentSelectableAreaIndex(WorldMapWidget area)
  {
    _lastSelectableAreaIndex[(int)_currentAreaType] = _currentSelectableAreaIndex;
    _currentSelectableAreaIndex = _currentSelectableAreas.IndexOf(area);
    _currentAreaType = area.Type;
    ChkNormalArea.isChecked = ChkNormalArea.startsChecked = (_currentAreaType == WorldMapWidget.AreaType.Normal);
    ChkDungeonArea.isChecked = ChkDungeonArea.startsChecked = (_currentAreaType == WorldMapWidget.AreaType.Dungeon);

    // The timer coroutine is started and stopped by name, so at most one runs, and only while an
    // open event area is current.
    StopCoroutine("UpdateEventAreaState");

    if (area.IsEventArea)
    {
      StageEventManager.EventAreaReturnParam result = StageEventManager.Instance.IsEventAreaOpened(area.AreaId);
      if (result.isOpened)
      {
        RemainTimeRoot.SetActive(true);
        RemainBattleCountRoot.SetActive(true);
        DungeonClosed.SetActive(false);

        LabelRemainTime.text = TimeUtil.GetRemainTimeString(result.remainedTime, true);
        // A maximum of -1 shows a fixed localized text instead of a count.
        if (result.maxBattleCount == -1)
        {
          LabelRemainBattleCount.text = Localizer.LT("code.worldmapscene.cs.2");
        }
        else
        {
          int executeCount = Session.Instance.teamInfo.GetEventAreaBattleCount(result.eventId, area.AreaId);
          // For example, a maximum of 5 with 2 battles played shows 3 of 5.
          int remainedCount = result.maxBattleCount - executeCount;
          LabelRemainBattleCount.text = string.Format(Localizer.LT("code.worldmapscene.cs.1"),remainedCount,result.maxBattleCount);
        }
        StartCoroutine("UpdateEventAreaState");
      }
      else
      {
        RemainTimeRoot.SetActive(false);
        RemainBattleCountRoot.SetActive(false);
        DungeonClosed.SetActive(true);

        DungeonScheduleSchema schedule = StageEventManager.Instance.FindDungeonSchedule(area.AreaId);
        if (schedule != null)
        {
          // 요일 설정 
          bool isFirst = true;
          string strWeekDay = string.Empty;
          // 127 has all seven bits set (1 << 0 through 1 << 6), so every day matches and one "all"
          // label is used.
          if (ServiceEventWeekDayUtil.hasWeekDay(schedule.weekDay, 127))
          {
            strWeekDay = Localizer.LT("WeekDay_All");
          }
          else
          {
            for (int i = 0; i < 7; i++)
            {
              // For i from 0 to 6, val runs 1, 2, …, 6, then 0, so day bit 0 is listed last.
              var val = (i + 1) % 7;
              if (ServiceEventWeekDayUtil.hasWeekDay(schedule.weekDay, 1 << val))
              {
                if (!isFirst)
                  strWeekDay += ", ";

                strWeekDay += Localizer.LT("WeekDay_" + val);
                isFirst = false;
              }
            }
          }

          string strHourDay = string.Empty;
          // Only even-indexed entries are formatted: four entries give items 0 and 2.
          for (int i = 0; i < schedule.hourlyPlans.Count; i += 2)
          {
            if (i > 0)
              strHourDay += ", ";

            strHourDay += string.Format(Localizer.LT("code.worldmapscene.cs.3"), schedule.hourlyPlans[i]);
          }

          string strOpenTime = string.Format(Localizer.LT("code.worldmapscene.cs.4"), strHourDay);
          LabelDungeonSchedule.text = string.Format("{0}\n{1}", strWeekDay, strOpenTime);
        }
        else
        {
          LabelDungeonSchedule.text = string.Empty;
        }
      }
    }
    else
    {
      RemainTimeRoot.SetActive(false);
      RemainBattleCountRoot.SetActive(false);
      DungeonClosed.SetActive(false);
    }
  }

  /// <summary>
  /// Refreshes the remaining time each second. When the area closes, it closes the area list and
  /// the level panel and clears all point selections. It then re-runs
  /// InvalidateCurrentSelectableAreaIndex, which stops this coroutine by name and shows the closed
  /// schedule.
  /// </summary>
  private IEnumerator UpdateEventAreaState()
  {
    while (true)
    {
      yield return new WaitForSeconds(1.0f);

      StageEventManager.EventAreaReturnParam result = StageEventManager.Instance.IsEventAreaOpened(CurrentArea.AreaId);
      if (result.isOpened)
      {
        LabelRemainTime.text = TimeUtil.GetRemainTimeString(result.remainedTime, true);
      }
      else
      {
        HideAreaList();

        // UI 닫기
        CloseLevelSelect();

        // 선택 해제
        foreach (var p in CurrentArea.Points)
        {
          p.Invalidate();
          p.Unselect();
        }

        InvalidateCurrentSelectableAreaIndex(CurrentArea);
      }
    }
  }

  /// <summary>
  /// Switches the shown area. An unknown id falls back to the first selectable area. The old area
  /// is hidden, then the new one shown; a fast change uses zero durations. After each animation it
  /// quits if a newer change has started. The one-shot selection and focus, the optional unlock
  /// effects and the callback run even when the area didn't change.
  /// </summary>
  private IEnumerator ChangeArea(int areaId, int changeId, bool fast, ChangeAreaCallback callback = null, bool showUnlockEvents = false)
  {
    // Callers pass ++_changeId, so this normally stores the same value; it makes the id passed
    // here the latest one.
    _changeId = changeId;

    int idx = _currentSelectableAreas.FindIndex(delegate(WorldMapWidget w)
        {
          return w.AreaId == areaId;
        }
    );
    if (idx == -1)
    {
      areaId = _currentSelectableAreas[0].AreaId;
    }

    WorldMapWidget prevArea = _currentArea;
    WorldMapWidget nextArea = FindAreaByAreaId(areaId);

    if (nextArea != prevArea)
    {
      _currentArea = null;

      if (prevArea != null)
      {
        prevArea.CancelShow();
      }

      _currentArea = nextArea;
      if (nextArea == null)
      {
        // Keeps the old area when the id isn't found, so _currentArea isn't left null.
        _currentArea = prevArea;
      }

      string areaName = StringResourceManager.localize(string.Format("AreaName_{0}", areaId), false);
      if (nextArea != null)
      {
        // The name is wrapped in NGUI color tags for event and special areas.
        if (nextArea.IsEventArea)
          labelAreaName.text = "[DD0000]" + areaName + "[-]";
        else if (nextArea.IsSpecialArea)
          labelAreaName.text = "[4FD20B]" + areaName + "[-]";
        else
          labelAreaName.text = areaName;
      }
      else
      {
        labelAreaName.text = areaName;
      }

      if (prevArea != null)
      {
        yield return StartCoroutine(prevArea.Hide(fast ? 0.0f : AreaHideDuration));
      }

      if (this._changeId != changeId) { yield break; }

      if (_currentArea != null)
      {
        yield return StartCoroutine(_currentArea.Show(fast ? 0.0f : AreaMoveDuration, fast ? 0.0f : AreaShowDuration));
      }

      if (this._changeId != changeId) { yield break; }
    }

    if (_initialSelectAreaId == areaId)
    {
      // Consumed on first arrival in its area, so later visits to the same area don't reselect.
      Select(FindPointByStageId(_initialSelectStageId));
      _initialSelectAreaId = -1;
      _initialSelectStageId = -1;
    }
    if (_initialFocusAreaId == areaId)
    {
      // Focus here runs inside ChangeArea; because the point's area is now current, it only moves
      // the view.
      Focus(FindPointByStageId(_initialFocusStageId));
      _initialFocusAreaId = -1;
      _initialFocusStageId = -1;
    }

    if (showUnlockEvents)
    {
      yield return StartCoroutine(_currentArea.CheckAndShowStageUnlockEffects());
    }

    if (callback != null)
    {
      callback();
    }
  }

  public delegate void ChangeAreaCallback();

  /// <summary>
  /// Toggles the area list; HideAreaList always closes it.
  /// </summary>
  public void ShowAreaList()
  {
    if (areaListWidget.activeSelf)
    {
      areaListWidget.SetActive(false);
    } 
    else
    {

      areaListWidget.SetActive(true);
    }
  }

  public void HideAreaList()
  {
    areaListWidget.SetActive(false);
  }

  private void MoveToBlackSmith()
  {
    // Each MoveTo method sets which training center menu to open before loading the scene that
    // reads the param.
    TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
    param.MenuType = TrainingCenterMenuType.BlackSmith;
    SceneLoader.Instance.Load(SceneType.TrainingCenter);
  }

  private void MoveToSkillLearn()
  {
    TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
    param.MenuType = TrainingCenterMenuType.SkillLearn;
    SceneLoader.Instance.Load(SceneType.TrainingCenter);
  }
  private void MoveToTrainingCenter()
  {
    TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
    param.MenuType = TrainingCenterMenuType.Remodel;
    SceneLoader.Instance.Load(SceneType.TrainingCenter);
  }
}
