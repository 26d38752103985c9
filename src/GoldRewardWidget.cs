/*
 * Counts the gold label up from +0 to the awarded gold over one second with a repeating coin
 * sound, or shows the final amount at once in skip mode. Advance waits for Load before starting.
 */
using System.Collections;
using UnityEngine;

public class GoldRewardWidget : MonoBehaviour {
  private const float _duration = 1.0f;

  /// <summary>
  /// BattleRewardWidget waits this long on the gold stage, while the count itself uses _duration.
  /// </summary>
  public float Duration {
    get {
      return 2.0f;
    }
  }

  public UILabel labelGold;

  private int _gold;
  private bool _loaded;

  private void Start() {
    this.labelGold.text = "+0";
    this.StartCoroutine(this.Advance());
  }

  public void Load(int gold, int honorPoint) {
    this._gold = gold;
    this._loaded = true;
  }

  private IEnumerator Advance() {
    while (this._loaded == false) {
      yield return null;
    }

    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param.skipMode == false) {
      // Gold per second, since _duration is 1 s. With 250 gold the label reads +100 at 0.4 s, and
      // it is capped at 250.
      var incGold = this._gold / _duration;
      int curGold = 0;

      var elapsedTime = 0.0f;
      if (incGold > 0) {
        var soundLength = UISoundPack.Instance.GetLength(UISoundType.ResultGold);
        // While counting, the sound restarts every 30% of its length.
        var soundDelay = soundLength * 0.3f;
        UISoundPack.Instance.PlaySound(UISoundType.ResultGold);
      
        while (elapsedTime <= _duration) {
          elapsedTime += Time.deltaTime;

          var g = (int)(incGold * elapsedTime);
          if (g >= this._gold) {
            g = this._gold;
          }

          if (g != curGold) {
            curGold = g;
            this.labelGold.text = string.Format("+{0}", curGold);
          }

          soundDelay -= Time.deltaTime;
          if (soundDelay <= 0) {
            soundDelay = soundLength * 0.3f;
            UISoundPack.Instance.PlaySound(UISoundType.ResultGold);
          }

          yield return null;
        }
      }

      // Sets the exact total even when gold is 0 and no counting ran.
      this.labelGold.text = string.Format("+{0}", this._gold);
    }
    else {
      this.labelGold.text = string.Format("+{0}", this._gold);
    }
  }
}
