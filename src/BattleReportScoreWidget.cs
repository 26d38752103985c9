/*
 * Plays the score page of the battle report in staged reveals: the score count-up, the honor
 * count-up, the rank/percentile/total table and then the rank change, after which it tells
 * BattleReportScene it is done. Show hides the four sections and starts the Advance coroutine.
 * Update turns any left click into the shared _skip flag, which each stage reads to jump to its
 * final values and then clears, so a click shortens only the stage it lands in. Skip mode in the
 * scene params takes the same short paths without waiting for a click.
 */
using UnityEngine;
using System.Collections;
using Core;

public class BattleReportScoreWidget : MonoBehaviour {
  public GameObject ScoreRoot;
  public UISprite ScoreIcon;
  public CountingWidget CountingScore;
  public GameObject HonorRoot;
  public CountingWidget CountingHonor;
  public GameObject TableRoot;
  public GameObject RankRoot;
  public UILabel LabelRank;
  public UILabel LabelRankDelta;
  public GameObject IconRankUp;
  public GameObject IconRankSame;
  public GameObject IconRankDown;
  public UILabel LabelPercentile;
  public UILabel LabelTotalScore;

  private bool _skip;
  /// <summary>
  /// Set only after the whole sequence finishes, so Show is ignored from then on.
  /// </summary>
  private bool shown = false;

  public void Show() {
    if (shown) {
      return;
    }
    this.ScoreRoot.SetActive(false);
    this.HonorRoot.SetActive(false);
    this.TableRoot.SetActive(false);
    this.RankRoot.SetActive(false);
    
    this.StartCoroutine(this.Advance());
    }

  private void Update() {
    if (Input.GetMouseButtonDown(0)) {
      // Stays set until a stage consumes it, so a click during a plain wait is seen at the next
      // stage's check.
      this._skip = true;
    }
  }

  private IEnumerator Advance() {
    var param = SceneParam.Instance<BattleReportSceneParams>();
    if (param == null) {
      yield break;
    }

    switch (param.battleType) {
    case BattleType.Survival:
      this.ScoreIcon.spriteName = "Icon_Survival";
      break;
    case BattleType.Colosseum:
      this.ScoreIcon.spriteName = "Icon_Colosseum";
      break;
    }

    // 딜레이
    if (param.skipMode || this._skip) {
      this._skip = false;
    } else {
      yield return new WaitForSeconds(0.5f);
    }

    // 점수
    UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
    this.ScoreRoot.SetActive(true);
    // The counter is reset to 0 before its section appears, so the count-up starts from zero after
    // a 0.3 s pause.
    this.CountingScore.Set(0, false);
    yield return new WaitForSeconds(0.3f);
    if (param.skipMode == false && this._skip == false) {
      this.CountingScore.delay = 0.7f;
      // Counts from 0 to the score over 2 s after a 0.7 s delay. The coroutine waits out that same
      // 0.7 s before polling IsDone every frame.
      this.CountingScore.BeginCounting(0, param.score, 2.0f);
      yield return new WaitForSeconds(0.7f);
      while (this.CountingScore.IsDone == false) {
        if (this._skip) {
          // A click mid-count stops the counter's own coroutines and snaps it to the final score.
          // _skip is left set, so the honor stage below also takes its immediate branch.
          this.CountingScore.StopAllCoroutines();
          this.CountingScore.Set(param.score, false);
          break;
        }
        yield return null;
      }
      if (this._skip == false) {
        yield return new WaitForSeconds(0.3f);
      }
    } else {
      // Clears a click that arrived during the 0.3 s pause, so it does not also skip the honor
      // count.
      this._skip = false;
      this.CountingScore.Set(param.score, false);
    }

    // 명예
    UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
    this.HonorRoot.SetActive(true);
    this.CountingHonor.Set(0, false);
    yield return new WaitForSeconds(0.3f);
    if (param.skipMode == false && this._skip == false) {
      this.CountingHonor.delay = 0.7f;
      this.CountingHonor.BeginCounting(0, param.incHonorPoint, 2.0f);
      yield return new WaitForSeconds(0.7f);
      while (this.CountingHonor.IsDone == false) {
        if (this._skip) {
          this.CountingHonor.StopAllCoroutines();
          this.CountingHonor.Set(param.incHonorPoint, false);
          break;
        }
        yield return null;
      }
      if (this._skip == false) {
        yield return new WaitForSeconds(0.3f);
      }
    } else {
      this._skip = false;
      this.CountingHonor.Set(param.incHonorPoint, false);
    }

    // 테이블
    UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
    this.TableRoot.SetActive(true);
    // The localized format strings receive the rank, the percentile and the total score as
    // argument 0.
    this.LabelRank.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.1"), param.rank);
    this.LabelPercentile.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.2"), param.rankPercentile);
    this.LabelTotalScore.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.3"), param.totalScore);
    yield return new WaitForSeconds(0.3f);

    // 딜레이
    if (param.skipMode || this._skip) {
      this._skip = false;
    } else {
      yield return new WaitForSeconds(0.3f);
    }

    // 랭킹
    UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
    this.RankRoot.SetActive(true);
    // A positive rankDelta is an improvement and plays the success sound, a negative one plays the
    // fail sound, and zero plays neither.
    if (param.rankDelta > 0) {
      UISoundPack.Instance.PlaySound(UISoundType.TrainingSuccess);
    }
    else if(param.rankDelta < 0) {
      UISoundPack.Instance.PlaySound(UISoundType.TrainingFail);
    }

    if (param.rankDelta > 0) {
      this.IconRankUp.SetActive(true);
      this.IconRankDown.SetActive(false);
      this.IconRankSame.SetActive(false);
      // Each branch shows exactly one of the three rank icons and passes a color hex to the format
      // string, plus the delta when it is non-zero.
      this.LabelRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.4"), ColorPack.GoodResultColorHex, param.rankDelta);
    } else if (param.rankDelta < 0) {
      this.IconRankUp.SetActive(false);
      this.IconRankDown.SetActive(true);
      this.IconRankSame.SetActive(false);
      this.LabelRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.5"), ColorPack.BadResultColorHex, param.rankDelta);
    } else {
      this.IconRankUp.SetActive(false);
      this.IconRankDown.SetActive(false);
      this.IconRankSame.SetActive(true);
      this.LabelRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.6"), ColorPack.ColorToHex(Color.white));
    }
    yield return new WaitForSeconds(0.3f);

    // 딜레이
    if (param.skipMode || this._skip) {
      this._skip = false;
    } else {
      yield return new WaitForSeconds(0.7f);
    }

    // 끝내기
    BattleReportScene.Instance.OnBattleScoreWidgetDone();

    // 전체 트윈 끄기
    var resets = this.GetComponentsInChildren<TweenReset>();
    for (int i = 0, cnt = resets.Length; i < cnt; ++i) {
      resets[i].enabled = false;
    }

    this.shown = true;
    }
}
