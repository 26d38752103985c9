/*
 * Builds the sorted list of per-monster exp results for the battle report and pages it through the
 * PageControl base, creating one MonsterRewardInfoWidget per item. Invalidate must run before the
 * first OnEnable. That first OnEnable plays the rank voice once and reads the built list to decide
 * whether to start the hero-dead event.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterRewardResultListWidget : PageControl {
  public class MonsterRewardInfo {
    public Core.PersonalRecordInfo PersonalRecordInfo;
    public Core.Reward.ExpInfo ExpInfo;
  }

  public GameObject prefabWidget;
  public GameObject pageRoot;
  private List<MonsterRewardInfo> _rewardInfos;
  private List<MonsterRewardInfoWidget> _createdWidgets = new List<MonsterRewardInfoWidget>();
  /// <summary>
  /// Makes the voice and the event in OnEnable run only on the first enable.
  /// </summary>
  private bool _firstUpdate = true;

  public void Invalidate() {
    var result = SceneParam.Find<BattleReportSceneParams>();
    if (result == null || result.rewardInfo == null) {
      return;
    }

    var infoList = new List<MonsterRewardInfo>();
    foreach (var exp in result.rewardInfo.monsterExps) {
      var recordInfo = result.historyInfo.findPersonalRecord(exp.monsterUid);

      infoList.Add(new MonsterRewardInfo() {
        PersonalRecordInfo = recordInfo,
        ExpInfo = exp,
      });
    }

    // 점수를 기준으로 내림차순 정렬. 같으면 몬스터 ID로 정렬
    infoList.Sort((a, b) => {
      // Higher scores come first, and equal scores are ordered by monster uid using ordinal
      // comparison. For example, scores 5, 8, 8 sort as the two 8s by uid, then the 5.
      if (a.PersonalRecordInfo.record.score > b.PersonalRecordInfo.record.score) {
        return -1;
      }
      if (a.PersonalRecordInfo.record.score < b.PersonalRecordInfo.record.score) {
        return 1;
      }
      return string.Compare(
        a.PersonalRecordInfo.monsterUid,
        b.PersonalRecordInfo.monsterUid,
        System.StringComparison.Ordinal);
    });

    this._rewardInfos = infoList;

    this.OnBeforeMovePageCallback = new MovePageCallbakType(this.OnBeforeMovePage);
    // The page root is shown only when there are more than 9 entries, the same 9 that is passed to
    // RefreshPage.
    this.RefreshPage(this._rewardInfos.Count, 9, true);
    if (this._rewardInfos.Count > 9) {
      this.pageRoot.SetActive(true);
    }
    else {
      this.pageRoot.SetActive(false);
    }
  }

  private void OnEnable() {
    var reportParam = SceneParam.Find<BattleReportSceneParams>();
    if (!reportParam) {
      return;
    }

    if (this._firstUpdate == false) {
      return;
    }
    this._firstUpdate = false;

    // 목소리
    switch(reportParam.battleRank){
      case 1:
        RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.GetBattleRank1);
        break;
      case 2:
        RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.GetBattleRank2);
        break;
      case 3:
        RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.GetBattleRank3);
        break;
      default:
        break;
    }

    // 전사 사망 발생 시 이벤트
    var gameEvent = Session.Instance.teamInfo.findGameEvent(GameEventType.BattleHeroDead);
    // The hero-dead event starts only if it has not been completed and at least one listed monster
    // died.
    if (gameEvent == null || gameEvent.completed == false) {
      for (int i = 0; i < this._rewardInfos.Count; ++i) {
        if (this._rewardInfos[i].PersonalRecordInfo.dead) {
          GameEventManager.Instance.StartEvent(GameEventType.BattleHeroDead);
          break;
        }
      }
    }
  }

  /// <summary>
  /// Before a page change, each created widget's viewer is cleaned up and the list is cleared, so
  /// the list only tracks widgets created since then.
  /// </summary>
  private void OnBeforeMovePage(int pageNo) {
    foreach (var widget in this._createdWidgets) {
      widget.Viewer.Cleanup();
    }
    this._createdWidgets.Clear();
  }

  protected override GameObject CreatePageItem(int listIndex, int itemIndex) {
    var info = this._rewardInfos[itemIndex];
    var prefab = GameObject.Instantiate(this.prefabWidget) as GameObject;
    prefab.name = string.Format("[{0}]", itemIndex);
    // The entrance delay grows by 0.1 s per position; for example, listIndex 3 waits 0.8 s.
    prefab.GetComponent<MonsterRewardInfoWidget>().Load(info.ExpInfo, info.PersonalRecordInfo, (0.5f + listIndex * 0.1f));
    this._createdWidgets.Add(prefab.GetComponent<MonsterRewardInfoWidget>());
    return prefab;
  }
}
