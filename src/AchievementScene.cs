using UnityEngine;
using System.Collections.Generic;
using Core;

/// <summary>
/// The achievement screen: the list of the category that AchievementSceneParam names (the daily
/// quests, or the achievements but those hidden in all), an entry (itemPrefab) per achievement named
/// after its id, with its name and state. An entry's click claims it through
/// AchievementListWidget.DoCompleteAchievement. BackToPrev leaves.
/// </summary>
public class AchievementScene : MonoBehaviour
{
	/// <summary>
	/// An entry: labelName and labelState, and a UIButtonMessage that sends Complete.
	/// </summary>
	public GameObject itemPrefab;

	bool IsDailyQuest
	{
		get { return SceneParam.Instance<AchievementSceneParam>().category == AchievementCategoryType.DailyQuest; }
	}

	List<AchievementSchema> List
	{
		get { return IsDailyQuest ? Session.Instance.teamInfo.dailyQuest : Session.Instance.teamInfo.achievement; }
	}

	void Start()
	{
		foreach (AchievementSchema achievement in List)
		{
			AchievementInfo info = BalanceManager.getAchievementTable().find(achievement.achievementId);
			if (!IsDailyQuest && info != null && info.hiddenInAll)
			{
				continue;
			}
			GameObject item = NGUITools.AddChild(gameObject, itemPrefab);
			item.name = achievement.achievementId.ToString();
			item.GetComponent<UIButtonMessage>().target = gameObject;
			item.SetActive(true);
			Show(item, achievement);
		}
	}

	static void Show(GameObject item, AchievementSchema achievement)
	{
		AchievementCategoryType state = achievement.result == AchievementResultType.Completed ? AchievementCategoryType.Completed
			: achievement.IsWaitForComplete() ? AchievementCategoryType.WaitForComplete : AchievementCategoryType.InProgress;
		item.transform.Find("labelName").GetComponent<UILabel>().text = AchievementDescTool.BuildName(achievement.achievementId);
		item.transform.Find("labelState").GetComponent<UILabel>().text = StringResourceManager.localize("AchievementCategoryType_" + state);
	}

	void Complete(GameObject item)
	{
		int achievementId = int.Parse(item.name);
		AchievementListWidget.DoCompleteAchievement(this, achievementId, IsDailyQuest, delegate {
			Show(item, List.Find(a => a.achievementId == achievementId));
		});
	}

	void BackToPrev()
	{
		SceneLoader.Instance.BackToPrev();
	}
}
