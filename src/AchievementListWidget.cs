using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Core;

/// <summary>
/// The achievement and daily quest list.
/// </summary>
public class AchievementListWidget : MonoBehaviour
{
	/// <summary>
	/// Claims a finished achievement (or daily quest): CompleteAchievement / CompleteDailyQuest:
	/// achievementId -> rewardInfo?, addedMonsters?[MonsterInfo], addedItems?[ItemSchema]. The
	/// rewards join the team, the achievement is marked completed, and the callback runs unless
	/// the owner is gone by then.
	/// </summary>
	public static void DoCompleteAchievement(MonoBehaviour owner, int achievementId, bool isDailyQuest, System.Action callback)
	{
		JsonData data = new JsonData();
		data["achievementId"] = achievementId;
		RequestType type = isDailyQuest ? RequestType.CompleteDailyQuest : RequestType.CompleteAchievement;
		GameClient.Instance.Send(type, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}

			if (response.Contains("rewardInfo"))
			{
				Session.Instance.applyBattleReward(Serialize.deserializeFromJson<Core.Reward.RewardInfo>(response["rewardInfo"].ToJson(false, true)));
			}
			if (response.Contains("addedMonsters"))
			{
				foreach (MonsterInfo monster in Serialize.deserializeListFromJson<MonsterInfo>(response["addedMonsters"]))
				{
					monster.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);
					Session.Instance.teamInfo.addMonster(monster, true);
				}
			}
			if (response.Contains("addedItems"))
			{
				Session.Instance.applyItemRewards(Serialize.deserializeListFromJson<ItemSchema>(response["addedItems"]));
			}

			List<AchievementSchema> list = isDailyQuest ? Session.Instance.teamInfo.dailyQuest : Session.Instance.teamInfo.achievement;
			AchievementSchema achievement = list.Find(a => a.achievementId == achievementId);
			if (achievement != null)
			{
				achievement.result = AchievementResultType.Completed;
			}
			InfoBar.Refresh();

			if (owner != null && callback != null)
			{
				callback();
			}
			return true;
		});
	}
}
