/*
 * Runs the reward page. Start hands the gold, the team exp, the first reward item and the first
 * reward monster to their widgets. Advance then activates the star, gold, item, exp and monster
 * widgets one after another, and each widget's own Start or OnEnable begins its animation. A click
 * or the back button sets _skip, which ends the current wait early and is cleared before the next
 * stage; the child animations keep running on their own. When all stages finish, or at once in
 * skip mode, BattleReportScene is told the rewards are done.
 */
using UnityEngine;
using System.Collections;
using Core;
using static Core.Reward;

public class BattleRewardWidget : MonoBehaviour {

  public BattleRankWidget RankWidget;
  public GoldRewardWidget GoldReward;
  public ItemRewardWidget ItemReward;
  public MonsterRewardWidget MonsterReward;
  public ExpRewardWidget ExpReward;
  public TeamLevelUpNotifyWidget LevelUpNotify;

  private bool _skip;
  /// <summary>
  /// Stays null when no team in the params matches the session team id, and ExpRewardWidget
  /// receives it as is.
  /// </summary>
  private Core.MonsterTeamInfo _teamInfo;
  private RewardInfo _rewardInfo;

  private void Start() {
    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param.rewardInfo == null) {
      // Without reward info Advance never starts, so the scene is never notified from here.
      return;
    }
    this._rewardInfo = param.rewardInfo;

    foreach (var team in param.teams) {
      if (team.teamName == Session.Instance.teamInfo._id) {
        this._teamInfo = team.getTeamInfo();
        break;
      }  
    }

    this.GoldReward.Load(this._rewardInfo.gold, this._rewardInfo.honorPoint);
    this.ExpReward.Load(this._teamInfo, this._rewardInfo.teamExp);
    if (this._rewardInfo.items != null && this._rewardInfo.items.Count > 0) {
      this.ItemReward.Set(this._rewardInfo.items[0]);
    } else {
      this.ItemReward.Set(null);
    }
    if (param.rewardMonsterIds.Count > 0) {
      this.MonsterReward.Set(param.rewardMonsterIds[0]);
    }

    this.StartCoroutine(this.Advance());
  }

  private void Update() {
    if (Input.GetMouseButtonDown(0)) {
      this._skip = true;
    }
  }

  public void OnBackButton() {
    this._skip = true;
  }

  private IEnumerator Advance() {
    var param = SceneParam.Find<BattleReportSceneParams>();
    
    if (param.skipMode == false) {
      // 별
      UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
      this.RankWidget.gameObject.SetActive(true);
      // The star stage ignores clicks and ends only when BattleRankWidget sets Done. _skip is
      // cleared afterwards so clicks made during it do not skip the gold stage.
      while (this.RankWidget.Done == false) {
        yield return null;
      }

      this._skip = false;

      // 골드
      var elapsedTime = 0.0f;
      UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
      this.GoldReward.gameObject.SetActive(true);
      // Waits for GoldReward.Duration, which is 2 s, or until a click.
      while (elapsedTime < this.GoldReward.Duration && this._skip == false) {
        elapsedTime += Time.deltaTime;
        yield return null;
      }

      this._skip = false;

      // 아이템
      elapsedTime = 0.0f;
      UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
      this.ItemReward.gameObject.SetActive(true);
      while (elapsedTime < 1.0f && this._skip == false) {
        elapsedTime += Time.deltaTime;
        yield return null;
      }

      this._skip = false;

      // 팀 경험치
      UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
      this.ExpReward.gameObject.SetActive(true);
      while (this.ExpReward.Done == false && this._skip == false) {
        
        yield return null;
      }

      this._skip = false;

      // 몬스터
      elapsedTime = 0.0f;
      UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
      this.MonsterReward.gameObject.SetActive(true);
      while (elapsedTime < 1.0f && this._skip == false) {
        elapsedTime += Time.deltaTime;
        yield return null;
      }
      
      // The team notification depends on the reward's isLevelUp flag and appears after the monster
      // stage. Another 0.5 s passes before the scene is notified.
      if (this._rewardInfo.teamExp.isLevelUp) {
        this.ShowLevelUpNotiy();
      }

      yield return new WaitForSeconds(0.5f);

      BattleReportScene.Instance.OnBattleRewardWidgetDone();
    }
    else {
      // Skip mode activates every widget together. The rank, gold and exp widgets read skipMode
      // themselves and show their final values at once.
      this.RankWidget.gameObject.SetActive(true);
      this.GoldReward.gameObject.SetActive(true);
      this.ItemReward.gameObject.SetActive(true);
      this.ExpReward.gameObject.SetActive(true);
      this.MonsterReward.gameObject.SetActive(true);

      BattleReportScene.Instance.OnBattleRewardWidgetDone();
    }
  }

  private void ShowLevelUpNotiy() {
    UISoundPack.Instance.PlaySound(UISoundType.LevelUpTeam);
    this.LevelUpNotify.Show(this._teamInfo, this._rewardInfo.teamExp);
  }

  public void CloseLevelUpNotify() {
    this.LevelUpNotify.gameObject.SetActive(false);
  }
}
