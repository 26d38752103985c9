/*
 * Shows the team's name, level and an exp gauge that fills from the pre-battle exp to the new exp,
 * passing through every level gained. Load supplies the data, and Start sets the gained-exp label
 * and starts Advance. Advance waits for Load before reading anything and sets Done at the end,
 * which BattleRewardWidget polls.
 */
using UnityEngine;
using System.Collections;
using Core;
using static Core.Reward;

public class ExpRewardWidget : MonoBehaviour {

  public UILabel labelTeamName;
  public UILabel labelTeamLevel;
  public UILabel labelGainExp;
  public UILabel labelExp;
  public UISlider expGauge;

  private MonsterTeamInfo _teamInfo;
  private ExpInfo _teamExp;
  private bool _loaded;

  public bool Done { get; set; }

  /// <summary>
  /// Start can run before Load; Advance waits for _loaded before it reads the team and exp data.
  /// </summary>
  public void Load(Core.MonsterTeamInfo teamInfo, ExpInfo expInfo) {
    this._loaded = true;
    this._teamInfo = teamInfo;
    this._teamExp = expInfo;
  }

  private void Start() {
    this.labelGainExp.text = Localizer.LT("code.exprewardwidget.cs.1");
    this.StartCoroutine(this.Advance());
  }

  private IEnumerator Advance() {
    while (this._loaded == false) {
      yield return null;
    }
    this.labelTeamName.text = TeamDescTool.BuildTeamName(this._teamInfo._id);
    this.labelTeamLevel.text = this._teamInfo.level.ToString();

    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param.skipMode == false) {
      var levelDiff = this._teamExp.newLevel - this._teamInfo.level;
      // Runs levelDiff+1 passes. For example, level 5 at 30 exp reaching level 6 at 20 fills level
      // 5 from 30 to its max, then fills level 6 from 0 to 20.
      for (int i = 0; i <= levelDiff; ++i) {
        var level = this._teamInfo.level + i;
        var maxExp = Core.BalanceManager.getTeamParameter().calcMaxExp(level);
        var nextExp = (float)0.0f;
        var curExp = (float)0.0f;
        this.labelTeamLevel.text = level.ToString();
        curExp = (i == 0) ? this._teamInfo.exp : 0;
        nextExp = (i < levelDiff) ? maxExp : this._teamExp.newExp;
        this.expGauge.sliderValue = (float)curExp/maxExp;
        var deltaExp  = nextExp - curExp;
        var exp = curExp;
        var elapsed = 0.0f;
        var duration = 1.0f;

        var soundLength = UISoundPack.Instance.GetLength(UISoundType.ResultHeroExp);
        // The exp sound is looped enough times to cover the 1 s fill; for example, a 0.25 s clip
        // plays 4 times.
        var count = (int)(duration / soundLength);
        UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, count); 
        while (true) {
          elapsed += Time.deltaTime;
          // Mathf.Lerp clamps its fraction at 1, so exp reaches nextExp once a second has passed
          // and the loop ends. When the start and end values are equal it ends on the first frame.
          exp = Mathf.Lerp(curExp, nextExp, elapsed/duration);
          if (exp >= nextExp) {
            exp = nextExp;
            this.expGauge.sliderValue = exp / maxExp;
            this.labelExp.text = (int)exp + "/" + (int)maxExp;

            break;
          }
          this.expGauge.sliderValue = exp / maxExp;
          this.labelExp.text = (int)exp + "/" + (int)maxExp;

          yield return null;
        }
      }
    }
    else {
      var maxExp = Core.BalanceManager.getTeamParameter().calcMaxExp(this._teamExp.newLevel);
      this.expGauge.sliderValue = (float)this._teamExp.newExp / maxExp;
      this.labelExp.text = this._teamExp.newExp + "/" + maxExp;
      this.labelTeamLevel.text = this._teamExp.newLevel.ToString();
    }

    // At the maximum team level the gauge is shown full with MAX instead of numbers, in either
    // mode.
    if (this._teamExp.newLevel == Core.BalanceManager.getTeamParameter().maxLevel) {
      this.labelExp.text = "MAX";
      this.expGauge.sliderValue = 1;
    }

    this.labelGainExp.text = string.Format(Localizer.LT("code.exprewardwidget.cs.2"), this._teamExp.gainExp);

    this.Done = true;
  }
}
