/*
 * Builds one entry of the monster result list. Load fills the name, level, score, dead mark, grade
 * stars and mvp/killer/assist marks from the report params, and starts a model viewer. Advance,
 * started from OnEnable, waits for Load, pauses for the given delay, then animates the exp bar
 * through every level gained. The list widget calls Load right after instantiating the entry, and
 * the delay staggers the entries. _done keeps a finished animation from replaying when the object
 * is re-enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

public class MonsterRewardInfoWidget : MonoBehaviour {
  public UILabel LabelName;
  public UILabel LabelLevel;
  public UILabel LabelExp;
  public UILabel LabelGainExp;
  public UILabel LabelScore;
  public UISlider SliderExp;
  public GameObject MarkLevelUp;
  public ModelViewer Viewer;
  public GameObject IsMvp;
  public GameObject IsKiller;
  public GameObject IsAssist;
  public GameObject DeadMark;
  /// <summary>
  /// Index 0 is shown for a score of 0; otherwise index 1 is shown together with the score label.
  /// </summary>
  public GameObject[] Score = new GameObject[2];
  public GameObject GradeStars;

  private Core.MonsterInfo _monsterInfo;
  private Core.Reward.ExpInfo _expInfo;
  private float _delay;
  private bool _done;
  private bool _loaded;

  public void Load(Core.Reward.ExpInfo expInfo, Core.PersonalRecordInfo recordInfo, float delay) {
    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param == null) {
      return;
    }

    this._loaded = true;
    this._delay = delay;
    this._expInfo = expInfo;
    // The monster is looked up in the params by the exp entry's uid, and every label below reads
    // from it.
    this._monsterInfo = param.findMonsterInfo(this._expInfo.monsterUid);

    this.LabelName.text = MonsterDescTool.BuildNameWithStrengthenLevel(this._monsterInfo.raceType, this._monsterInfo.strengthenLevel);
    this.LabelLevel.text = "LV." + this._monsterInfo.level;
    this.LabelGainExp.text = string.Empty;
    
    if (recordInfo.record.score == 0) {
      this.Score[0].SetActive(true);
      this.Score[1].SetActive(false);
      this.LabelScore.gameObject.SetActive(false);
    }
    else {
      this.Score[0].SetActive(false);
      this.Score[1].SetActive(true);
      this.LabelScore.gameObject.SetActive(true);
      this.LabelScore.text = recordInfo.record.score.ToString();
      this.LabelScore.color = ColorPack.Instance.GetColor(recordInfo.record.score, 10);
    }

    MonsterDescTool.SetExp(this._monsterInfo, this.LabelExp, this.SliderExp);
    this.Viewer.Load(this._monsterInfo);

    if (recordInfo.dead) {
      this.DeadMark.SetActive(true);
      this.Viewer.PlayAnimation(AnimationStateType.Fail, true);
    }
    else {
      this.DeadMark.SetActive(false);
    }

    MonsterDescTool.SetGrade(this._monsterInfo, this.GradeStars, false);

    // The role marks are only switched on here; none is switched off.
    if (param.historyInfo.matchRecord.bestAssister.uid == this._monsterInfo._id) {
      this.IsAssist.SetActive(true);
    }
    if (param.historyInfo.matchRecord.bestKiller.uid == this._monsterInfo._id) {
      this.IsKiller.SetActive(true);
    }
    if (param.historyInfo.matchRecord.mvp.uid == this._monsterInfo._id) {
      this.IsMvp.SetActive(true);
    }
  }

  private void OnEnable() {
    if (this._done) {
      return;
    }
    this.StartCoroutine(this.Advance());
  }

  private IEnumerator Advance() {
    // 로드되길 기다림
    while (this._loaded == false) {
      yield return null;
    }

    // 몬스터의 경험치가 변화가 없으면..
    if (this._monsterInfo.level == this._expInfo.newLevel && this._monsterInfo.exp == this._expInfo.newExp) {
      // With no exp or level change nothing animates, the gain label stays empty and _done stays
      // false.
      yield break;
    }

    // 스킵 모드
    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param.skipMode == false) {
      // 딜레이
      yield return new WaitForSeconds(this._delay);

      // 경험치 변화가 있음. (레벨업도 포함됨)
      var levelDiff = this._expInfo.newLevel - this._monsterInfo.level;
      // Uses the same per-level pass as the team gauge: the first level starts at the old exp,
      // intermediate levels fill to their max, and the last level ends at the new exp.
      for (int levelDiffIndex = 0; levelDiffIndex <= levelDiff; ++levelDiffIndex) {
        // 실제 레벨
        var displayLevel = this._monsterInfo.level + levelDiffIndex;
        var displayMaxExp = Core.BalanceManager.getMonsterParameter().calcMaxExp(displayLevel);

        // 레벨 표시
        this.LabelLevel.text = "LV." + displayLevel;

        float curExp
          = (levelDiffIndex == 0)
          ? this._monsterInfo.exp
          : 0;
        float nextExp
          = (levelDiffIndex < levelDiff)
          ? displayMaxExp
          : this._expInfo.newExp;

        this.SliderExp.sliderValue = (float)curExp / displayMaxExp;
        // The step is fixed from the current frame's deltaTime and aims at half a second. At 0.02
        // s per frame it adds 4% of the range each frame, which takes about 25 frames.
        var incExp = (nextExp - curExp) * Time.deltaTime * 2.0f;
        var exp = curExp;
        var soundLength = UISoundPack.Instance.GetLength(UISoundType.ResultHeroExp);
        // The looped sound is replayed each time its own length elapses.
        var incSoundDelay = soundLength;
        UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, 1);
        while (true) {
          incSoundDelay -= Time.deltaTime;
          if (incSoundDelay <= 0) {
            UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, 1);
            incSoundDelay = soundLength;
          }

          exp += incExp;
          if (exp >= nextExp) {
            exp = nextExp;
            this.SliderExp.sliderValue = (float)exp / displayMaxExp;
            this.LabelExp.text = (int)exp + "/" + displayMaxExp;
            break;
          }
          this.SliderExp.sliderValue = (float)exp / displayMaxExp;
          this.LabelExp.text = (int)exp + "/" + displayMaxExp;
          yield return null;
        }

        // 레벨 업?
        if (levelDiff > 0) {
          // 레벨업이다
          this.MarkLevelUp.SetActive(true);
          // Runs on every pass whenever any level was gained, so the win animation and the
          // level-up sound repeat once per level.
          this.Viewer.PlayAnimation(AnimationStateType.Win, false);
          UISoundPack.Instance.PlaySound(UISoundType.ResultHeroLevelUp, true, 1);
        }
      }
    }
    else {
      // Skip mode uses the isLevelUp flag instead of comparing levels, and shows the new level
      // without animation.
      if (this._expInfo.isLevelUp) {
        // 레벨업이다
        this.MarkLevelUp.SetActive(true);
        this.Viewer.PlayAnimation(AnimationStateType.Win, false);
      }
      this.LabelLevel.text = "LV." + this._expInfo.newLevel;
    }

    // 증가 경험치
    this.LabelGainExp.text = (this._expInfo.gainExp > 0) ? ("(+" + this._expInfo.gainExp + ")") : string.Empty;

    // 총 경험치: 최대치 참고
    MonsterDescTool.SetExp(this._expInfo.newLevel, this._monsterInfo.maxLevel, this._expInfo.newExp, this.LabelExp, this.SliderExp);

    // 끝냄
    this._done = true;
  }
}
