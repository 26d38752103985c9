/*
 * Counts down the Waiting state once per second from the server tick and the last state-update
 * time. When the count reaches zero it shows a fixed message. The keep time is read from
 * colosseumCommonInfo.waitingKeepTime.
 */
using UnityEngine;
using Core;
using System.Collections;

public class WorldBossWaitingStateWidget : MonoBehaviour {
	public UILabel labelRemainTime;
	
	public void Show() {
		gameObject.SetActive(true);
	
		// Stopping first keeps a repeated Show from running two countdowns.
		StopAllCoroutines();
		StartCoroutine(UpdateRemainTime());
	}
	
	public void Hide() {
		gameObject.SetActive(false);
	}
	
	IEnumerator UpdateRemainTime() {
		while(true) {
			long diff = TimeUtil.GetCurrentServerTick() - WorldBossScene.Instance.Info.lastStateUpdateTime;
			long remain = BalanceManager.getStageTable().colosseumCommonInfo.waitingKeepTime - diff;
			
			// At zero or below, the loop exits and the fixed message below replaces the time.
			if(remain <= 0)
				break;
			
			labelRemainTime.text = TimeUtil.GetRemainTimeString(remain, false);

			yield return new WaitForSeconds(1);
		}
		
		labelRemainTime.text = "잠시 후에 월드 보스가 출현합니다.";
	}
}
