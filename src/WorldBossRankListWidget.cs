/*
 * Rebuilds two parallel grids from a rank list. The key grid gets a rank label for each entry, and
 * the content grid gets the team name, score and battles used for the same entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldBossRankListWidget : UnityEngine.MonoBehaviour {
	public GameObject keyPrefab;
	public GameObject contentPrefab;
	
	public UIGrid gridKey;
	public UIGrid gridContent;	
	
	public void Load(List<WorldBossRankInfo> rankList) {
		// An empty list hides the whole widget and leaves the previous rows in place.
		if(rankList.Count == 0) {
			this.gameObject.SetActive(false);
			return;
		}
		else {
			this.gameObject.SetActive(true);
		}
		
		// Both grids are cleared and marked for relayout before the new rows are added.
		UnityHelper.DestroyAllChilds(gridKey.gameObject);
		UnityHelper.DestroyAllChilds(gridContent.gameObject);
		
		gridKey.repositionNow = true;
		gridContent.repositionNow = true;
		
		for(int i=0; i<rankList.Count; ++i) {
			WorldBossRankInfo rankInfo = rankList[i];
			
			GameObject key = NGUITools.AddChild(gridKey.gameObject, keyPrefab);
			GameObject content = NGUITools.AddChild(gridContent.gameObject, contentPrefab);
			
			// The key and content rows for one entry share the same index name.
			key.name = i.ToString();
			content.name = i.ToString();
			
			UILabel labelRank = UnityHelper.FindChild(key, "Label_Rank").GetComponent<UILabel>();
			UILabel labelTeamName = UnityHelper.FindChild(content, "Label_TeamName").GetComponent<UILabel>();
			UILabel labelScore = UnityHelper.FindChild(content, "Label_Score").GetComponent<UILabel>();
			UILabel labelBattleCount = UnityHelper.FindChild(content, "Label_BattleCount").GetComponent<UILabel>();
			
			// Highlights the row whose team name matches the session's team; this code only ever
			// turns MyRecord on.
			if(rankInfo.teamName == Session.Instance.TeamName) {
				UnityHelper.FindChild(content, "MyRecord").gameObject.SetActive(true);
			}
			
			labelRank.text = rankInfo.rank.ToString();
			labelTeamName.text = rankInfo.teamName;
			labelScore.text = rankInfo.score.ToString();
			
			// Battles used is the limit minus the remaining count: a limit of 5 with 2 remaining
			// shows "3회".
			int battleCount = WorldBossScene.Instance.Info.battleLimitCount - rankInfo.battleRemainCount;
			labelBattleCount.text = string.Format("{0}회", battleCount);
		}
	}
}
