/*
 * Displays one ranking row and toggles its highlight; the team name uses a separate localized
 * format when it matches the session team.
 */
using UnityEngine;

public class ColosseumRankItemWidget : MonoBehaviour
{
	public UILabel LabelRank;
	public UILabel LabelTeamName;
	public UILabel LabelScore;
	public UILabel LabelWinLose;
	public GameObject SelectObject;

	private ColosseumRankInfo _rankInfo;

	public string TeamName { get { return _rankInfo.teamName; } }
	/// <summary>
	/// True when the row belongs to the session team, compared by name; the list widget uses it to
	/// skip the practice prompt.
	/// </summary>
	public bool IsMyRecord { get { return _rankInfo.teamName == Session.Instance.TeamName; } }

	public void Set(ColosseumRankInfo rankInfo)
	{
		_rankInfo = rankInfo;

		LabelRank.text = _rankInfo.rank.ToString();
		LabelScore.text = _rankInfo.score.ToString();
		LabelWinLose.text = string.Format(Localizer.LT("code.colosseumrankitemwidget.cs.1"), _rankInfo.winCount, _rankInfo.loseCount);

		// 자신의 팀
		if (_rankInfo.teamName == Session.Instance.TeamName)
		{
			LabelTeamName.text = string.Format(Localizer.LT("code.colosseumrankitemwidget.cs.2"), _rankInfo.teamName);
		}
		// 다른 팀
		else
		{
			LabelTeamName.text = string.Format(Localizer.LT("code.colosseumrankitemwidget.cs.3"), _rankInfo.teamName);
		}
	}

	public void Select()
	{
		SelectObject.SetActive(true);
	}

	public void Unselect()
	{
		SelectObject.SetActive(false);
	}
}
