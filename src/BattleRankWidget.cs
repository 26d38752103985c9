/*
 * Reveals the battle's star rank by adding one star prefab per rank point to a grid, then plays a
 * rank voice, and raises a short-of-stars event when the rank is below three. Start launches the
 * coroutine itself, and Done reports completion, which BattleRewardWidget polls.
 */
using UnityEngine;
using System.Collections;

public class BattleRankWidget : MonoBehaviour {

  public GameObject Prefab;
  public UIGrid StartList;

  /// <summary>
  /// Set true only at the end of Advance; when no scene params exist it stays false.
  /// </summary>
  public bool Done { get; private set; }

  private void Start() {
    this.StartCoroutine(this.Advance());
  }

  private IEnumerator Advance() {
    var param = SceneParam.Find<BattleReportSceneParams>();
    if (param == null) {
      yield break;
    }
    var rank = param.battleRank;

    if (param.skipMode) {
      // The grid is flagged before the children are added so that its next layout pass includes
      // them.
      StartList.repositionNow = true;
      for (var i = 0; i < rank; ++i) {
        NGUITools.AddChild(StartList.gameObject, Prefab);
      }
    } else {
      // Each star waits 0.5 s first. With rank 2 the sequence is 0.5 s, star, 0.5 s, star, 0.5 s,
      // voice, 1 s, so Done comes after about 2.5 s.
      for (var i = 0; i< rank; ++i) {
        yield return new WaitForSeconds(0.5f);
        this.StartList.repositionNow = true;
        NGUITools.AddChild(this.StartList.gameObject, Prefab);

        switch (i) {
        case 0:
          UISoundPack.Instance.PlaySound(UISoundType.ResultStar1);
          break;
        case 1:
          UISoundPack.Instance.PlaySound(UISoundType.ResultStar2);
          break;
        case 2:
          UISoundPack.Instance.PlaySound(UISoundType.ResultStar3);
          break;
        }
      }

      yield return new WaitForSeconds(0.5f);
      if (rank == 3) {
        SoundPlayer.Instance.PlaySfx(new string[]{
          "Sound/Sfx/Ui/UI_Voice_Perfect",
          "Sound/Sfx/Ui/UI_Voice_Exccellent"
        });
      } else if (rank == 2) {
        SoundPlayer.Instance.PlaySfx(new string[]{
          "Sound/Sfx/Ui/UI_Voice_Good",
        });
      } else if (rank == 1) {
        SoundPlayer.Instance.PlaySfx("Sound/Sfx/Ui/UI_Voice_Normal");
      }
      
      yield return new WaitForSeconds(1.0f);
    }

    if (rank < 3) {
      GameEventManager.Instance.StartEvent(GameEventType.BattleShortOfStars);
    }

    this.Done = true;
  }
}
