using UnityEngine;
using System.Text;
using Core;

/// <summary>
/// Text list of the reward tiers of a colosseum; rewardRankRange[i] is paired with rewards[i], as
/// in WorldBossRewardInfoWindow.
/// </summary>
public class ColosseumRewardInfoWindow : MonoBehaviour
{
	public UILabel labelDesc;

	public void Show(int colosseumType)
	{
		ColosseumInfo colosseumInfo = BalanceManager.getStageTable().findColosseum(colosseumType);
		if (colosseumInfo == null)
		{
			return;
		}

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < colosseumInfo.rewardRankRange.Count; ++i)
		{
			Tuple2 rs = colosseumInfo.rewardRankRange[i];
			// y == 1 marks a rank bound (x == 1 is first place alone); any other y is x percent.
			if (rs.y == 1)
			{
				sb.AppendFormat(rs.x == 1 ? "{0}위\n" : "{0}위 이하\n", rs.x);
			}
			else
			{
				sb.AppendFormat("{0}% 이내\n", rs.x);
			}

			if (i >= colosseumInfo.rewards.Count)
			{
				sb.Append("보상 없음\n\n");
			}
			else
			{
				sb.Append(BuildRewardText(colosseumInfo.rewards[i]));
				sb.Append("\n");
			}
		}
		labelDesc.text = sb.ToString();
	}

	/// <summary>
	/// One currency, in the order gold, crystal, honor points, then every item, a line each.
	/// </summary>
	public static string BuildRewardText(RewardPresetInfo reward)
	{
		StringBuilder sb = new StringBuilder();
		if (reward.gold > 0)
		{
			sb.AppendFormat("[FFDB00]{0}[-] 골드\n", reward.gold);
		}
		else if (reward.crystal > 0)
		{
			sb.AppendFormat("[8B008B]{0}[-] 크리스탈\n", reward.crystal);
		}
		else if (reward.honorpoint > 0)
		{
			sb.AppendFormat("[78de00]{0}[-] 명예 포인트\n", reward.honorpoint);
		}
		foreach (ItemRewardInfo item in reward.items)
		{
			sb.AppendFormat("{0}\n", ItemDescTool.BuildName(item.itemType, 1, true));
		}
		return sb.ToString();
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
