/*
 * Drives the post-battle result screen: it reads the battle outcome from BattleReportSceneParams,
 * plays win or defeat audio, and shows result widgets and buttons in steps. OnPreLoad runs Init
 * and then calls Move(0). For an Adventure battle that is not in skip mode, it first waits for the
 * server's leave-battle reply. Widget completion callbacks and MoveNext move the flow forward.
 * Back, Replay and Retry leave the screen, either for the scene stored in the params or for a new
 * battle. _step and _animationDone are shared state: they decide which widgets and buttons are
 * visible whenever Move redraws the screen.
 */
using UnityEngine;
using Core;

public class BattleReportScene : UnifiedSceneBase {
    /// <summary>
    /// Cached by the Instance getter after the first successful lookup. It stays null while no
    /// BattleReportScene exists in the loaded scenes.
    /// </summary>
    private static BattleReportScene _instance;

    public GameObject rewardBG;
    public BattleRewardWidget rewardWidget;
    public UseClearCardRewardWidget useClearCardRewardWidget;
    public MonsterRewardResultListWidget monsterRewardListWidget;
    public BattleDetailResultWidget detailResultWidget;
    public BattleReportScoreWidget battleScoreWidget;
    public RaidBattleResultWidget raidResultWidget;
    public GameObject noBattleScoreWidget;
    public GameObject buttonShowDetail;
    public GameObject buttonNext;
    public GameObject buttonExit;
    public GameObject buttonReplay;
    public GameObject buttonRetry;
    public GameObject nothing;
    public AudioClip[] music;

    /// <summary>
    /// Current report page: 0 is the per-battle-type result view and 1 is the monster reward list.
    /// Move stores whatever step it is given here.
    /// </summary>
    private int _step = 0;
    private bool _init;
    /// <summary>
    /// Stays false while a result animation is still playing, and Move hides the navigation buttons
    /// while it is false. The widget Done callbacks set it to true, and so does a repeated Init.
    /// </summary>
    private bool _animationDone = false;
    /// <summary>
    /// Set just before this scene hands off to another scene in Back or Retry, so OnClose destroys
    /// the object. Replay leaves it false, so the scene object survives that hand-off.
    /// </summary>
    private bool _destroyScene = false;

    public BattleReportScene() {
    }

    public override SceneType SceneType {
        get { return global::SceneType.BattleReport; }
    }

    /// <summary>
    /// Lazy singleton lookup. If no instance is found, FindObjectOfType returns null and the next
    /// access searches again.
    /// </summary>
    public static BattleReportScene Instance {
        get {
            if (_instance != null) {
                return _instance;
            }

            _instance = (BattleReportScene) FindObjectOfType(typeof(BattleReportScene));
            return _instance;
        }
    }

    /// <summary>
    /// The first call resets the detail and monster reward widgets. Any later call on the same
    /// instance skips them and sets _animationDone instead, so Move shows the final button layout
    /// at once rather than waiting for an animation.
    /// </summary>
    private void Init() {
        if (_init) {
            _animationDone = true;
            return;
        }
        _init = true;

        detailResultWidget.Invalidate();
        monsterRewardListWidget.Invalidate();
    }

    /// <summary>
    /// music[0] is the victory track and music[1] is the defeat track. The defeat voice is played
    /// as well, and it also plays for every battle type that isWin does not treat as a win.
    /// </summary>
    protected override void OnPreLoad() {
        Init();
        if (isWin()) {
            SoundPlayer.Instance.PlayMusic(music[0]);
        }
        else {
            SoundPlayer.Instance.PlayMusic(music[1]);
            RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.Defeat);
        }

        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        // For an Adventure battle the report only appears after the server confirms the player has
        // left the battle. If the reply is not OK, Move is never called and the screen stays
        // unpopulated. Replay sets skipMode, which skips this call when the report is shown again.
        if (param.battleType == BattleType.Adventure && !param.skipMode) {
            GameClient.Instance.LeaveAdventureBattle(delegate(ResponseType responseType, LitJson.JsonData data) {
                if (responseType == ResponseType.OK) {
                    Move(_step);
                    return true;
                }
                return false;
            });
        }
        else {
            Move(_step);
        }
    }

    protected override void OnPostLoad() {
    }

    /// <summary>
    /// The scene object is destroyed only if a hand-off set _destroyScene; otherwise the object is
    /// kept.
    /// </summary>
    protected override void OnClose() {
        if (_destroyScene)
            Destroy(gameObject);
    }

    /// <summary>
    /// Only Adventure and Colosseum results can count as wins, and only when winTeamFlag is 0,
    /// meaning the team added as team 0 won. Every other battle type returns false.
    /// </summary>
    private bool isWin() {
        bool isWin = false;
        BattleReportSceneParams param = SceneParam.Instance<BattleReportSceneParams>();
        switch (param.battleType) {
            case BattleType.Adventure:
                isWin = (param.adventureReport.historyInfo.matchRecord.winTeamFlag == 0);
                break;
            case BattleType.Colosseum:
                isWin = (param.colosseumReport.historyInfo.matchRecord.winTeamFlag == 0);
                break;
        }
        return isWin;
    }

    /// <summary>
    /// Detail mode hides all reward and score widgets and the Next, Replay and detail buttons, then
    /// shows only the detail widget and Exit. While the detail widget is active, Back calls
    /// Move(_step) to restore the previous page.
    /// </summary>
    private void ShowDetailResult() {
        raidResultWidget.Hide();
        battleScoreWidget.gameObject.SetActive(false);
        buttonReplay.SetActive(false);
        buttonExit.SetActive(true);
        nothing.SetActive(false);
        rewardBG.SetActive(false);
        buttonNext.SetActive(false);
        buttonShowDetail.SetActive(false);
        rewardWidget.gameObject.SetActive(false);
        useClearCardRewardWidget.gameObject.SetActive(false);
        monsterRewardListWidget.gameObject.SetActive(false);
        detailResultWidget.gameObject.SetActive(true);
        ShowRetryButton();
    }

    /// <summary>
    /// An Adventure battle always gets a retry button. A Colosseum battle gets one only after a
    /// loss. The two cases use different localized labels, and any other battle type, or a missing
    /// param, hides the button.
    /// </summary>
    private void ShowRetryButton() {
        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        if (param != null && param.battleType == BattleType.Adventure) {
            buttonRetry.SetActive(true);
            buttonRetry.GetComponentInChildren<UILabel>().text = Localizer.LT("code.battlereportscene.cs.1");
        }
        else if (param != null && param.battleType == BattleType.Colosseum && !isWin()) {
            buttonRetry.SetActive(true);
            buttonRetry.GetComponentInChildren<UILabel>().text = Localizer.LT("code.battlereportscene.cs.2");
        }
        else {
            buttonRetry.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the Adventure reward animation finishes. It shows Next, which leads to step 1,
    /// together with the detail and replay buttons. It marks the animation as done so a later Move
    /// keeps these buttons visible.
    /// </summary>
    public void OnBattleRewardWidgetDone() {
        buttonReplay.SetActive(CanEnterReplayMode());
        buttonNext.SetActive(true);
        buttonShowDetail.SetActive(true);
        _animationDone = true;
    }

    /// <summary>
    /// Called when the score animation finishes for the Survival, Colosseum and WorldBoss layouts.
    /// These battles have no step 1, so Exit is shown instead of Next.
    /// </summary>
    public void OnBattleScoreWidgetDone() {
        buttonReplay.SetActive(CanEnterReplayMode());
        buttonExit.SetActive(true);
        buttonShowDetail.SetActive(true);
        ShowRetryButton();
        _animationDone = true;
    }

    /// <summary>
    /// Called when the clear-card reward animation finishes. Only Exit is shown, and replay and
    /// detail stay hidden for this battle type.
    /// </summary>
    public void OnUseClearCardRewardWidgetDone() {
        buttonExit.SetActive(true);
        _animationDone = true;
    }

    /// <summary>
    /// Only the Next button leads here, and Move handles only steps 0 and 1. Pressing it again from
    /// step 1 would store step 2, which changes no widgets.
    /// </summary>
    public void MoveNext() {
        _step++;
        Move(_step);
    }

    /// <summary>
    /// Redraws the screen for a step. If the report param is missing, nothing changes, not even
    /// _step. For each battle type, the button set depends on _animationDone: while the animation
    /// is pending every button is hidden, and afterwards the final layout is shown.
    /// </summary>
    private void Move(int step) {
        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        if (param == null)
            return;
        switch (step) {
            case 0:
                rewardBG.SetActive(true);
                detailResultWidget.gameObject.SetActive(false);
                switch (param.battleType) {
                    case BattleType.Survival:
                    case BattleType.Colosseum:
                    case BattleType.WorldBoss:
                        nothing.SetActive(false);
                        rewardWidget.gameObject.SetActive(false);
                        battleScoreWidget.gameObject.SetActive(true);
                        battleScoreWidget.Show();

                        // Until OnBattleScoreWidgetDone runs, every navigation button stays
                        // hidden. After that, Exit replaces Next because score-based battles have
                        // no monster reward page.
                        if (!_animationDone) {
                            buttonReplay.SetActive(false);
                            buttonNext.SetActive(false);
                            buttonShowDetail.SetActive(false);
                            buttonExit.SetActive(false);
                        }
                        else {
                            buttonReplay.SetActive(CanEnterReplayMode());
                            buttonShowDetail.SetActive(true);
                            buttonNext.SetActive(false);
                            buttonExit.SetActive(true);
                        }
                        break;
                    case BattleType.Raid:
                        // CanEnterReplayMode returns false for Raid, so once the animation is done
                        // the Replay button here is always hidden.
                        raidResultWidget.Show();
                        if (!_animationDone) {
                            buttonReplay.SetActive(false);
                            buttonNext.SetActive(false);
                            buttonShowDetail.SetActive(false);
                            buttonExit.SetActive(false);
                        }
                        else {
                            buttonReplay.SetActive(CanEnterReplayMode());
                            buttonShowDetail.SetActive(true);
                            buttonNext.SetActive(false);
                            buttonExit.SetActive(true);
                        }
                        break;
                    // Clear-card results never offer replay or detail. When the animation is done,
                    // only Exit is shown.
                    case BattleType.UseClearCard:
                        useClearCardRewardWidget.gameObject.SetActive(true);
                        if (!_animationDone) {
                            buttonReplay.SetActive(false);
                            buttonNext.SetActive(false);
                            buttonShowDetail.SetActive(false);
                            buttonExit.SetActive(false);
                        }
                        else {
                            buttonReplay.SetActive(false);
                            buttonShowDetail.SetActive(false);
                            buttonNext.SetActive(false);
                            buttonExit.SetActive(true);
                        }
                        break;
                    // Covers Adventure and every type not listed above, including the test types.
                    // Because rewardInfo is non-null only for Adventure, any other type shows the
                    // "nothing" panel. A lost Adventure battle shows it as well, since winTeamFlag
                    // is not 0.
                    default:
                        if (param.rewardInfo == null || param.historyInfo == null || param.historyInfo.matchRecord.winTeamFlag != 0) {
                            nothing.SetActive(true);
                            rewardWidget.gameObject.SetActive(false);
                            battleScoreWidget.gameObject.SetActive(false);
                        } else {
                            nothing.SetActive(false);
                            rewardWidget.gameObject.SetActive(true);
                            battleScoreWidget.gameObject.SetActive(false);
                        }
                        // Only a win has a reward animation to wait for, so a loss shows its
                        // buttons at once. For example, an Adventure win on first load hides every
                        // button, then OnBattleRewardWidgetDone shows Next. A loss immediately
                        // shows Exit, Detail and Retry.
                        if (isWin() && !_animationDone) {
                            buttonReplay.SetActive(false);
                            buttonNext.SetActive(false);
                            buttonShowDetail.SetActive(false);
                            buttonExit.SetActive(false);
                        } else {
                            buttonReplay.SetActive(CanEnterReplayMode());
                            buttonShowDetail.SetActive(true);
                            if (isWin()) {
                                buttonNext.SetActive(true);
                                buttonExit.SetActive(false);
                            }
                            else {
                                buttonNext.SetActive(false);
                                buttonExit.SetActive(true);
                            }
                            ShowRetryButton();
                        }
                        break;
                }
                break;
            // The monster reward list is the last page, so Next is hidden and Exit is shown.
            case 1:
                rewardBG.SetActive(true);
                detailResultWidget.gameObject.SetActive(false);
                rewardWidget.gameObject.SetActive(false);
                monsterRewardListWidget.gameObject.SetActive(true);

                buttonReplay.SetActive(CanEnterReplayMode());
                buttonNext.SetActive(false);
                buttonShowDetail.SetActive(true);
                buttonExit.SetActive(true);
                ShowRetryButton();
                break;
        }
        _step = step;
    }

    /// <summary>
    /// When the detail overlay is open, Back returns to the current step instead of leaving.
    /// Otherwise it disposes of the battle param and the report param, then loads param.nextScene.
    /// If the report param is gone, it loads Camp.
    /// </summary>
    public void Back() {
        if (detailResultWidget.gameObject.activeSelf) {
            Move(_step);
        } else {
            BattleSceneParam battleParam = SceneParam.Find<BattleSceneParam>();
            if (battleParam != null) {
                // destroyHandle runs before the GameObject is destroyed, so the battle param can
                // release what it holds while it is still alive.
                battleParam.destroyHandle();
                Destroy(battleParam.gameObject);
            }

            BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
            SceneType sceneType = SceneType.Camp;
            if (param != null) {
                sceneType = param.nextScene;

                // 전투 결과 확인을 아직 안했지만 구매제안을 나중에 보기를 누른 경우, 다시 모험세상으로 갈 때 구매제안을 다시 보여준다
                if (param.battleType == BattleType.Adventure && sceneType == SceneType.WorldMap && !isWin() && !LocalSaveData.DontShowGuideToTheVictoryToday) {
                    WorldMapSceneParam worldMapSceneParam = SceneParam.Find<WorldMapSceneParam>();
                    if (worldMapSceneParam != null) {
                        worldMapSceneParam.ShowGuideToTheVictory = true;
                    }
                }
                // 클리어 카드 리워드를 확인하고 나가기 했을 때만 모험세상으로 갈 때 클리어 카드 창을 보여준다
                if (param.battleType == BattleType.UseClearCard && sceneType == SceneType.WorldMap) {
                    WorldMapSceneParam worldMapSceneParam = SceneParam.Find<WorldMapSceneParam>();
                    if (worldMapSceneParam != null) {
                        worldMapSceneParam.ShowClearCardUIFirst = true;
                    }
                }
                // The report param is destroyed only after nextScene and the battle outcome have
                // been read from it.
                Destroy(param.gameObject);
            }

            // Set before Load so that OnClose, which runs during the scene change, destroys this
            // scene object.
            _destroyScene = true;
            SceneLoader.Instance.Load(sceneType, null);
        }
    }

    /// <summary>
    /// Marks the report param with skipMode, which skips the Adventure leave call when the report
    /// is shown again. It marks the existing battle param as a replay and sends that same param
    /// back to the battle scene.
    /// </summary>
    private void Replay() {
        SceneParam.Find<BattleReportSceneParams>().skipMode = true;
        SceneParam.Find<BattleSceneParam>().replayMode = true;
        GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(SceneParam.Find<BattleSceneParam>());
    }

    /// <summary>
    /// Builds a fresh battle param from the previous battle's identifiers and starts a new battle.
    /// It returns without doing anything if no battle param exists. Adventure retries always go
    /// through the space check, and Colosseum retries are allowed only after a loss.
    /// </summary>
    private void Retry() {
        BattleSceneParam prevBattleParam = SceneParam.Find<BattleSceneParam>();
        if (!prevBattleParam)
            return;
        if (SceneParam.Find<BattleReportSceneParams>().battleType == BattleType.Adventure) {
            LevelSelectWidget.CheckSpace(delegate() {
                // If the previous param is not an AdventureBattleSceneParam, the callback does
                // nothing.
                AdventureBattleSceneParam param = prevBattleParam as AdventureBattleSceneParam;
                if (param != null) {
                    bool isEvent = param.IsEventArea;
                    int areaId = param.AreaId;
                    int stageId = param.StageId;
                    int lvIdx = param.LevelIdx;
                    string stageEventId = param.StageEventId;

                    // 이벤트 지역 도전 회수 검사
                    if (isEvent) {
                        StageEventManager.EventAreaReturnParam eventParam = StageEventManager.Instance.IsEventAreaOpened(areaId);
                        if (eventParam.isOpened) {
                            // A maxBattleCount of -1 skips the limit check. Otherwise, for
                            // example, with a maximum of 3 and 3 battles already fought, the retry
                            // is refused with an error notice. A closed event area is always
                            // refused.
                            if (eventParam.maxBattleCount != -1) {
                                int eventAreaBattleCount = Session.Instance.teamInfo.GetEventAreaBattleCount(eventParam.eventId, areaId);
                                if (eventAreaBattleCount >= eventParam.maxBattleCount) {
                                    NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.6"), NoticeWindow.NoticeType.Error);
                                    return;
                                }
                            }
                        } else {
                            NoticeWindow.Show(Localizer.LT("code.levelselectwidget.cs.7"), NoticeWindow.NoticeType.Error);
                            return;
                        }
                    }

                    // A new param instance is built so the retry starts from clean state. It
                    // carries only the stage location and event identifiers from the previous
                    // battle.
                    AdventureBattleSceneParam advBattleParam = SceneParam.NewInstance<AdventureBattleSceneParam>();
                    advBattleParam.IsEventArea = isEvent;
                    advBattleParam.AreaId = areaId;
                    advBattleParam.StageId = stageId;
                    advBattleParam.LevelIdx = lvIdx;
                    advBattleParam.StageEventId = stageEventId;
                    _destroyScene = true;
                    GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(advBattleParam);
                }
            });
        }
        else if (SceneParam.Find<BattleReportSceneParams>().battleType == BattleType.Colosseum && !isWin()) {
            ColosseumBattleSceneParam param = prevBattleParam as ColosseumBattleSceneParam;
            if (param != null) {
                string colosseumUid = param.ColosseumUid;
                string targetName = param.TargetTeamName;
                MonsterTeamScheme targetScheme = param.blueScheme;
                ColosseumBattleSceneParam colBattleParam = SceneParam.NewInstance<ColosseumBattleSceneParam>();
                colBattleParam.ColosseumUid = colosseumUid;
                colBattleParam.TargetTeamName = targetName;
                colBattleParam.blueScheme = targetScheme;
                // Rechallenge marks the request as a repeat attempt against the same opponent,
                // whose team scheme is copied from the previous battle.
                colBattleParam.Rechallenge = true;
                _destroyScene = true;
                GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(colBattleParam);
            }
        }
    }

    /// <summary>
    /// Raid is the only type that disables replay; replay is allowed whenever the param is missing.
    /// </summary>
    private bool CanEnterReplayMode() {
        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        if (param != null && param.battleType == BattleType.Raid) {
            // replay mode 에서 보상재계산을 하지 않기 때문에 임시로 레이드에서는 리플레이를 막는다 ?!
            return false;
        }
        return true;
    }
}
