/*
 * Activates itself and shows the new team level as LV.n.
 */
using UnityEngine;

public class TeamLevelUpNotifyWidget : MonoBehaviour {
  public UILabel labelLevel;

  public void Show(Core.MonsterTeamInfo teamInfo, Core.Reward.ExpInfo expInfo) {
    this.gameObject.SetActive(true);
    this.labelLevel.text = string.Format("LV.{0}", expInfo.newLevel);
  }
}
