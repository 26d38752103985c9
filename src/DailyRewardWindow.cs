using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Core;

/// <summary>
/// The login reward of the day (Session.ShouldGetDailyReward gives the day; the daily reward table
/// the reward). Ok takes it (GetDailyReward: - -> newLastDailyRewardDate, newDailyRewardCounter,
/// sentMails?[MailSchema], the mails that carry the reward), closes and runs the callback.
/// </summary>
public class DailyRewardWindow : MonoBehaviour
{
	public UILabel labelDay;
	public UILabel labelReward;

	private DailyRewardWindowCallback _callback;

	public static void Show(DailyRewardWindowCallback callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Event/DailyRewardWindow");
		UIUtil.AttachToCamera(go);
		DailyRewardWindow window = go.GetComponent<DailyRewardWindow>();
		window._callback = callback;

		int day;
		Session.Instance.ShouldGetDailyReward(out day);
		List<RewardPresetInfo> rewards = BalanceManager.getDailyRewardTable().rewards;
		window.labelDay.text = day.ToString();
		window.labelReward.text = (day >= 1 && day <= rewards.Count) ? ColosseumRewardInfoWindow.BuildRewardText(rewards[day - 1]) : string.Empty;
	}

	/// <summary>
	/// Adds the mails of a reply to the team's mail list and sorts it by time.
	/// </summary>
	public static void AddMails(JsonData mails)
	{
		List<MailSchema> mailList = Serialize.deserializeListFromJson<MailSchema>(mails);
		if (mailList != null)
		{
			Session.Instance.teamInfo.mailList.AddRange(mailList);
			Session.Instance.teamInfo.sortMailByTime();
		}
	}

	void Ok()
	{
		GameClient.Instance.Send(RequestType.GetDailyReward, null, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			Session.Instance.UpdateDailyRewardInfoFromJson(response);
			if (response.Contains("sentMails"))
			{
				AddMails(response["sentMails"]);
			}
			Close();
			return true;
		});
	}

	private void Close()
	{
		Destroy(gameObject);
		DailyRewardWindowCallback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
