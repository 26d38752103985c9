/*
 * Shows the first reward monster from the session team, plays its appear voice when enabled, and
 * can open its info scene.
 */
using Core;
using UnityEngine;

public class MonsterRewardWidget : MonoBehaviour {
  public GameObject nothing;
  public GameObject info;
  public MonsterInfoWidget monsterInfoWidget;
  private string _monsterId;

  public void Set(string id) {
    _monsterId = id;

    var monsterInfo = Session.Instance.teamInfo.findMonster(_monsterId);
    // An id with no matching team monster leaves the placeholder state untouched.
    if (monsterInfo == null) {
      return;
    }

    nothing.SetActive(false);
    info.SetActive(true);
    monsterInfoWidget.Set(monsterInfo, false);
  }

  private void OnEnable() {
    var monsterInfo = Session.Instance.teamInfo.findMonster(_monsterId);
    if (monsterInfo == null) {
      return;
    }

    BattleSoundTable.Instance.PlayAppearVoice(monsterInfo.raceType);
  }

  private void ShowMonsterInfo() {
    MonsterInfoScene.Move(_monsterId);
  }
}
