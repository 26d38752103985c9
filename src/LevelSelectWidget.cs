/*
 * Drives the level selection panel for one stage: it fills a grid with pooled level widgets, lets
 * the player pick a level, shows the enemy's strength, and either starts a battle or spends clear
 * cards on the stage. Show sets the mode and labels, then a coroutine waits for the opening tween
 * before building widgets and connecting lines, while a second coroutine checks each second for
 * stage event changes. Clicks on a level widget come back through SelectLevel, and each mode or
 * selection change goes through InvalidateState. Unload returns widgets and lines to the global
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Core;
using static Core.Reward;

public class LevelSelectWidget : MonoBehaviour
{
    /// <summary>
    /// Callback type used by CheckSpace; it is invoked only when the player may go on despite, or
    /// without, a full inventory warning.
    /// </summary>
    public delegate void CheckSpaceCallback();

    public UILabel labelMapName;
    public UIGrid levelList;
    public UIGrid lineList;
    /// <summary>
    /// Alternate grid used instead of levelList when a stage has exactly three levels; lineList3
    /// holds its connecting lines.
    /// </summary>
    public UIGrid levelList3;
    public UIGrid lineList3;
    public TeamInfoGroup myTeamInfo;
    public TeamInfoGroup enemyTeamInfo;
    public GameObject buttonStart;
    public GameObject buttonNoAction;
    public GameObject buttonClearCard;
    public GameObject buttonNoClearCard;
    public UILabel labelCoopModeType;
    public GameObject[] particleEffects;
    public GameObject clearCardInfo;
    public UILabel clearCardInfoDesc;
    public GameObject clearCardMenuRoot;
    // update info
    public UILabel clearCardNum;                   
    public UILabel clearCardEnergyCost1;
    public UILabel clearCardCost1;
    public UILabel clearCardEnergyCost10;
    public UILabel clearCardCost10;
    public UICheckbox chkStateNormal;
    public UICheckbox chkStateClearCard;

    /// <summary>
    /// Area and stage shown by the last Show call; RefreshEventInfo, GoToBattle and
    /// RequestUseClearCard read them later.
    /// </summary>
    private int _areaId;
    private int _stageId;
    private List<LevelWidget> _levelWidgets = new List<LevelWidget>();
    private LevelWidget _selectedLevel;
    /// <summary>
    /// Tick at which the remaining event time was read; UpdateStageEventState subtracts the ticks
    /// elapsed since then from _remainedEventTime.
    /// </summary>
    private long _initialEventTime;
    private long _remainedEventTime;
    /// <summary>
    /// Stage event id sent with battle and clear card requests; empty when no event is running for
    /// this stage.
    /// </summary>
    private string _currentEventId = string.Empty;
    /// <summary>
    /// Starts at -1 so the first comparison with the event manager's revision counts as a change
    /// until RefreshEventInfo records the real value.
    /// </summary>
    private int _lastEventBonusRefreshRevisionId = -1;
    /// <summary>
    /// True while the clear card view is shown; InvalidateState reads it to choose which buttons
    /// and grids are visible.
    /// </summary>
    private bool _isClearCardMode;

    public int StageId { get { return _stageId; } }

    /// <summary>
    /// Opens the panel for a stage and starts the asynchronous build; levelIdx names the level to
    /// preselect once the widgets exist.
    /// </summary>
    public void Show(int areaId, int stageId, int levelIdx)
    {
        _areaId = areaId;
        _stageId = stageId;

        var stageInfo = BalanceManager.getStageTable().findStage(_stageId);
        // An unknown stage leaves the panel in its previous state and starts no coroutine.
        if(stageInfo == null)
        {
            return;
        }


        // The clear card request flag is reset after use, so only the first Show after it is set
        // opens in clear card mode.
        if( SceneParam.Find<WorldMapSceneParam>()
            && SceneParam.Find<WorldMapSceneParam>().ShowClearCardUIFirst)
        {
            // Setting startsChecked as well as isChecked keeps the checkbox at this state if it is
            // re-enabled.
            chkStateNormal.isChecked = chkStateNormal.startsChecked = false;
            chkStateClearCard.isChecked = chkStateClearCard.startsChecked = true;
            _isClearCardMode = true;
            SceneParam.Find<WorldMapSceneParam>().ShowClearCardUIFirst = false;
        }
        else
        {
            chkStateNormal.isChecked = chkStateNormal.startsChecked = true;
            chkStateClearCard.isChecked = chkStateClearCard.startsChecked = false;
            _isClearCardMode = false;
        }

        gameObject.SetActive(true);
        // Unselects the previous level while its widget still exists, before Unload pools it, and
        // refreshes the buttons for an empty selection.
        SelectLevel(null);

        Unload();

        // Scrolls the level list back to its start so a new stage does not open at the previous
        // scroll offset.
        ResetDrag();

        myTeamInfo.labelBattlePower.text = Session.Instance.teamInfo.getBattlePower(Session.Instance.teamInfo.getMainTactics()).ToString();
        myTeamInfo.labelNumMonster.text = string.Format(Localizer.LT("code.levelselectwidget.cs.1"), Session.Instance.teamInfo.makeMainTeam(true).tactics.getCombatantNo());

        labelMapName.text = AdventureDescTool.buildStageName(stageId);


        _levelWidgets.Clear();

        // Dungeon stages do not offer clear cards, so the whole clear card menu is hidden.
        if (StageID.IsDungeon(stageId))
        {
            clearCardMenuRoot.SetActive(false);
        }
        else
        {
            clearCardMenuRoot.SetActive(true);
            clearCardInfoDesc.text = string.Format(Localizer.LT("code.levelselectwidget.cs.9"), labelMapName.text);            
            clearCardNum.text = Session.Instance.teamInfo.clearCard.ToString();
        }
              
        // clearlv info
        Core.LevelInfo levelInfo = stageInfo.levels[stageInfo.levels.Count - 1];
        // Costs are taken from the last level; one use costs its energy and ten uses cost ten
        // times that, e.g. 6 energy shows 6 and 60, with card costs fixed at -1 and -10.
        var needEnergy = levelInfo.decEnergyAmount;
        clearCardEnergyCost1.text = needEnergy.ToString();
        clearCardCost1.text = "-1";
        clearCardEnergyCost10.text = (needEnergy * 10).ToString();
        clearCardCost10.text = "-10";

        // The level widgets are built in this coroutine, so the selection is restored one frame or
        // more after Show returns.
        StartCoroutine(Show_Internal(levelIdx));
        StartCoroutine(UpdateStageEventState());
        RefreshEventInfo();

        // Runs only after the panel and its coroutines are started.
        GameEventManager.Instance.CheckAndRun();
    }

    /// <summary>
    /// Builds the level widgets once the open animation ends; input is blocked for the whole build
    /// so no click reaches a half-built list.
    /// </summary>
    IEnumerator Show_Internal(int levelIdx)
    {
        UIBlocker.Block();

        yield return null;

        TweenScale tween = GetComponent<TweenScale>();
        if (tween != null)
        {
            // Waits for the opening scale tween to finish so the layout is computed at the final
            // size.
            while (tween.enabled)
                yield return null;
        }

        foreach (GameObject particle in particleEffects)
        {
            particle.SetActive(true);
        }

        var stageInfo = BalanceManager.getStageTable().findStage(_stageId);

        Transform parent = levelList.transform;
        UIDraggablePanel draggblePanel = levelList.transform.parent.GetComponent<UIDraggablePanel>();
        // A stage with exactly three levels uses the separate three-level grid and its own
        // draggable panel.
        if (stageInfo.levels.Count == 3)
        {
            parent = levelList3.transform;
            draggblePanel = levelList3.transform.parent.GetComponent<UIDraggablePanel>();
        }
        foreach (Core.LevelInfo levelInfo in stageInfo.levels)
        {
            LevelWidget levelWidget = CreateLevel(stageInfo, levelInfo, parent, draggblePanel);
            _levelWidgets.Add(levelWidget);
        }

        levelList.Reposition();
        if (stageInfo.levels.Count == 3)
            levelList3.Reposition();

        BuildLine();

        // PostLoad runs only after the grids are positioned and the lines built; the widget whose
        // index matches levelIdx becomes the selection, and if none matches the selection stays
        // empty.
        for (int i = 0; i < _levelWidgets.Count; ++i)
        {
            LevelWidget levelWidget = _levelWidgets[i];
            
            levelWidget.PostLoad();
            if (levelWidget.LevelInfo.levelIdx == levelIdx)
            {
                _selectedLevel = levelWidget;
            }
        }

        if (_selectedLevel != null)
        {
            // The unlock effect plays only when the scene parameter reports a pending unlock event
            // for this level.
            if (SceneParam.Instance<WorldMapSceneParam>().CheckLevelUnlockEvent(_stageId, _selectedLevel.LevelInfo.levelIdx, true))
            {
                _selectedLevel.PlayEffect();
            }
        
            // _selectedLevel already points at the target, so SelectLevel first calls Unselect on
            // it and then Select, leaving it selected.
            SelectLevel(_selectedLevel.gameObject);
        }

        UIBlocker.Unblock();

        // A reward info window requested before the panel opened is shown only after input is
        // unblocked.
        if(SceneParam.Instance<WorldMapSceneParam>().ReserveOpenStageRewardInfoWIndow)
        {
            WorldMapScene.Instance.ShowStageRewardInfoWidget();
        }
    }

    public void Hide()
    {
        Unload();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns every level widget and line to the global pool; Clear is called before pooling so a
    /// reused widget carries no leftover presentation.
    /// </summary>
    public void Unload()
    {
        foreach (GameObject particle in particleEffects)
        {
            particle.SetActive(false);
        }

        for(int i = 0; i < _levelWidgets.Count; ++i)
        {
            _levelWidgets[i].Clear();
            GlobalPrefabPool.Instance.Pool(_levelWidgets[i].gameObject);
        }
        _levelWidgets.Clear();

        // The loop ends only when pooling detaches the first child from the line grid, since the
        // child count is read again each pass.
        while (lineList.transform.childCount > 0)
        {
            GlobalPrefabPool.Instance.Pool(lineList.transform.GetChild(0).gameObject);
        }

        while (lineList3.transform.childCount > 0)
        {
            GlobalPrefabPool.Instance.Pool(lineList3.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Only the normal level list's panel is reset; disabling the spring stops any running snap
    /// animation from moving the panel back after the reset.
    /// </summary>
    private void ResetDrag()
    {
        UIDraggablePanel draggablePanel = levelList.transform.parent.GetComponent<UIDraggablePanel>();

        SpringPanel spring = draggablePanel.GetComponent<SpringPanel>();
        if (spring != null)
            spring.enabled = false;

        Vector4 v4 = draggablePanel.panel.clipRange;
        v4.x = 0;
        draggablePanel.panel.clipRange = v4;

        Vector3 v3 = draggablePanel.transform.localPosition;
        v3.x = 0;
        draggablePanel.transform.localPosition = v3;
    }

    /// <summary>
    /// Takes a pooled widget, attaches it under the given grid and binds its click to SelectLevel
    /// on this object.
    /// </summary>
    private LevelWidget CreateLevel(StageInfo stageInfo, LevelInfo levelInfo, Transform parent, UIDraggablePanel draggblePanel)
    {
        StageSchema stageSchema = Session.Instance.teamInfo.findStage(_stageId);
        
        // Display names are one-based, e.g. level index 0 is shown as 1 and its object is named
        // Level_1.
        string levelName = string.Format("{0}", levelInfo.levelIdx + 1);

        GameObject obj = GlobalPrefabPool.Instance.Get("LevelWidget");
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.name = string.Format("Level_{0}", levelName);

        obj.GetComponent<UIDragPanelContents>().draggablePanel = draggblePanel;

        UIButtonMessage uiButtonMessage = obj.GetComponent<UIButtonMessage>();
        if (!uiButtonMessage)
        {
            uiButtonMessage = obj.AddComponent<UIButtonMessage>();
        }

        // The button message calls SelectLevel on this object by name, passing the clicked
        // GameObject, which SelectLevel turns back into a LevelWidget.
        uiButtonMessage.target = gameObject;
        uiButtonMessage.functionName = "SelectLevel";

        LevelWidget levelWidget = obj.GetComponent<LevelWidget>();
        levelWidget.Index = levelInfo.levelIdx;
        levelWidget.labelName.text = levelName;
        levelWidget.Load(stageInfo, levelInfo);
        
        return levelWidget;
    }

    /// <summary>
    /// Adds one line between each pair of adjacent levels, so five levels get four lines and a
    /// single level gets none.
    /// </summary>
    void BuildLine()
    {
        // Chooses the three-level grid by the widget count, matching the grid chosen in
        // Show_Internal.
        if (_levelWidgets.Count == 3) // 3연전의 경우
        {
            if (levelList3.transform.childCount <= 1)
                return;

            for (int i = 0; i < levelList3.transform.childCount - 1; ++i)
            {
                GameObject obj = GlobalPrefabPool.Instance.Get("LineWidget");
                obj.transform.parent = lineList3.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
            }

            lineList3.repositionNow = true;
            return;
        }

        if (levelList.transform.childCount <= 1)
            return;

        for (int i = 0; i < levelList.transform.childCount - 1; ++i)
        {
            GameObject obj = GlobalPrefabPool.Instance.Get("LineWidget");
            obj.transform.parent = lineList.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
        }

        lineList.repositionNow = true;
    }

    /// <summary>
    /// Receives a clicked level object, or null to clear the selection; exactly one widget is
    /// selected afterwards unless obj is null.
    /// </summary>
    void SelectLevel(GameObject obj)
    {
        if (_selectedLevel != null)
        {
            _selectedLevel.Unselect();
        }

        _selectedLevel = obj == null ? null : obj.GetComponent<LevelWidget>();

        if (_selectedLevel != null)
        {
            _selectedLevel.Select();
        }

        InvalidateState();
        
        // The saved cursor moves only to levels the team can enter, so clicking a locked level
        // does not change where the map reopens.
        if (_selectedLevel != null && Session.Instance.teamInfo.canEnterLevel(_stageId, _selectedLevel.LevelInfo.levelIdx))
        {
            LocalSaveData.WorldMapCursor.LevelIdx = _selectedLevel.LevelInfo.levelIdx;
            LocalSaveData.SaveWorldMapCursor();
        }
    }

    /// <summary>
    /// Sets visible buttons, grids and enemy labels from the current mode and selection.
    /// </summary>
    private void InvalidateState()
    {
        if (!_isClearCardMode)
        {
            buttonClearCard.SetActive(false);
            buttonNoClearCard.SetActive(false);
            clearCardInfo.SetActive(false);

            levelList.gameObject.SetActive(true);
            levelList.repositionNow = true;
            lineList.gameObject.SetActive(true);
            lineList.repositionNow = true; 
            levelList3.gameObject.SetActive(true);
            levelList3.repositionNow = true; 
            lineList3.gameObject.SetActive(true);
            lineList3.repositionNow = true; 

            // With no selection or a locked level the enemy data is hidden and the start button is
            // replaced by an inactive one.
            if (_selectedLevel == null || _selectedLevel.IsLocked)
            {
                enemyTeamInfo.labelBattlePower.text = "?";
                enemyTeamInfo.labelNumMonster.text = "?";
                buttonStart.SetActive(false);
                buttonNoAction.SetActive(true);
            }
            else
            {
                int battlePower;
                int numMonsters;

                // getBattlePower returns the power and fills numMonsters through its out
                // parameter.
                battlePower = BalanceManager.getStageTable().getBattlePower(_selectedLevel.StageInfo.stageId, _selectedLevel.LevelInfo.levelIdx, out numMonsters);

                enemyTeamInfo.labelBattlePower.text = battlePower.ToString();
                enemyTeamInfo.labelNumMonster.text = string.Format(Localizer.LT("code.levelselectwidget.cs.1"), numMonsters);
                buttonStart.SetActive(true);
                buttonNoAction.SetActive(false);
            }
        }
        else
        {
            enemyTeamInfo.labelBattlePower.text = "-";
            enemyTeamInfo.labelNumMonster.text = "-";
            buttonStart.SetActive(false);
            buttonNoAction.SetActive(false);

            levelList.gameObject.SetActive(false);
            lineList.gameObject.SetActive(false);
            levelList3.gameObject.SetActive(false);
            lineList3.gameObject.SetActive(false);


            // Clear cards may be used only on a stage that has been cleared with an average rank
            // of at least 3; e.g. an average of 2 shows the disabled button, and a missing stage
            // record does not block it.
            bool notEnought = Session.Instance.teamInfo.clearCard <= 0;
            bool notCleared = !Session.Instance.teamInfo.isClearedStage(_stageId);
            bool notA = false;
            StageSchema stageSchema = Session.Instance.teamInfo.findStage(_stageId);
            if(stageSchema != null)
            {
                if(stageSchema.getAverageRank() < 3)
                {
                    notA = true;
                }
            }

            if( notCleared
                || notA)
            {
                buttonClearCard.SetActive(false);
                buttonNoClearCard.SetActive(true);
            }
            else
            {
                buttonClearCard.SetActive(true);
                buttonNoClearCard.SetActive(false);
            }
            clearCardInfo.SetActive(true);
        }
    }

    /// <summary>
    /// Shows a warning when monster storage or the item inventory is full; the monster warning wins
    /// when both are full. On Yes the monster case opens team management instead of going on, the
    /// item case goes on, and Ignore goes on in both cases. With no warning the callback runs at
    /// once.
    /// </summary>
    public static void CheckSpace(CheckSpaceCallback callback)
    {
        bool monsterWarning = Session.Instance.teamInfo.isFullNumMonsters();
        bool itemWarning = Session.Instance.teamInfo.isFullNumItems();

        string msgKey = string.Empty;
        if (monsterWarning)
            msgKey = "Msg_FullMonsterWarning";
        else if (itemWarning)
            msgKey = "Msg_FullInventoryWarning2";

        if (!string.IsNullOrEmpty(msgKey))
        {
            DialogWidget dialog = DialogWidget.Show();
            dialog.Begin(StringResourceManager.localize(msgKey), (result) =>
            {
                if (result == DialogResult.Yes)
                {
                    if (monsterWarning)
                    {
                        TeamInfoSceneParam scene = SceneParam.NewInstance<TeamInfoSceneParam>();
                        scene.DefaultMenuType = TeamInfoScene.MenuType.Upgrade;
                        scene.InitialTeamSkillSelection = TeamSkillType.Managing;
                        SceneLoader.Instance.Load(SceneType.TeamInfo);
                    }
                    else
                        callback();
                }
                else if (result == DialogResult.Ignore)
                {
                    callback();
                }
            }, null);
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Entry point for the start button; the battle starts only after the space check lets it go
    /// on.
    /// </summary>
    void StartBattle()
    {
        if (_selectedLevel == null)
            return;

        CheckSpace(delegate()
        {
            GoToBattle();
        });
    }

    /// <summary>
    /// Checks the selection again because the space dialog can be answered after the selection
    /// changed.
    /// </summary>
    private void GoToBattle()
    {
        if (_selectedLevel == null)
        {
            return;
        }

        bool isEventArea = false;
		int eventAreaId = 0;
        // If the map point or area cannot be found the battle starts as a normal one with area id
        // 0.
        WorldMapPointWidget wmPointWidget = WorldMapScene.Instance.FindPointByStageId(_selectedLevel.StageInfo.stageId);
        if(wmPointWidget != null)
        {
            WorldMapWidget wmWidget = WorldMapScene.Instance.FindAreaByAreaId(wmPointWidget.AreaId);
            if(wmWidget != null)
            {
                isEventArea = wmWidget.IsEventArea;
				eventAreaId = wmWidget.AreaId;

                if(isEventArea)
                {
					var ret = StageEventManager.Instance.IsEventAreaOpened(eventAreaId);
                    if(ret.isOpened)
                    {
                        // A maximum of -1 means no battle limit; otherwise, e.g. with a maximum of
                        // 5, the fifth finished battle blocks a sixth.
                        if(ret.maxBattleCount != -1)
                        {
                            int currentBattleCount = Session.Instance.teamInfo.GetEventAreaBattleCount(ret.eventId, eventAreaId);
                            if(currentBattleCount >= ret.maxBattleCount)
                            {
                                NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.6"), NoticeWindow.NoticeType.Error);
                                return;
                            }
                        }
                    }
                    else
                    {
                        NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.7"), NoticeWindow.NoticeType.Error);
                        return;
                    }
                }
            }
        }



        var worldMapSceneParam = SceneParam.Find<WorldMapSceneParam>();
        if (worldMapSceneParam)
        {
            worldMapSceneParam.ClearMarkedStages();
        }

        UISoundPack.Instance.PlaySound(UISoundType.AdventureAccept);
        AdventureBattleSceneParam param = SceneParam.NewInstance<AdventureBattleSceneParam>();
        param.name = "BattleSceneParam_PvE";
        param.IsEventArea = isEventArea;
        param.AreaId = eventAreaId;
        param.StageId = _selectedLevel.StageInfo.stageId;
        param.LevelIdx = _selectedLevel.LevelInfo.levelIdx;
        param.StageEventId = _currentEventId;

		GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(param);
		// The panel's widgets are released right after the battle request is sent.
		Unload();
    }

    /// <summary>
    /// Polls once per second for two reasons to refresh: the event's remaining time has run out, or
    /// the event manager's revision has changed.
    /// </summary>
    private IEnumerator UpdateStageEventState()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            bool invalidate = false;
            if (_remainedEventTime > 0L)
            {
                // Remaining time is the stored remainder minus ticks elapsed since it was read,
                // e.g. 3000 stored at tick 1000 leaves 0 at tick 4000 and triggers a refresh.
                var remain = _remainedEventTime - (TimeUtil.GetCurrentTick() - _initialEventTime);
                if (remain <= 0L)
                {
                    invalidate = true;
                    // Zeroing the remainder stops the expiry check from firing again each second.
                    _remainedEventTime = 0L;
                }
            }

            if (StageEventManager.Instance.RefreshRevisionId != _lastEventBonusRefreshRevisionId)
            {
                invalidate = true;
                _lastEventBonusRefreshRevisionId = StageEventManager.Instance.RefreshRevisionId;
            }

            if (invalidate == false)
                continue;

            RefreshEventInfo();
        }
    }

    /// <summary>
    /// Clears the event state, then fills it only when the manager returns an event for this stage
    /// with time left.
    /// </summary>
    private void RefreshEventInfo()
    {
        _initialEventTime = 0L;
        _remainedEventTime = 0L;
        _currentEventId = string.Empty;
        long remainTime;
        ServiceEventScheduleSchema schema = StageEventManager.Instance.GetStageEventInfoByStageId(_stageId, out remainTime, _areaId);
        if (schema != null && remainTime > 0)
        {
            _initialEventTime = TimeUtil.GetCurrentTick();
            _remainedEventTime = remainTime;
            _currentEventId = schema._id;
        }

        // Recording the revision here keeps the poll loop from refreshing again for a change
        // already applied.
        _lastEventBonusRefreshRevisionId = StageEventManager.Instance.RefreshRevisionId;
    }

    // update with button
    private void ChangeToNormalMode()
    {
        _isClearCardMode = false;
        InvalidateState();
    }
    private void ChangeToClearCardMode()
    {
        _isClearCardMode = true;
        InvalidateState();
    }

    
    /// <summary>
    /// Sends the clear card request for the current stage; if the area widget is not found nothing
    /// is sent.
    /// </summary>
    private void RequestUseClearCard()
    {
        WorldMapWidget areaWidget = WorldMapScene.Instance.FindAreaByAreaId(_areaId);
        if(areaWidget == null)
        {
            return;
        }



        GameClient.Instance.UseClearCard(areaWidget.IsEventArea, _areaId, _stageId, _currentEventId, false, delegate(ResponseType responseType, LitJson.JsonData response)
        {
            if (responseType == ResponseType.OK)
            {
                var useClearCardReport = SceneParam.Instance<BattleReportSceneParams>();
                useClearCardReport.battleType = Core.BattleType.UseClearCard;
                useClearCardReport.nextScene = SceneType.WorldMap;

                // The team info is copied through a JSON round trip before rewards are applied, so
                // the report keeps a separate snapshot.
                useClearCardReport.useClearCardReport.teamInfo = Serialize.deserializeFromJson<MonsterTeamScheme>(Serialize.serializeToJson(Session.Instance.teamInfo));

                int randSeed = (int)response["randSeed"];
                {
                    long curTick = (long)response["curTick"];

                    TimeManager.Instance.SyncTick(curTick);
                }

                {
                    int curEnergy = (int)response["curEnergy"];
                    long lastUseEnergyTime = (long)response["lastUseEnergyTime"];

                    Session.Instance.teamInfo.curEnergy = curEnergy;
                    Session.Instance.teamInfo.lastUseEnergyTime = lastUseEnergyTime;
                }

                {
                    int newClearCard = (int)response["newClearCard"];
                    Session.Instance.teamInfo.clearCard = newClearCard;
                }

                InfoBar.Refresh();

                RewardInfo rewardInfo = new RewardInfo();
                List<MonsterReward> monsterRewards = new List<MonsterReward>();
                List<ItemSchema> addedItems = new List<ItemSchema>();
                List<int> unlocks = null;

                // Each reward part is optional in the response; missing parts leave an empty
                // reward, empty lists and no unlocks.
                if (response.Contains("rewardInfo"))
                {
                    rewardInfo = Serialize.deserializeFromJson<RewardInfo>(response["rewardInfo"]);
                }

                if (response.Contains("monsterRewards"))
                {
                    monsterRewards = MonsterReward.CreateList(response["monsterRewards"]);
                }
                if (response.Contains("addedItems"))
                {
                    addedItems = Serialize.deserializeListFromJson<ItemSchema>(response["addedItems"]);
                }
                if (response.Contains("unlocks"))
                {
                    unlocks = Serialize.deserializeListFromJson<Int32>(response["unlocks"]);
                }

                if (unlocks != null)
                {
                    foreach (int unlockId in unlocks)
                    {
                        Session.Instance.teamInfo.unlock.Add(unlockId);
                    }
                }
            
                useClearCardReport.useClearCardReport.rewardInfo = rewardInfo;

                Session.Instance.applyBattleReward(useClearCardReport.useClearCardReport.rewardInfo);
                Session.Instance.applyMonsterRewards(randSeed, monsterRewards, useClearCardReport.rewardMonsterIds);
                // The item list stored in the report is replaced by what applyItemRewards returns.
                useClearCardReport.useClearCardReport.rewardInfo.items = Session.Instance.applyItemRewards(addedItems);

                SceneLoader.Instance.Load(SceneType.BattleReport, null);
                // The callback returns true when the response was handled and false for any other
                // response type.
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Checks the card count first, then the space check, then asks for confirmation before sending
    /// the request.
    /// </summary>
    private void UseClearCard1()
    {
        if(Session.Instance.teamInfo.clearCard <= 0)
        {
            NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.10"), NoticeWindow.NoticeType.Error);
            return;
        }

        CheckSpace(delegate ()
        {
            MessageWindow.Show(Localizer.LT("code.levelselectwidget.cs.8"), delegate (MessageWindowResultType result)
            {
                if (result == MessageWindowResultType.Yes)
                {
                    RequestUseClearCard();                    
                }
            });
        });
    }

    /// <summary>
    /// Shows an error notice and sends no request.
    /// </summary>
    private void UseClearCard10()
    {
        NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.11"), NoticeWindow.NoticeType.Error);
    }
}
