/*
 * Shows the transcend screen for the selected main monster and runs transcend requests for it.
 * OnEnable calls Invalidate, which reads the selected monster from the training-center scene
 * parameters and passes it to OnSelectMonster. OnSelectMonster stores the monster, looks up the
 * cost for its current max level, and switches the labels, buttons, state objects, cost model and
 * required-material panel on or off. AutoTranscend then sends one request per material monster in
 * turn, using the stored monster. Each successful response overwrites the session gold and the
 * monster's max level and transcend exp. The select methods load other scenes after filling a
 * SceneParam object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

public class MonsterTranscendWidget : TrainingCenterMenuContextBase
{
    #region exposed members

    public MonsterInfoWidget MonsterInfo;
    public UILabel LabelCurMaxLv;
    public UILabel LabelNextMaxLv;
    public UILabel LabelIncMaxLv;
    public GameObject CostGrade;
    public ModelViewer CostViewer;
    public GameObject ButtonAction;
    public GameObject ButtonNoAction;
    public UILabel labelExp;
    public UISlider sliderExp;

    public GameObject StateNoReq;
    public GameObject StateCantDo;
    public GameObject StateCanDo;

    // 주요 재료 몬스터 정보 표시
    public MonsterTranscendReqInfoWidget ReqInfo;

    #endregion

    #region properties

    public static MonsterTranscendWidget Instance
    {
        // Searches the scene with FindObjectOfType on every access instead of caching, and gives
        // null when no active instance exists.
        get { return UnityEngine.Object.FindObjectOfType(typeof(MonsterTranscendWidget)) as MonsterTranscendWidget; }
    }

    #endregion

    #region local variables

    /// <summary>
    /// Only OnSelectMonster sets this. AutoTranscend and SelectOfferingMonster read it, so
    /// Invalidate must have run before they are used.
    /// </summary>
    MonsterInfo _monsterInfo = null; // 승급하려는 메인 몬스터

    #endregion

    #region interface for unity engine

    /// <summary>
    /// Runs on every activation, so the panel picks up a main monster chosen in the selection scene
    /// after returning from it.
    /// </summary>
    void OnEnable()
    {
        Invalidate();
    }

    #endregion

    #region implements override member of menu context

    public override void SelectMainMonster()
    {
        // "승급하려는 몬스터 선택" 버튼 이벤트에서 호출됩니다
        SelectTrainingMonsterSceneParams param = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
        param.SelectType = SelectTrainingMonsterType.MainMonster;
        param.Filter = null;
        SceneLoader.Instance.Load(SceneType.SelectTrainingMonster, null);
    }

    public override void Invalidate()
    {
        var param = SceneParam.Instance<TrainingCenterSceneParams>();
        // The selected monster may be null; OnSelectMonster handles that case with its last
        // branch.
        OnSelectMonster(param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster));
    }

    #endregion

    #region select material monster

    /// <summary>
    /// 강화하려는 메인 몬스터를 선택함
    /// </summary>
    /// <param name="info">선택된 몬스터의 정보</param>
    void OnSelectMonster(MonsterInfo info)
    {
        // set to local
        _monsterInfo = info;

        // show selected monster
        MonsterInfo.Set(_monsterInfo, false);

        // cost (if null, can't transcend)
        if (_monsterInfo != null)
        {
            // The cost entry is keyed by the monster's current max level; a null result means that
            // level has no next transcend step.
            var costInfo =
                BalanceManager.getMonsterParameter().getTranscendCostInfo(_monsterInfo.maxLevel);

            // Both a cost entry and the balance table's required grade are needed before the
            // action button and StateCanDo are shown.
            if (costInfo != null && info.grade >= BalanceManager.getMonsterParameter().transcendInfo.reqGrade)
            {
                // set label and button
                LabelCurMaxLv.text = _monsterInfo.maxLevel.ToString();
                LabelNextMaxLv.text = costInfo.maxLevel.ToString();
                // The localized format gets the gain in max level: with a current max of 50 and a
                // next max of 60 it receives 10.
                LabelIncMaxLv.text = String.Format(Localizer.LT("code.monstertranscendwidget.cs.1"),
                                                    (costInfo.maxLevel - _monsterInfo.maxLevel));
                LabelIncMaxLv.gameObject.SetActive(true);

                ButtonAction.SetActive(true);
                ButtonNoAction.SetActive(false);

                StateNoReq.SetActive(false);
                StateCantDo.SetActive(false);
                StateCanDo.SetActive(true);

                // transcend exp
                labelExp.text = String.Format("{0}/{1}", (int)((float)_monsterInfo.transcendExp / (float)costInfo.costMobCount * 100f), 100);
                // Uses the same ratio as the label above, as a 0–1 fraction: transcendExp 3 of
                // costMobCount 4 gives 0.75 here and "75/100" on the label, where the int cast
                // truncates.
                sliderExp.sliderValue = (float)_monsterInfo.transcendExp / (float)costInfo.costMobCount;

                // img cost grade
                MonsterDescTool.SetGrade(costInfo.costMobGrade, CostGrade);

                // monster viewr name
                CostViewer.Cleanup();
                // The cost model is cleaned up first, so the model from an earlier selection is
                // removed before the new race and grade are loaded.
                CostViewer.gameObject.SetActive(true);
                CostViewer.LoadByRaceType(_monsterInfo.raceType, costInfo.costMobGrade);

                // required monster info
                ReqInfo.gameObject.SetActive(true);
                // The required-material panel is refreshed with the same monster that was passed
                // in.
                ReqInfo.Invalidate(info);
            }
            else
            {
                // set label and button
                LabelCurMaxLv.text = _monsterInfo.maxLevel.ToString();
                LabelNextMaxLv.text = _monsterInfo.maxLevel.ToString();
                LabelIncMaxLv.gameObject.SetActive(false);

                ButtonAction.SetActive(false);
                ButtonNoAction.SetActive(true);

                // The missing-cost check comes first, so a monster that is at the cost cap and
                // also below the grade shows StateCantDo, not StateNoReq.
                if (costInfo == null)
                {
                    StateNoReq.SetActive(false);
                    StateCantDo.SetActive(true);
                }
                else if (info.grade < BalanceManager.getMonsterParameter().transcendInfo.reqGrade)
                {
                    StateNoReq.SetActive(true);
                    StateCantDo.SetActive(false);
                }
                else
                {
                    StateNoReq.SetActive(false);
                    StateCantDo.SetActive(true);
                }

                StateCanDo.SetActive(false);

                // required monster info
                ReqInfo.gameObject.SetActive(false);
                // The panel is refreshed even though it was just hidden, so it holds the current
                // monster's data when it is shown again.
                ReqInfo.Invalidate(info);

                // monster viewr name
                CostViewer.Cleanup();
                CostViewer.gameObject.SetActive(false);
            }
        }
        else
        {
            // When no monster is selected, the max-level labels keep whatever text they had
            // before; only the buttons, states, panel and model change.
            ButtonAction.SetActive(false);
            ButtonNoAction.SetActive(true);

            StateNoReq.SetActive(false);
            StateCantDo.SetActive(true);
            StateCanDo.SetActive(false);

            // required monster info
            ReqInfo.gameObject.SetActive(false);
            ReqInfo.Invalidate(info);

            // monster viewr name
            CostViewer.Cleanup();
            CostViewer.gameObject.SetActive(false);
        }
    }

    void BuildAutoTranscendStepMsg(GameObject prog, int curStep, int maxStep)
    {
        string progmsg = String.Format(Localizer.LT("code.monstertranscendwidget.cs.7"));
        // Puts one fixed localized string on the given progress window.
        ProgressWindow.SetMessage(prog, progmsg);
    }

    /// <summary>
    /// Animates the exp label and slider from `from` to `to` over 0.2 s, with `max` as the
    /// denominator. For example, from 30 to 60 with max 120 moves the slider from 0.25 to 0.5 and
    /// the label from 25 to 50. Afterwards it holds for 0.5 s.
    /// </summary>
    public IEnumerator IncExp(int from, int to, int max)
    {
        float duration = 0.2f;
        float elapsed = 0.0f;

        // The exp sound starts before the first frame of the animation.
        UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, 3, 0);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Clamping elapsed makes the last frame land exactly on `to`, even when the last
            // frame's deltaTime overshoots.
            if (elapsed > duration)
                elapsed = duration;

            float cur = Mathf.Lerp((float)from, (float)to, elapsed / duration);

            labelExp.text = String.Format("{0}/{1}", (int)((cur / max) * 100), 100);
            sliderExp.sliderValue = cur / max;

            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Sends one transcend request per material, in list order. Each request is awaited and
    /// followed by a 0.6 s pause before the next one.
    /// </summary>
    public IEnumerator AutoTranscend(
        List<MonsterInfo> costs)
    {
        // if no cost, return
        if (costs.Count == 0)
        {
            // An empty list ends the coroutine at once, without a request or a pause.
            yield break;
        }

        // do enhance
        foreach (var it in costs)
        {
            // send req : 초월
            yield return StartCoroutine(GameClient.Instance.TranscendMonsterProanc(1,
                _monsterInfo, new List<MonsterInfo>() { it },
                (ResponseType responseType, LitJson.JsonData response) =>
                {
                    // error
                    if (responseType != ResponseType.OK)
                    {
                        // A non-OK response leaves the session and monster unchanged, but the
                        // foreach still goes on to the next material.
                        return false;
                    }

                    // remove material monster
                    Session.Instance.teamInfo.removeMonster(it._id);
                    TrainingCenterScene.Instance.TeamIterator.Seek(_monsterInfo);

                    // apply exp
                    int newGold = (int)response["newGold"];
                    Session.Instance.teamInfo.gold = newGold;
                    var newMaxLevel = (int)response["newMaxLevel"];
                    _monsterInfo.maxLevel = newMaxLevel;
                    var newExp = (int)response["newExp"];
                    _monsterInfo.transcendExp = newExp;

                    return true;
                }
            )); // GameClient.Instance

            // wait few secs to see the level up result
            yield return StartCoroutine(WaitForSecond.Get(0.6f));
        }
    }

    /// <summary>
    /// 재료가 되는 몬스터(Proanc 몬스터)를 선택함
    /// </summary>
    void SelectOfferingMonster()
    {
        // goto mercenary scene with parameter
        MercSelectSceneParam param = SceneParam.NewInstance<MercSelectSceneParam>();
        // A fresh parameter object is created here, unlike SelectMainMonster, and it carries the
        // main monster into the mercenary selection scene.
        param.selectType = MercSelectSceneParam.SelectType.Transcend;
        param.mainMonster = _monsterInfo;
        SceneLoader.Instance.Load(SceneType.MercSelect, null);
    }

    #endregion
}
