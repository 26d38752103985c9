/*
 * Builds the reward table text for a boss type from the stage table. Each rank range gets a
 * heading, followed by the reward entry at the same index.
 */
using UnityEngine;
using System.Text;
using Core;

public class WorldBossRewardInfoWindow : UnityEngine.MonoBehaviour {
	public UILabel labelDesc;
	
	public void Show(int bossType) {
		WorldBossInfo worldBossInfo = BalanceManager.getStageTable().findWorldBoss(bossType);
		
		// An unknown boss type returns early and leaves labelDesc unchanged.
		if(worldBossInfo == null) {
			return;
		}
		
		StringBuilder sb = new StringBuilder();
		
		for(int i=0; i<worldBossInfo.rewardRankRange.Count; ++i) {
			Tuple2 rs = worldBossInfo.rewardRankRange[i];
			// When y is 1, x is a single rank: "1위" for x = 1, otherwise "x위 이하". Any other y
			// makes x a percentage, shown as "x% 이내".
			if(rs.y == 1) {
				if(rs.x == 1) {
					sb.AppendFormat("{0}위\n", rs.x);
				}
				else {
					sb.AppendFormat("{0}위 이하\n", rs.x);
				}
			}
			else {
				sb.AppendFormat("{0}% 이내\n", rs.x);
			}
			
			// When there are more rank ranges than reward entries, the extra ranges say "보상 없음".
			if(i >= worldBossInfo.rewards.Count) {
				sb.Append("보상 없음\n\n");
			}
			else {
				RewardPresetInfo reward = worldBossInfo.rewards[i];
				
				// At most one currency line is written, checked in the order gold, crystal, honor
				// points; the color codes are NGUI label markup.
				if(reward.gold > 0) {
					sb.AppendFormat("[FFDB00]{0}[-] 골드\n", reward.gold);
				}
				else if(reward.crystal > 0) {
					sb.AppendFormat("[8B008B]{0}[-] 크리스탈\n", reward.crystal);
				}
                else if(reward.honorpoint > 0) {
                    sb.AppendFormat("[78de00]{0}[-] 명예 포인트\n", reward.honorpoint);
                }
				
				// Every item in the reward is listed, whichever currency line was written.
				foreach(ItemRewardInfo item in reward.items) {
					sb.AppendFormat("{0}\n", ItemDescTool.BuildName(item.itemType, 1, true));
				}
				
				sb.Append("\n");
			}
		}
		
		labelDesc.text = sb.ToString();
	}
	
	/// <summary>
	/// Closing destroys the whole window object.
	/// </summary>
	void Close() {
		Destroy(this.gameObject);
	}
}
