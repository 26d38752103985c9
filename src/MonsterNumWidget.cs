/*
 * Shows the team's owned monster count over its capacity, e.g. "12/50", refreshed on every enable
 * or on an explicit Invalidate.
 */
using UnityEngine;

public class MonsterNumWidget : MonoBehaviour
{
	public UILabel labelMonsterNum;
	
	void OnEnable() { Invalidate(); }
	
	public void Invalidate()
	{
        labelMonsterNum.text = string.Format("{0}/{1}", 
			Session.Instance.teamInfo.monsters.Count, Session.Instance.teamInfo.getMaxNumMonsters());
	}
}
