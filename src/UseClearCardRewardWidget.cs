/*
 * Shows the rewards for using a clear card. Start loads gold, exp, the first item and the first
 * reward monster from BattleReportSceneParams, then starts Advance. Unless skipMode is set,
 * Advance reveals the sections one at a time. Any left mouse press or touch, or the back button,
 * sets _skip, which ends the current section's wait. The flag is reset before each section, so one
 * tap skips only one section. In both modes Advance finishes by notifying BattleReportScene.
 */
using UnityEngine;
using System.Collections;

public class UseClearCardRewardWidget : MonoBehaviour {

    public GoldRewardWidget GoldReward;
    public ItemRewardWidget ItemReward;
    public MonsterRewardWidget MonsterReward;
    public ExpRewardWidget ExpReward;

    public TeamLevelUpNotifyWidget LevelUpNotify;

    //==========================================================================
    void Start() {
        var param = SceneParam.Find<BattleReportSceneParams>();
        // These fields are set before Advance starts, and both Advance and ShowLevelUpNotiy read
        // them.
        _rewardInfo = param.useClearCardReport.rewardInfo;
        _teamInfo = param.useClearCardReport.teamInfo;

        GoldReward.Load(_rewardInfo.gold, _rewardInfo.honorPoint);
        ExpReward.Load(_teamInfo, _rewardInfo.teamExp);

        // A null or empty item list sets null. Only the first item is ever shown.
        if (_rewardInfo.items != null && _rewardInfo.items.Count > 0) {
            ItemReward.Set(_rewardInfo.items[0]);
        } else {
            ItemReward.Set(null);
        }

        // Only the first reward monster is set. With none, the widget is left unset but is still
        // activated later in Advance.
        if (param.rewardMonsterIds.Count > 0) {
            MonsterReward.Set(param.rewardMonsterIds[0]);
        }

        StartCoroutine(Advance());
    }
    //==========================================================================
    bool _skip = false;
    void Update() {
        // 그냥 아무데나 터치하면 효과 요약 생략.
        if (Input.GetMouseButtonDown(0)) {
            // Stays true until the next section resets it.
            _skip = true;
        }
    }
    //==========================================================================
    public void OnBackButton()
    {
        // The back button acts like a tap: it shortens the current section only.
        _skip = true;
    }
    //==========================================================================
    IEnumerator Advance() {
        var param = SceneParam.Find<BattleReportSceneParams>();
        // When skipMode is set, every section is activated at once with no sounds or waits, and
        // the scene is notified straight away.
        if (param.skipMode == false) {
            UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
            _skip = false;
            // Gold
            {
                float elapsedTime = 0.0f;
                _skip = false;
                UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
                GoldReward.gameObject.SetActive(true);
                // Waits GoldReward.Duration seconds, summed from Time.deltaTime each frame. For
                // example, a Duration of 1.5 lasts about 90 frames at 60 fps, unless a tap ends it
                // early.
                while (elapsedTime < GoldReward.Duration && _skip == false) {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }

            _skip = false;
            // Item
            {
                float elapsedTime = 0.0f;
                _skip = false;
                UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
                ItemReward.gameObject.SetActive(true);
                while (elapsedTime < 1.0f && _skip == false) {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }

            _skip = false;
            // Exp
            {
                _skip = false;
                UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
                ExpReward.gameObject.SetActive(true);
                // The exp section waits on ExpReward.Done instead of a timer. If Done never
                // becomes true, only a tap moves on.
                while (ExpReward.Done == false && _skip == false) {
                    yield return null;
                }
            }

            _skip = false;
            // Monster
            {
                float elapsedTime = 0.0f;
                _skip = false;
                UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
                MonsterReward.gameObject.SetActive(true);
                while (elapsedTime < 1.0f && _skip == false) {
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }

            // LevelUp Notify
            if (_rewardInfo.teamExp.isLevelUp) {
                // The notify is shown but not waited on. The flow continues, and the notify stays
                // up until CloseLevelUpNotify hides it.
                ShowLevelUpNotiy();
            }

            // This final pause cannot be skipped.
            yield return new WaitForSeconds(0.5f);
        } else {
            GoldReward.gameObject.SetActive(true);
            ItemReward.gameObject.SetActive(true);
            ExpReward.gameObject.SetActive(true);
            MonsterReward.gameObject.SetActive(true);
        }

        // Called in both modes, after all four sections are active.
        BattleReportScene.Instance.OnUseClearCardRewardWidgetDone();
    }
    //==========================================================================
    Core.MonsterTeamInfo _teamInfo;
    //==========================================================================
    Core.Reward.RewardInfo _rewardInfo;
    //==========================================================================
    void ShowLevelUpNotiy()
    {
        // Plays the team level-up sound and passes the team info and exp result to the notify
        // widget.
        UISoundPack.Instance.PlaySound(UISoundType.LevelUpTeam);
        LevelUpNotify.Show(_teamInfo, _rewardInfo.teamExp);
    }
    //==========================================================================
    public void CloseLevelUpNotify()
    {
        // Only deactivates the notify object. No other state changes.
        LevelUpNotify.gameObject.SetActive(false);
    }
}
